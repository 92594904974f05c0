/*
 * Exposes the goods sync data access inherited from LorveviaGoodsSyncDAL under the StructureMap
 * plugin key HHOnline, adding no members.
 */
using SellaTix.Interface;
using SellaTix.Interface.Base.Goods;
using StructureMap;

namespace SellaTix.DAL.Base.Goods
{
    [Pluggable("HHOnline")]
    public class HHGoodsSyncDAL : LorveviaGoodsSyncDAL, IGoodsSyncDAL, IDataAccessDAL
    {
        public HHGoodsSyncDAL()
        {
        }
    }
}
