/*
 * Lists leaf, non-deleted goods by ID, name and code for the FenXiao back end, in no stated order.
 */
using System.Data;
using SellaTix.Model.TCBase;

namespace SellaTix.DAL.TCBase
{
    using StructureMap;
    [Pluggable("FenXiao")]
    public class FenxiaoTCGoodsDAL : TCGoodsDAL
    {
        public override DataTable GetGoodsList(TCGoodsModel model)
        {
            string sql = @"SELECT p.typeId AS GoodsID,p.FullName AS GoodsName,p.UserCode AS GoodsCode From ptype p WHERE p.sonnum = 0 and deleted = 0 {0}";
            string strWhere = string.Empty;
            // SearchFW narrows the list to rows with IsService = 1; otherwise the service flag is
            // not checked.
            if (model.SearchFW == true)
            {
                strWhere += " and p.IsService = 1 ";
            }
            if (!string.IsNullOrWhiteSpace(model.SearchStr))
            {
                this.Db.AddParameter("@SearchStr", "%" + model.SearchStr + "%");
                strWhere += " AND ( p.FullName like @SearchStr OR p.UserCode like @SearchStr ) ";
            }

            // Both search conditions are appended with AND, so setting both terms requires a row
            // to match each.
            if (!string.IsNullOrWhiteSpace(model.ExactSearchStr))
            {
                this.Db.AddParameter("@ExactSearchStr", "%" + model.ExactSearchStr + "%");
                strWhere += " AND ( p.FullName like @ExactSearchStr OR p.UserCode like @ExactSearchStr ) ";
            }
            return this.Db.ExecuteSQL(string.Format(sql, strWhere));
        }
    }
}
