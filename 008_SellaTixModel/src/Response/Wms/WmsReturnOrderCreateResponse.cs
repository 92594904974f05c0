using Carpa.Web.Ajax;
using System;
using System.Collections.Generic;

namespace SellaTix.Model.Response.Wms
{
    /// <summary>
    /// 销售退货单返回
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class WmsReturnOrderCreateResponse : ApiResponse
    {
        /// <summary>
        /// 发货成功失败明细
        /// </summary>
        public List<ReturnOrderError> orderErrors { get; set; }

        /// <summary>
        /// 创建成功的订单信息
        /// </summary>
        public List<ReturnOrderSuccess> successOrders { get; set; }
    }

    /// <summary>
    /// 错误明细
    /// </summary>
    public class ReturnOrderError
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
    /// 销售退货单创建成功实体
    /// </summary>
    public class ReturnOrderSuccess
    {
        /// <summary>
        /// 销售退货单编号
        /// </summary>
        public string ReturnOrderCode { get; set; }

        /// <summary>
        /// 销售退货单ID
        /// </summary>
        public string ReturnOrderID { get; set; }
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
