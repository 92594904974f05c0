/*
 * Self-pickup order query result: one header per order with codes, date, amounts, quantities,
 * receiver contacts, status, platform, weight and cash-on-delivery flag, plus a list of line
 * details. Both header and detail carry BillNO.
 */
using System;
using System.Xml.Serialization;
using Carpa.Web.Ajax;
using System.Collections.Generic;

namespace SellaTix.Model.Response.Order
{
    [Serializable]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class SelfExtractOrderQueryResult
    {
        #region Properties

        public long BillNO { get; set; }
        public string OrderCode { get; set; }
        public string BillCode { get; set; }
        public string OrderDate { get; set; }
        /// <summary>
        /// Privilege, Qty, GoodsQty, Total and Weight are decimals, so fractional values pass
        /// unchanged.
        /// </summary>
        public decimal Privilege { get; set; }
        public decimal Qty { get; set; }
        public decimal GoodsQty { get; set; }
        public decimal Total { get; set; }
        public string Receiver { get; set; }
        public string Tel { get; set; }
        public string MTel { get; set; }
        /// <summary>
        /// Status is a string, so its values are not limited by an enum.
        /// </summary>
        public string OrderStatus { get; set; }
        public string DeliveryCode { get; set; }
        public string PlatformName { get; set; }
        public decimal Weight { get; set; }
        public bool IsCod { get; set; }
        /// <summary>
        /// No initializer, so an order without details has null rather than an empty list.
        /// </summary>
        public List<SelfExtractOrderDetailResult> Details { get; set; }

        #endregion
    }

    [Serializable]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class SelfExtractOrderDetailResult
    {
        #region Properties

        public long BillNO { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
        public string Size { get; set; }
        public string Color { get; set; }
        public decimal Qty { get; set; }
        public decimal Price { get; set; }
        public decimal Total { get; set; }
        /// <summary>
        /// Marks a line as a gift; it is a plain bool and defaults to false.
        /// </summary>
        public bool IsGift { get; set; }
        #endregion
    }
}
