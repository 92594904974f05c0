using SellaTix.Model.PageParam;
using System;

namespace SellaTix.Model.Entity.Stocks
{
    /// <summary>
    /// Filter for stock comparison. LastTimestamp is nullable, so an absent value stays distinct
    /// from zero.
    /// </summary>
    [Serializable]
    public class StockSyncQueryModel: DbQueryParams
    {
        /// <summary>
        /// 仓库ErpID
        /// </summary>
        public string WhsErpID { get; set; }
        /// <summary>
        /// 货位ErpID
        /// </summary>
        public string WhsptErpID { get; set; }
        /// <summary>
        /// 货品ERPName
        /// </summary>
        public string GoodsErpName { get; set; }
        /// <summary>
        /// 货品ERPCode
        /// </summary>
        public string GoodsErpCode { get; set; }
        /// <summary>
        /// 显示有数量差异的
        /// </summary>
        public bool OnlyDiffQty { get; set; }
        /// <summary>
        /// 上次补偿的时间
        /// </summary>
        public long? LastTimestamp { get; set; }
        /// <summary>
        /// 0,Erp库存1,电商库存
        /// </summary>
        public int StockType { get; set; }

        /// <summary>
        /// Both IDs stay null unless set.
        /// </summary>
        public string MessageGoodsID { get; set; }
        public string MessageWhsID { get; set; }
    }
}
