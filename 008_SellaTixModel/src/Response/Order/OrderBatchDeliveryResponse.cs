using System;
using System.Collections.Generic;

namespace SellaTix.Model.Response.Order
{
    /// <summary>
    /// 发货单、售后单批量同步失败返回实体
    /// </summary>
    public class OrderBatchDeliveryResponse : ApiResponse
    {
        /// <summary>
        /// 发货失败明细
        /// </summary>
        public List<OrderBatchError> Orders
        {
            get { return orders; }
            // The setter can replace the list with null.
            set { orders = value; }
        }
        /// <summary>
        /// Starts empty, so a batch without failures returns an empty Orders list. OrderType is a
        /// string, "0" or "1", not an int.
        /// </summary>
        private List<OrderBatchError> orders = new List<OrderBatchError>();
    }

    /// <summary>
    /// 发货失败明细
    /// </summary>
    [Serializable]
    public class OrderBatchError
    {
        /// <summary>
        /// 订单类型(0销售订单，1售后订单)
        /// </summary>
        public string OrderType { get; set; }

        /// <summary>
        /// 订单编码
        /// </summary>
        public string OrderCode { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string Message { get; set; }
    }
}
