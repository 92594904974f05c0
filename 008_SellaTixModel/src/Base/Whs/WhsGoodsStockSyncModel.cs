/*
 * Extends the shared DbQueryParams with a single warehouse code filter.
 */
using SellaTix.Model.Enumeration;
using SellaTix.Model.PageParam;

namespace SellaTix.Model.Base.Whs
{
    public class WhsGoodsStockSyncModel : DbQueryParams
    {
        public string WhsCode { get; set; }
    }
}
