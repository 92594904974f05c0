using System;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Response.Wms
{
    /// <summary>
    /// 仓库同步至WMS返回
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class WmsWhsSyncResponse : ApiResponse
    {
        /// <summary>
        /// 仓库编码
        /// </summary>
        public string ItemID { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string Msg { get; set; }
    }
}
