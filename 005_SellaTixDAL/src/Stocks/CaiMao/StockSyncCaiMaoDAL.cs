/*
 * Exposes the shared CaiMao stock-sync queries under plug-in name "CaiMao".
 */
using SellaTix.Model.Base.Whs;
using StructureMap;

namespace SellaTix.DAL.Stocks.CaiMao
{
    [Pluggable("CaiMao")]
    public class StockSyncCaiMaoDAL : StockSyncCaiMaoAbstractDAL
    {
    }
}
