/*
 * Goods list data access returning a DataTable for a TCGoodsModel query.
 */
using System.Data;
using SellaTix.Model.TCBase;

namespace SellaTix.Interface.TCBase
{
    public interface ITCGoodsDAL : IDataAccessDAL
    {
        DataTable GetGoodsList(TCGoodsModel model);
    }
}
