/*
 * Returns ValviLixS account rows from atype: leaf, non-deleted rows whose TypeID begins with
 * '0000400003' and whose BranchID is '0000100001', ordered by Rec. A keyword in fullname or
 * usercode can optionally filter the list.
 */
using SellaTix.Interface;
using SellaTix.Interface.TCBase;
using SellaTix.Model;
using SellaTix.Model.TCBase;
using StructureMap;
using System.Data;
namespace SellaTix.DAL.TCBase
{
    [Pluggable("ValviLixS")]
    public class ValvilixSTCAccountDAL : TCAccountDAL
        , ITCAccountDAL
    {
        public override DataTable GetAccountList(TCAccountModel model)
        {
            // This is the QianFang account query plus the BranchID condition. {0} takes the
            // keyword clause or nothing.
            string sql = @"select TypeID AS FinanceID,fullname AS FinanceName,usercode AS FinanceCode  FROM atype  WHERE Deleted = 0 AND Sonnum = 0 AND TypeID like '0000400003%' and BranchID = '0000100001' {0} order by Rec ";
            #region 过滤条件
            string whereIn = string.Empty;
            string keyword = string.Empty;
            if (!string.IsNullOrWhiteSpace(model.SearchStr))
            {
                whereIn = " AND ( fullname like '%'+@Keyword+'%' OR usercode like '%'+@Keyword+'%' ) ";
                keyword = model.SearchStr;

            }
            // ExactSearchStr replaces SearchStr when both are set.
            if (!string.IsNullOrWhiteSpace(model.ExactSearchStr))
            {
                whereIn = " AND ( fullname like '%'+@Keyword+'%' OR usercode like '%'+@Keyword+'%' ) ";
                keyword = model.ExactSearchStr;

            }
            #endregion
            // @Keyword is bound only when the clause uses it.
            if (whereIn.Length > 0)
                Db.AddParameter("@Keyword", keyword);

            return Db.ExecuteSQL(string.Format(sql, whereIn))
                ;
        }
    }
}
