using SellaTix.Model.TCBase;

namespace SellaTix.DAL.TCBase
{
    using StructureMap;
    /// <summary>
    /// 汇皇
    /// </summary>
    [Pluggable("LorveVia")]
    public class LorveviaTCGoodsDAL : TCGoodsDAL
    {
    }
}
