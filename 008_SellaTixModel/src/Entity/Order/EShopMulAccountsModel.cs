/*
 * One payment share of a bill: the financial account that took the money and its amount, linked by
 * BillID.
 */
using System;

namespace SellaTix.Model.Entity.Order
{
    [Serializable]
    public class EShopMulAccountsModel
    {
        #region 属性

        public long BillID { get; set; }
        /// <summary>
        /// 财务账号
        /// </summary>
        public string AccountID { get; set; }
        /// <summary>
        /// 支付金额
        /// </summary>
        public decimal Total { get; set; }

        #endregion
    }
}
