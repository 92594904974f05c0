using Carpa.Web.Script;
using System.Collections.Generic;
using SellaTix.Utils;

namespace SellaTix.Order
{
    public partial class AliPreOrderUploadErrorList : Page
    {
        /// <summary>
        /// The loosely typed dataSource page parameter is serialized back to JSON and deserialized
        /// again. That turns it into a typed list of AliPreOrderUploadErrorMessage for the page to
        /// bind.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // 传过来的Json字符串 反序列化成集合
            Context["dataSource"] = SellaTix.Utils.StringHelper.DeserializeJson<List<AliPreOrderUploadErrorMessage>>(SellaTix.Utils.StringHelper.SerializeJson(pageParams["dataSource"]));
        }
    }

    /// <summary>
    /// 错误信息
    /// </summary>
    public class AliPreOrderUploadErrorMessage
    {
        /// <summary>
        /// 网店订单ID
        /// </summary>
        public string OrderId { get; set; }

        /// <summary>
        /// 预售单号
        /// </summary>
        public string PreOrderCode { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 失败商品集合
        /// </summary>
        public List<FailGoodsMessage> FailGoodsList { get; set; }
    }

    /// <summary>
    /// 失败商品集合
    /// </summary>
    public class FailGoodsMessage
    {
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsErpID { get; set; }

        /// <summary>
        /// 商品规格
        /// </summary>
        public string SKUErpID { get; set; }

    }
}
