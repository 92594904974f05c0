/*
 * Returns ValviLixNet account rows from Expenses, using Rec as FinanceID. Rows are limited to
 * branch '0000100001', leaf and non-deleted, and ordered by Rec. A keyword in fullname or usercode
 * can optionally filter the list.
 */
using SellaTix.Interface;
using SellaTix.Interface.TCBase;
using SellaTix.Model;
using SellaTix.Model.TCBase;
using StructureMap;
using System.Data;
namespace SellaTix.DAL.TCBase
{
    [Pluggable("ValviLixNet")]
    public class ValvilixNetTCAccountDAL : TCAccountDAL
        , ITCAccountDAL
    {
        public override DataTable GetAccountList(TCAccountModel model)
        {
            // The inner joins drop any expense that has no matching Branch row, or whose ExStyle
            // has no matching GetId row from GetIdStrListTable('1,2,3,4').
            string sql = @" SELECT p.Rec AS FinanceID,p.fullname AS FinanceName,p.usercode AS FinanceCode
                            FROM  Expenses p 
                            INNER JOIN dbo.Branch b ON b.BranchID=p.BranchID
            			    INNER JOIN GetIdStrListTable('1,2,3,4') g ON g.GetId=p.ExStyle
                            WHERE p.branchid='0000100001'  
                            AND p.sonnum = 0 AND p.deleted = 0 {0} ORDER BY p.Rec ";
            #region 过滤条件
            string whereIn = string.Empty;
            string keyword = string.Empty;
            if (!string.IsNullOrWhiteSpace(model.SearchStr))
            {
                whereIn = " AND ( p.fullname like '%'+@Keyword+'%' OR p.usercode like '%'+@Keyword+'%' ) ";
                keyword = model.SearchStr;

            }
            // ExactSearchStr wins over SearchStr when both are set.
            if (!string.IsNullOrWhiteSpace(model.ExactSearchStr))
            {

                whereIn = " AND ( p.fullname like '%'+@Keyword+'%' OR p.usercode like '%'+@Keyword+'%' ) ";
                keyword = model.ExactSearchStr;
            }
            #endregion
            // @Keyword is bound only when the clause was inserted.
            if (whereIn.Length > 0)
                Db.AddParameter("@Keyword", keyword);

            return Db.ExecuteSQL(string.Format(sql, whereIn))
                ;
        }
    }
}
