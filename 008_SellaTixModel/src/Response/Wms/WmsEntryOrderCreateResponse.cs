using Carpa.Web.Ajax;
using System;
using System.Collections.Generic;

namespace SellaTix.Model.Response.Wms
{
    /// <summary>
    /// 入库单返回实体Code
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class WmsEntryOrderCreateResponse : ApiResponse
    {
        /// <summary>
        /// 发货成功失败明细
        /// </summary>
        public List<EntryOrderError> orderErrors { get; set; }

        /// <summary>
        /// 创建成功的订单信息
        /// </summary>
        public List<EntryOrderSuccess> successOrders { get; set; }
    }

    /// <summary>
    /// 错误明细
    /// </summary>
    public class EntryOrderError
    {
        /// <summary>
        /// 买入库单编号
        /// </summary>
        public string EntryOrderCode { get; set; }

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
    /// 入库单创建成功实体
    /// </summary>
    public class EntryOrderSuccess
    {
        /// <summary>
        /// 采购入库单编号
        /// </summary>
        public string EntryOrderCode { get; set; }

        /// <summary>
        /// 采购入库单ID
        /// </summary>
        public string EntryOrderID { get; set; }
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
