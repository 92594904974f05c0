/*
 * Exposes the shared CaiMao stock-sync queries under plug-in name "CaiMaoNet".
 */
using SellaTix.Model.Base.Whs;
using StructureMap;

namespace SellaTix.DAL.Stocks.CaiMao
{
    [Pluggable("CaiMaoNet")]
    public class StockSyncCaiMaoNetDAL : StockSyncCaiMaoAbstractDAL
    {
    }
}
