/*
 * Paged request for warehouse configuration, filtered by WMS account, a fuzzy ERP warehouse code
 * or name, an ERP warehouse id and a status.
 */
using Carpa.Web.Ajax;
using Newtonsoft.Json;

namespace SellaTix.Model.WMS.WhsConfig
{
    /// <summary>
    /// Required fails on a null WmsAccountID and on a null or blank QueryStr, so every request
    /// needs both. It never fails on the int Page and PageSize.
    /// </summary>
    public class WmsWhsConfigGetEntity
    {
        /// <summary>
        /// 当前页
        /// </summary>
        [JsonProperty("page", NullValueHandling = NullValueHandling.Ignore), Required]
        public int Page { get; set; }

        /// <summary>
        /// 一页大小
        /// </summary>
        [Required]
        [JsonProperty("pagesize", NullValueHandling = NullValueHandling.Ignore)]
        public int PageSize { get; set; }

        /// <summary>
        /// WMS账号ID
        /// </summary>
        [Required]
        [JsonProperty("wmsaccountid", NullValueHandling = NullValueHandling.Ignore)]
        public int? WmsAccountID { get; set; }

        /// <summary>
        /// ERP仓库CODE或者NAME的模糊查询字符串
        /// </summary>
        [Required]
        [JsonProperty("querystr", NullValueHandling = NullValueHandling.Ignore)]
        public string QueryStr { get; set; }
        [JsonProperty("whserpid", NullValueHandling = NullValueHandling.Ignore)]
        public string WhsErpID { get; set; }
        /// <summary>
        /// Has no JsonProperty, so it keeps its C# name and defaults to 0.
        /// </summary>
        public int Stt { get; set; }
    }
}
