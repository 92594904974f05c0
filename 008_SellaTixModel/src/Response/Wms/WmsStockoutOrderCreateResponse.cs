using System.Collections.Generic;

namespace SellaTix.Model.Response.Wms
{
    /// <summary>
    /// 销售发货单返回
    /// </summary>
    public class WmsStockoutOrderCreateResponse : ApiResponse
    {
        /// <summary>
        /// 发货成功失败明细
        /// </summary>
        public List<StockoutOrderError> orderErrors { get; set; }

        /// <summary>
        /// 创建成功的订单信息
        /// </summary>
        public List<StockoutOrderSuccess> successOrders { get; set; }
    }

    /// <summary>
    /// 错误明细
    /// </summary>
    public class StockoutOrderError
    {
        /// <summary>
        /// 销售发货单Code
        /// </summary>
        public string ReturnOrderCode { get; set; }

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

    /// <summary>
    /// 销售发货单创建成功实体
    /// </summary>
    public class StockoutOrderSuccess
    {
        /// <summary>
        /// 销售发货单Code
        /// </summary>
        public string StockoutOrderCode { get; set; }

        /// <summary>
        /// 销售发货单ID
        /// </summary>
        public string StockoutOrderID { get; set; }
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
