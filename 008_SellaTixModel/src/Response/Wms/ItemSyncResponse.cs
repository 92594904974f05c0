using System;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Response.Wms
{
    /// <summary>
    /// 同步商品信息到第三方wms 日志明细实体
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class ItemSyncResponse : ApiResponse
    {
        /// <summary>
        /// 商品id
        /// </summary>
        public string ItemID { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string Msg { get; set; }
        /// <summary>
        /// 请求
        /// </summary>
        public string RequestInfo { get; set; }
        /// <summary>
        /// 返回
        /// </summary>
        public string ResponseInfo { get; set; }
    }
}
