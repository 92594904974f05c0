/*
 * Lists leaf, active goods from ptype (no sub-items, not deleted, not stopped) as GoodsID,
 * GoodsName and GoodsCode through the inherited Db helper. Filters are appended rather than
 * replaced, so each active condition narrows the result with AND.
 */
using Carpa.Web.Script;
using SellaTix.Model.TCBase;

namespace SellaTix.DAL.TCBase
{
    public class TCGoodsDAL : DALParent, Interface.TCBase.ITCGoodsDAL
    {
        public virtual System.Data.DataTable GetGoodsList(TCGoodsModel model)
        {
            const string sql =
                @"SELECT ptypeid AS GoodsID,pfullname AS GoodsName,pusercode AS GoodsCode From ptype WHERE psonnum = 0 and soncount = 0 and deleted = 0 and isstop = 0 {0}";

            string where = string.Empty;

            // SearchFW restricts the list to rows with ptypetype 1.
            if (model.SearchFW)
            {
                where += " and ptypetype = 1 ";
            }

            if (!string.IsNullOrWhiteSpace(model.SearchStr))
            {
                where += @" AND ( pfullname like @SearchStr OR pusercode like @SearchStr ) ";
                Db.AddParameter("@SearchStr", "%" + model.SearchStr + "%");
            }
            // Because clauses are appended here, setting both strings requires a row to match both
            // the SearchStr and the ExactSearchStr clause.
            if (!string.IsNullOrWhiteSpace(model.ExactSearchStr))
            {
                where += @" AND ( pfullname like @ExactSearchStr OR pusercode like @ExactSearchStr ) ";
                Db.AddParameter("@ExactSearchStr", "%" + model.ExactSearchStr + "%");
            }

            return Db.ExecuteSQL(string.Format(sql, where));
        }
    }
}
