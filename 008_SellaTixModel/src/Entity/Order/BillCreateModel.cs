/*
 * Options for creating bills from a list of IDs or a single BillID, with flags for post write-back
 * and for stock bill creation.
 */
using System.Collections.Generic;

namespace SellaTix.Model.Entity.Order
{
    public class BillCreateModel
    {
        public List<long> BillIDs { get; set; }
        public long BillID { get; set; }

        /// <summary> 
        /// 是否回写推单
        /// </summary>
        public bool GoPost { get; set; }
        /// <summary>
        /// 是否生成出库单
        /// </summary>
        public bool StockBill { get; set; }
    }
}
