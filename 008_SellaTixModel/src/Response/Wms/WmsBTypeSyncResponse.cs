using System;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Response.Wms
{
    /// <summary>
    /// 同步供应商信息到第三方wms 日志明细实体
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class WmsBTypeSyncResponse : ApiResponse
    {
        /// <summary>
        /// 供应商编码
        /// </summary>
        public string ItemID { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string Msg { get; set; }
    }
}
