using SellaTix.Model.Enumeration;
using System.Data.SqlClient;
using SellaTix.Model.Base.Goods;
using SellaTix.Model.TCBase;
using SellaTix.Interface.Base.Goods;
using SellaTix.Interface;
using StructureMap;

namespace SellaTix.DAL.Base.Goods
{
    /// <summary>
    /// 商品资料下载处理类
    /// </summary>
    [Pluggable("CaiMao")]
    public class CaimaoGoodsSyncDAL : CaimaoNetGoodsSyncDAL, IGoodsSyncDAL, IDataAccessDAL
    {
    }
}
