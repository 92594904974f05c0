/*
 * Lists login users that are not managers from T_GBL_LoginUser, ordered by Rec, as ErpID,
 * OperatorName and OperatorCode with a constant MuSelect of 0. Up to three search strings each
 * append a contains filter on full name or user code, and all appended clauses must hold together.
 */
using System.Linq;
using System.Text;
using Carpa.Web.Script;
using SellaTix.Model.Base;
using SellaTix.Model.Base.Operator;
using SellaTix.Model.TCBase;

namespace SellaTix.DAL.TCBase
{
    public class TCOperatorDAL : DALParent
    {
        public System.Data.DataTable QueryListData(OperatorDbQueryModel queryParams)
        {
            // Clauses collected here are inserted at the {0} slot after the fixed ismanager
            // condition.
            var sbl = new StringBuilder();
            // Each of the three search fields uses its own parameter name. Each non-empty field
            // adds its own clause to the query.
            if (!string.IsNullOrEmpty(queryParams.TCSearchStr))
            {
                // IsNullOrEmpty lets a whitespace-only value through, so a single space still adds
                // a clause that matches names or codes containing a space.
                sbl.Append(" AND (lgn.FullName LIKE @OperatorCode OR lgn.UserCode LIKE @OperatorCode) ");
                Db.AddParameter("@OperatorCode",
                    string.Format("%{0}%", queryParams.TCSearchStr));
            }
            if (!string.IsNullOrEmpty(queryParams.SearchStr))
            {
                sbl.Append(" AND (lgn.FullName LIKE @SearchStr OR lgn.UserCode LIKE @SearchStr) ");
                Db.AddParameter("@SearchStr",
                    string.Format("%{0}%", queryParams.SearchStr));
            }
            if (!string.IsNullOrEmpty(queryParams.ExactSearchStr))
            {
                sbl.Append(" AND (lgn.FullName LIKE @ExactSearchStr OR lgn.UserCode LIKE @ExactSearchStr) ");
                Db.AddParameter("@ExactSearchStr",
                    string.Format("%{0}%", queryParams.ExactSearchStr));
            }

            const string sql = @"SELECT 0 AS MuSelect,lgn.Rec AS ErpID,lgn.FullName AS OperatorName,lgn.UserCode AS OperatorCode 
                           FROM dbo.T_GBL_LoginUser AS lgn WHERE lgn.ismanager = 0 {0} ORDER BY lgn.Rec ";

            return Db.ExecuteSQL(string.Format(sql, sbl.ToString()));
        }
    }
}
