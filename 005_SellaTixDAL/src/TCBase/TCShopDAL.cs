/*
 * Lists undeleted shops with Start = 1, ordered by ShopCode, using the DbHelper the caller passes.
 * Columns are renamed so that ShopId comes out as BranchID, next to ShopCode, ShopName, Start,
 * Comment and a constant Multi of 0. Search text adds a contains filter on name or code, and
 * model.Start can add a further Start condition.
 */
using Carpa.Web.Script;
using SellaTix.Model.TCBase;

namespace SellaTix.DAL.TCBase
{
    public class TCShopDAL : DALParent
    {
        public TCShopDAL() { }

        public TCShopDAL(string connectionString)
            : base(connectionString)
        {
            Db = new DbHelper(connectionString);
        }

        public TCShopDAL(DbHelper dbHelper)
            : base(dbHelper)
        {

        }

        public System.Data.DataTable GetFZNetShopList(TCShopModel model, string userId, DbHelper db)
        {
            const string sql =
                @"select 0 AS Multi,ShopId AS BranchID,ShopCode AS ShopCode,ShopName AS ShopName,Start,Comment  FROM shop  WHERE Deleted = 0 AND Start=1 {0} order by ShopCode ";

            // When ExactSearchStr is set, its clause replaces the SearchStr clause; each value is
            // wrapped as %text%.
            var where = string.Empty;

            if (!string.IsNullOrWhiteSpace(model.SearchStr))
            {
                where = @" AND ( ShopName like @SearchStr OR ShopCode like @SearchStr ) ";
                db.AddParameter("@SearchStr", "%" + model.SearchStr + "%");
            }
            if (!string.IsNullOrWhiteSpace(model.ExactSearchStr))
            {
                where = @" AND ( ShopName like @ExactSearchStr OR ShopCode like @ExactSearchStr ) ";
                db.AddParameter("@ExactSearchStr", "%" + model.ExactSearchStr + "%");
            }

            // Only 0 or 1 is formatted into the SQL text; any other Start value adds no condition.
            if (model.Start == 0 || model.Start == 1)
            {
                where += string.Format(@" AND Start={0} ", model.Start);
            }

            return db.ExecuteSQL(string.Format(sql, where));
        }
    }
}
