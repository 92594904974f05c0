/*
 * Registers the inherited TCGoodsDAL behaviour unchanged under the StructureMap name HHOnline.
 */
using SellaTix.Model.TCBase;

namespace SellaTix.DAL.TCBase
{
    using StructureMap;

    [Pluggable("HHOnline")]
    public class HHTCGoodsDAL : TCGoodsDAL
    {
    }
}
