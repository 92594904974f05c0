using System;
using System.Collections.Generic;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Entity.Stocks
{
    /// <summary>
    /// 批次库存
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class StockBatchSyncEntity
    {
        /// <summary>
        /// Each entry names its own warehouse, so one batch can cover several warehouses. The list
        /// is null when omitted.
        /// </summary>
        public List<StockBatchInfo> Stocks { get; set; }
    }

    /// <summary>
    /// ValidQty is decimal, so fractional quantities are kept exactly.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class StockBatchInfo
    {
        /// <summary>
        /// 仓库编码
        /// </summary>
        public string Whs_ErpID { get; set; }
        /// <summary>
        /// 货品主编码
        /// </summary>
        public string Goods_ErpID { get; set; }
        /// <summary>
        /// 商家编码
        /// </summary>
        public string Sku_ErpID { get; set; }
        /// <summary>
        /// 货位编码
        /// </summary>
        public string Position_ErpID { get; set; }
      
        /// <summary>
        /// 库存可销售数量
        /// </summary>
        public decimal ValidQty { get; set; }
    }
}
