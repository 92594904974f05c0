/*
 * Defines the stock-sync data access contract that StructureMap resolves per ERP product, with
 * each product supplying its own queries. GetErpGoodsStock is the public entry point: it screens
 * input before delegating to the product-specific GetErpGoodsStockImpl.
 */
using StructureMap;
using System.Collections.Generic;
using SellaTix.DAL.Stocks.QianFang;
using SellaTix.Model.Base.Whs;
using SellaTix.Model.Entity.Stocks;
using System.Data;
using SellaTix.Utils;
using System.Linq;

namespace SellaTix.DAL.Stocks
{
    [PluginFamily]
    public abstract class StockSyncDAL : DALParent
    {
        public abstract DataTable GetWhsList(WhsSyncModel model);

        /// <summary>
        /// 获取仓位配置
        /// </summary>
        /// <returns></returns>
        public abstract bool GetWhsPtConfig();

        /// <summary>
        /// 查询库存（同步）
        /// </summary>
        /// <returns></returns>
        public abstract IEnumerable<MErpStock> QueryErpStock(StockSyncQueryModel queryParams, out int partQty);

        /// <summary>
        /// 查询通过单据出库的库存
        /// </summary>
        /// <returns></returns>
        public abstract IEnumerable<MStockSyncRequst> QueryErpStockByBill(IEnumerable<string> ids, int btype);

        /// <summary>
        /// 获取ERP数据的库存集合
        /// </summary>
        /// <param name="vcCodes">单据编号</param>
        /// <param name="stockType">0 获取当前库存,1.通过单据出库的库存.2.测试数据1+2</param>
        /// <returns></returns>
        public IEnumerable<MStockSyncRequst> GetErpGoodsStock(long[] vcCodes, int stockType) {
            // Null or empty codes, or stockType 2, return an empty sequence without touching the
            // database, so implementations only ever see at least one code.
            if (vcCodes == null || !vcCodes.Any() || stockType == 2)
            {
                return Enumerable.Empty<MStockSyncRequst>();
            }
            return GetErpGoodsStockImpl(vcCodes, stockType);
        }

        protected abstract IEnumerable<MStockSyncRequst> GetErpGoodsStockImpl(long[] vcCodes, int stockType);
    }
}
