using System.Collections.Generic;

namespace SellaTix.Model.Response.Wms
{
    /// <summary>
    /// 采购退货单同步到wms返回实体
    /// </summary>
    public class WmsBuyReturnOrderCreateResponse : ApiResponse
    {
        /// <summary>
        /// 发货成功失败明细
        /// </summary>
        public List<BuyReturnOrderError> orderErrors { get; set; }

        /// <summary>
        /// 创建成功的订单信息
        /// </summary>
        public List<BuyReturnOrderSuccess> successOrders { get; set; }
    }

    /// <summary>
    /// 错误明细
    /// </summary>
    public class BuyReturnOrderError
    {
        /// <summary>
        /// 采购退货单编号
        /// </summary>
        public string BuyReturnOrderCode { get; set; }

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
    /// 采购退货单创建成功实体
    /// </summary>
    public class BuyReturnOrderSuccess
    {
        /// <summary>
        /// 采购退货单编号
        /// </summary>
        public string BuyReturnOrderCode { get; set; }

        /// <summary>
        /// 采购退货单ID
        /// </summary>
        public string BuyReturnOrderID { get; set; }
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
