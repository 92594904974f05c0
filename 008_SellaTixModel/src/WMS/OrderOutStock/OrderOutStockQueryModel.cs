using SellaTix.Model.PageParam;
using System;
using System.ComponentModel.DataAnnotations;

namespace SellaTix.Model.WMS.OrderOutStock
{
    /// <summary>
    /// Filter for stock-out orders. For the three-way int flags, -1 means no filter.
    /// </summary>
    [Serializable]
    public class OrderOutStockQueryModel: SpQueryParams
    { 
        /// <summary>
        /// 员工ID
        /// </summary>
        public string ElyID { get; set; }

        /// <summary>
        /// 往来单位ID
        /// </summary>
        public string BTypeID { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// WMS账套ID
        /// </summary>
        public int[] WMSAccountID { get; set; }

        /// <summary>
        /// erp仓库ID
        /// </summary>
        public string WhsErpIDList { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int OrderType { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 是否wms出库  -1:不限 1：是 0：否
        /// </summary>
        public int IsWMSOutStock { get; set; }

        /// <summary>
        /// 是否同步wms -1:不限 1：是 0：否
        /// </summary>
        public int IsSyncWMS { get; set; }

        /// <summary>
        /// 是否过账 -1:不限 1：是 0：否
        /// </summary>
        public int IsPost { get; set; }

        /// <summary>
        /// 经办人ID
        /// </summary>
        public string OperatorID { get; set; }

        /// <summary>
        /// Matches against the code from the WMS sync.
        /// </summary>
        public string WMSSyncOrderCode { get; set; }
    }
}
