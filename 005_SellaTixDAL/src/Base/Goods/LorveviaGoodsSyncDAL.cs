using SellaTix.Model.Base.Goods;
using SellaTix.Model.Entity.Goods;
using SellaTix.Utils;
using StructureMap;

namespace SellaTix.DAL.Base.Goods
{
    /// <summary>
    /// 会环老库商品同步业务处理类
    /// </summary>
    [PluggableAttribute("LorveVia")]
    public class LorveviaGoodsSyncDAL : GoodsSyncDAL, Interface.Base.Goods.IGoodsSyncDAL
    {
    }
}
