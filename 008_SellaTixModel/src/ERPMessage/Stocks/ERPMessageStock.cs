/*
 * Stock query messages for two lookups. The by-bill query is keyed on the inherited ID plus Btype;
 * the real-time query is keyed on warehouse, location, goods and SKU IDs.
 */
using SellaTix.Model.ERPMessage.Base;
using Carpa.Web.Ajax;

namespace SellaTix.Model.ERPMessage.Stocks
{
    #region 查询库存
    #region 按单据查询

    public class StockByBillMessage : BaseMessage
    {
        public int Btype { get; set; }
    }

    #endregion

    #region 按实时查询
    /// <summary>
    /// Unlike the by-bill message, this one has no base class, so it carries no ID field.
    /// </summary>
    public class StockMessage
    {

        /// <summary>
        /// 仓库ID
        /// </summary>
        public string WhsID { get; set; }

        /// <summary>
        /// 货位ID
        /// </summary>
        public string WhsPtID { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        /// SKUID
        /// </summary>
        public string SkuID { get; set; }
    }
    #endregion
    #endregion
}
