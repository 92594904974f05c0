using System.Collections.Generic;

namespace SellaTix.Model.Response.Wms
{
    /// <summary>
    /// 发货单同步到wms返回实体
    /// </summary>
    public class WmsDeliveryOrderCreateResponse : ApiResponse
    {
        /// <summary>
        /// 发货成功失败明细
        /// </summary>
        public List<DeliveryOrderError> orderErrors { get; set; }

        /// <summary>
        /// 创建成功的订单信息
        /// </summary>
        public List<DeliveryOrderSuccess> successOrders { get; set; }
    }

    /// <summary>
    /// 错误明细
    /// </summary>
    public class DeliveryOrderError
    {
        /// <summary>
        /// 销售退货单Code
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
    /// 发货单创建成功实体
    /// </summary>
    public class DeliveryOrderSuccess
    {
        /// <summary>
        /// 销售发货单编号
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
