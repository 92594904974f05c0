/*
 * Lists leaf, undeleted Branch rows ordered by UserCode, each with a constant Multi column of 0,
 * filtered by name or user code when search text is given. The query runs on the DbHelper passed
 * in rather than the inherited Db, so its parameters land on the caller's helper.
 */
using Carpa.Web.Script;
using SellaTix.Model.TCBase;

namespace SellaTix.DAL.TCBase
{
    public class TCBranchDAL : DALParent
    {
        public TCBranchDAL() { }

        public TCBranchDAL(string connectionString)
            : base(connectionString)
        {
            // Db is assigned after the base constructor, using a helper on the same connection
            // string.
            Db = new DbHelper(connectionString);
        }

        public TCBranchDAL(DbHelper dbHelper)
            : base(dbHelper)
        {

        }

        public System.Data.DataTable GetFZNetBranchList(TCBranchModel model, string userId, DbHelper db)
        {
            const string sql =
                @"select 0 AS Multi, BranchID, UserCode, FullName, Comment  FROM Branch  WHERE Deleted = 0 AND Sonnum = 0 {0} order by UserCode ";

            // When ExactSearchStr is set, its clause replaces the SearchStr clause; each value is
            // wrapped as %text%.
            var where = string.Empty;

            if (!string.IsNullOrWhiteSpace(model.SearchStr))
            {
                where = @" AND ( FullName like @SearchStr OR UserCode like @SearchStr ) ";
                db.AddParameter("@SearchStr", "%" + model.SearchStr + "%");
            }
            if (!string.IsNullOrWhiteSpace(model.ExactSearchStr))
            {
                where = @" AND ( FullName like @ExactSearchStr OR UserCode like @ExactSearchStr ) ";
                db.AddParameter("@ExactSearchStr", "%" + model.ExactSearchStr + "%");
            }

            return db.ExecuteSQL(string.Format(sql, where));
        }

    }
}
