using System;
using System.Collections.Generic;
using Carpa.Web.Ajax;


namespace SellaTix.Model.Entity.Stocks
{
    /// <summary>
    /// Unlike StockBatchSyncEntity, one warehouse here applies to every entry in Stocks.
    /// </summary>
    public class StockSyncEntity
    {
        /// <summary>
        /// 仓库编码
        /// </summary>
        [Required]
        [MaxLength(50)]
        public string Whs_ErpID { get; set; }
        /// <summary>
        /// This length limit is placed on the list itself, not on a string.
        /// </summary>
        [Required]
        [MaxLength(100)]
        public List<StockInfo> Stocks { get; set; }
    }
    /// <summary>
    /// 库存信息
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class StockInfo
    {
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
