using SellaTix.Model.Response.Wms;
using System.Collections.Generic;

namespace SellaTix.Model.Api.WMS
{
    /// <summary>
    /// 入库单实体
    /// </summary>
    public class InOrderConfirmModel:ApiSysParam
    {
        /// <summary>
        /// 入库单号
        /// </summary>
        public string InOrderCode { get; set; }

        /// <summary>
        /// 明细表
        /// </summary>
        public List<OrderDetail> OrderLines { get; set; }
}
}
