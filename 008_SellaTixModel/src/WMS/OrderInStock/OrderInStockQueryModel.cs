using SellaTix.Model.PageParam;
using System;
using System.ComponentModel.DataAnnotations;

namespace SellaTix.Model.WMS.OrderInStock
{
    /// <summary>
    /// Filter for stock-in orders. IsWMSInStock uses four states, unlike the stock-out query.
    /// </summary>
    [Serializable]
    public class OrderInStockQueryModel: SpQueryParams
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
        /// 仓库ID列表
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
        /// 是否入库完成 -1:不限 0：入库中 1：入库完成 2：部分入库
        /// </summary>
        public int IsWMSInStock { get; set; }

        /// <summary>
        /// 是否同步wms -1:不限 1：是 0：否
        /// </summary>
        public int IsSyncWMS { get; set; }

        /// <summary>
        /// 是否过账 -1:不限 1：是 0：否
        /// </summary>
        public int IsPost { get; set; }

        /// <summary>
        /// 是否已回传差异单 -1:全部 0：否 1：是
        /// </summary>
        public int AftWMSFree { get; set; }

        public string WMSSyncOrderCode { get; set; }
    }
}
