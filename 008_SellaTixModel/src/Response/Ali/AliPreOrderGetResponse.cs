/*
 * Paged pre-order query result: a Total count and a list of pre-order records with times, status,
 * amounts, pay type and a detail link.
 */
using System;
using System.Collections.Generic;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Response.Ali
{
    public class AliPreOrderGetResponse : ApiResponse
    {
        /// <summary>
        /// Total is set on its own, so it can differ from PreOrders.Count, for example when only
        /// one page is returned.
        /// </summary>
        int total;

        public int Total
        {
            get
            {
                return total;
            }
            set
            {
                total = value;
            }
        }

        #region Fields
        /// <summary>
        /// Starts empty, never null unless assigned.
        /// </summary>
        private List<PreOrderInfo> preOrders = new List<PreOrderInfo>();

        #endregion

        #region Constructors

        #endregion

        #region Properties

        public List<PreOrderInfo> PreOrders
        {
            get
            {
                return preOrders;
            }

            set
            {
                preOrders = value;
            }
        }

        #endregion
    }

    [Serializable]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class PreOrderInfo
    {
        #region Properties

        public string CreateTime { get; set; }
        public string ConfirmTime { get; set; }
        public int Status { get; set; }
        public long OrderID { get; set; }
        public string Remark { get; set; }
        /// <summary>
        /// Total and DiscountFee are longs, so these amounts hold no fractional part.
        /// </summary>
        public long Total { get; set; }
        public long DiscountFee { get; set; }
        public int PayType { get; set; }
        public string DetailUrl { get; set; }

        #endregion
    }

}
