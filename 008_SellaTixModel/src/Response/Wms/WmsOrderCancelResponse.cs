using Carpa.Web.Ajax;
using System;
using System.Collections.Generic;

namespace SellaTix.Model.Response.Wms
{
    /// <summary>
    /// 取消订单返回实体
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class WmsOrderCancelResponse : ApiResponse
    {
        /// <summary>
        /// 成功列表单号
        /// </summary>
        public List<OrderCancelSuccessResult> successList { get; set; }

        /// <summary>
        /// 失败列表区分
        /// </summary>
        public List<OrderCancelError> errorList { get; set; }
    }


    /// <summary>
    /// 订单取消成功列表实体
    /// </summary>
    public class OrderCancelSuccessResult
    {
        /// <summary>
        /// 订单编码
        /// </summary>
        public string OrderCode { get; set; }

        /// <summary>
        /// 备注信息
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
    /// 订单取消错误列表实体
    /// </summary>
    public class OrderCancelError
    {
        /// <summary>
        /// 订单编码
        /// </summary>
        public string OrderCode { get; set; }

        /// <summary>
        /// 备注信息
        /// </summary>
        public string Msg { get; set; }

        /// <summary>
        /// 单据标识
        /// </summary>
        public string Vchcode { get; set; }

        /// <summary>
        /// 单据类型(0=销售单 1=入库单)
        /// </summary>
        public int Vchtype { get; set; }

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
