/*
 * Quantity taken from one specified batch for the order detail line identified by DID.
 */
using System;

namespace SellaTix.Model.Entity.Order
{
    [Serializable]
    public class EShopOrderDetail_WhsPtModel
    {
        #region 属性

        public long DID { get; set; }
        /// <summary> 强劲指定的批次 </summary>
        public string WhsPtID { get; set; }
        /// <summary> 指定的数量 </summary>
        public decimal Qty { get; set; }

        #endregion
    }

}
