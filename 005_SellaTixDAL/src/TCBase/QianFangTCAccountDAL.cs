/*
 * Returns QianFang account rows from atype: leaf, non-deleted rows whose TypeID begins with
 * '0000400003', ordered by Rec. A keyword found in fullname or usercode can optionally filter the
 * list.
 */
using SellaTix.Interface;
using SellaTix.Interface.TCBase;
using SellaTix.Model;
using SellaTix.Model.TCBase;
using StructureMap;
using System.Data;
namespace SellaTix.DAL.TCBase
{
    [Pluggable("QianFang")]
    public class QianFangTCAccountDAL : TCAccountDAL
        , ITCAccountDAL
    {
        public override DataTable GetAccountList(TCAccountModel model)
        {
            string sql = @"select TypeID AS FinanceID,fullname AS FinanceName,usercode AS FinanceCode  FROM atype  WHERE Deleted = 0 AND Sonnum = 0 AND TypeID like '0000400003%' {0} order by Rec ";
            #region 过滤条件
            string whereIn = string.Empty;
            string keyword = string.Empty;
            if (!string.IsNullOrWhiteSpace(model.SearchStr))
            {
                whereIn = " AND ( fullname like '%'+@Keyword+'%' OR usercode like '%'+@Keyword+'%' ) ";
                keyword = model.SearchStr;

            }
            // ExactSearchStr is checked second, so it replaces SearchStr when both are set; both
            // build the same substring clause.
            if (!string.IsNullOrWhiteSpace(model.ExactSearchStr))
            {

                whereIn = " AND ( fullname like '%'+@Keyword+'%' OR usercode like '%'+@Keyword+'%' ) ";
                keyword = model.ExactSearchStr;
            }
            #endregion
            // @Keyword is bound only when whereIn, and so the SQL, references it. With no keyword,
            // {0} becomes empty.
            if (whereIn.Length > 0)
                Db.AddParameter("@Keyword", keyword);

            return Db.ExecuteSQL(string.Format(sql, whereIn))
                ;
        }
    }
}
