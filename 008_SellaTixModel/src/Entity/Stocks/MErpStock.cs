using System;

namespace SellaTix.Model.Entity.Stocks
{
    /// <summary>
    /// ERP-side stock row for one warehouse, goods and SKU. WhsPtErpID starts as an empty string,
    /// not null, so a row without a bin can be compared or joined without a null check.
    /// MStockSyncRequst uses the same default.
    /// </summary>
    public class MErpStock     {
        /// <summary>
        /// 仓库ERPID
        /// </summary>
        public string WhsErpID { get; set; }
        /// <summary>
        /// 货品ERPID
        /// </summary>
        public string GoodsErpID { get; set; }
       /// <summary>
        /// 商品ERPID
       /// </summary>
        public string SKUErpID { get; set; }
      /// <summary>
        /// ERP数量
       /// </summary>
        public decimal ErpQty { get; set; }
      /// <summary>
        /// 备注
       /// </summary>
        public string Freeitem { get; set; }
        /// <summary>
       /// 基本单位
       /// </summary>
        public string BaseUnitName { get; set; }
        /// <summary>
        /// 货位ID
        /// </summary>
        public string WhsPtErpID { get; set; } = string.Empty;
    }

    /// <summary>
    /// 库存同步
    /// </summary>
    [Serializable]
    public class MStockSyncRequst
    {
        /// <summary>
        /// 货品ERPID
        /// </summary>
        public string GoodsErpID { get; set; }
        /// <summary>
        /// 仓库ERPID
        /// </summary>
        public string WhsErpID { get; set; }
        /// <summary>
        /// SKUERPID
        /// </summary>
        public string SKUErpID { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// ERP数量
        /// </summary>
        public decimal ErpQty { get; set; }
        /// <summary>
        /// 货位ERPID
        /// </summary>
        public string WhsPtErpID { get; set; } = string.Empty;
    }
}
