/*
 * Serial number for the order detail line identified by DID, together with the batch it belongs
 * to.
 */
using System;

namespace SellaTix.Model.Entity.Order
{
    [Serializable]
    public class EShopOrderDetail_SerialModel
    {
        #region 属性

        public long DID { get; set; }
        /// <summary> 强劲指定的批次 </summary>
        public string WhsPtID { get; set; }
        /// <summary> 序列号 </summary>
        public string Serial { get; set; }
        #endregion
    }
}
