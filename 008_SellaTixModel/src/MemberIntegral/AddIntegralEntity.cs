/*
 * Plain data holders for member points work: a request to add points to one or more cards, a
 * download parameter that carries both the query (shop, page size, time window) and the running
 * result (Total, Items, DownloadedCount), one downloaded member record, and a card's enabled and
 * voided state. The Newtonsoft JsonProperty attributes pin each JSON name to the current property
 * name, so renaming a property in code leaves its wire name unchanged.
 */
namespace SellaTix.Model.MemberIntegral
{
    /// <summary>
    /// 积分增加Entity
    /// </summary>
    public class AddIntegralEntity
    {
        /// <summary>
        /// All target card ids travel in one string, not a list, so the reader of this object
        /// decides how several ids are split.
        /// </summary>
        public string CardIds { set; get; }
        /// <summary>
        /// Decimal, so fractional point amounts are carried as given.
        /// </summary>
        public decimal AddIntegral { set; get; }
        public string Etypeid { set; get; }
        public string UserComment { set; get; }
        public int ShopId { set; get; }
        public int DealType { set; get; }
    }


    /// <summary>
    /// One member row inside MemberIntegralDownloadParam.Items; all dates here are plain strings
    /// with no format check.
    /// </summary>
    public class Item
    {
        /// <summary>
        /// 总页数
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("PageNo")]
        public int PageNo { get; set; }

        /// <summary>
        /// 忠诚度ID
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("MemberShipID")]
        public int MemberShipID { get; set; }

        /// <summary>
        /// 卡号
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("CardNumber")]
        public string CardNumber { get; set; }

        /// <summary>
        /// 手机
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("MTel")]
        public string MTel { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("MemberCreateTime")]
        public string MemberCreateTime { get; set; }
    }


    /// <summary>
    /// The same object serves as query and as accumulator, so Total and DownloadedCount are set
    /// independently and nothing keeps them equal to Items.Count.
    /// </summary>
    public class MemberIntegralDownloadParam
    {

        [Newtonsoft.Json.JsonPropertyAttribute("EShopID")]
        public int EShopID { get; set; }


        [Newtonsoft.Json.JsonPropertyAttribute("PageSize")]
        public int PageSize { get; set; }


        [Newtonsoft.Json.JsonPropertyAttribute("StartTime")]
        public string StartTime { get; set; }


        [Newtonsoft.Json.JsonPropertyAttribute("EndTime")]
        public string EndTime { get; set; }

        /// <summary>
        /// 总数
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("Total")]
        public int Total { get; set; }

        /// <summary>
        /// 开始下载数据
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("Items")]
        public System.Collections.Generic.IList<Item> Items { get; set; }

        /// <summary>
        /// 开始下载数据
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("DownloadedCount")]
        public int DownloadedCount { get; set; }
    }

    /// <summary>
    /// IsStop and IsDelete are plain ints; values other than the 0 and 1 listed in their summaries
    /// pass through unchecked.
    /// </summary>
    public class MemberModel
    {
        /// <summary>
        /// 卡类型Id
        /// </summary>
        public int CardID { get; set; }


        /// <summary>
        /// 停用
        /// 0 启用
        /// 1 停用
        /// </summary>
        public int IsStop { get; set; }

        /// <summary>
        /// 1 卡已作废
        /// 0 需要启用卡
        /// </summary>
        public int IsDelete { get; set; }
    }
}
