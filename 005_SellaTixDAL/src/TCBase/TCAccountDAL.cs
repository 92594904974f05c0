/*
 * Lists leaf accounts (ASonnum = 0, not deleted) whose ATypeID begins with a fixed prefix,
 * returned as FinanceID, FinanceName and FinanceCode rows in rowindex order. Optional search text
 * becomes a LIKE filter on name or user code. The filter is bound as a parameter on the inherited
 * Db helper and spliced into the query's {0} slot.
 */
using Carpa.Web.Script;
using SellaTix.Model.Base;
using SellaTix.Model.TCBase;

namespace SellaTix.DAL.TCBase
{
    public class TCAccountDAL : DALParent
    {
        public TCAccountDAL() { }

        public TCAccountDAL(string connectionString)
            : base(connectionString)
        {
            // Runs after the base constructor, so Db ends up holding a helper built from this
            // connection string.
            Db = new DbHelper(connectionString);
        }

        public TCAccountDAL(DbHelper dbHelper)
            : base(dbHelper)
        {

        }

        public virtual System.Data.DataTable GetAccountList(TCAccountModel model)
        {
            const string sql =
                @"select ATypeID AS FinanceID,afullname AS FinanceName,ausercode AS FinanceCode  FROM atype  WHERE Deleted = 0 AND ASonnum = 0 AND Deleted = 0 AND ATypeID like '0000400003%' {0} order by rowindex ";

            // If both search strings are set, the second assignment replaces the first clause, so
            // only ExactSearchStr filters. Each value is wrapped for a contains match, e.g. "cash"
            // becomes "%cash%".
            var where = string.Empty;

            if (!string.IsNullOrWhiteSpace(model.SearchStr))
            {
                where = @" AND ( afullname like @SearchStr OR ausercode like @SearchStr ) ";
                Db.AddParameter("@SearchStr", "%" + model.SearchStr + "%");
            }
            if (!string.IsNullOrWhiteSpace(model.ExactSearchStr))
            {
                where = @" AND ( afullname like @ExactSearchStr OR ausercode like @ExactSearchStr ) ";
                Db.AddParameter("@ExactSearchStr", "%" + model.ExactSearchStr + "%");
            }

            return Db.ExecuteSQL(string.Format(sql, where));
        }
    }
}
