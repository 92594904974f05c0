/*
 * Lists undeleted MenInfo rows ordered by MenCode, optionally filtered by name or code, and then
 * puts one fixed row at the top of the result. The query uses the inherited Db helper.
 */
using Carpa.Web.Script;
using SellaTix.Model.TCBase;

namespace SellaTix.DAL.TCBase
{
    public class TCMenDAL : DALParent
    {
        public TCMenDAL() { }

        public TCMenDAL(string connectionString)
            : base(connectionString)
        {
            Db = new DbHelper(connectionString);
        }

        public TCMenDAL(DbHelper dbHelper)
            : base(dbHelper)
        {

        }

        public System.Data.DataTable GetList(TCMenModel model)
        {
            const string sql =
                @"SELECT 0 AS Multi, MenID , MenName, MenCode FROM MenInfo WHERE deleted=0 {0} order by MenCode ";

            // When both search strings are given, the ExactSearchStr clause replaces the SearchStr
            // clause.
            var where = string.Empty;

            if (!string.IsNullOrWhiteSpace(model.SearchStr))
            {
                where = " AND ( MenName like @SearchStr OR MenCode like @SearchStr ) ";
                Db.AddParameter("@SearchStr", "%" + model.SearchStr + "%");
            }
            if (!string.IsNullOrWhiteSpace(model.ExactSearchStr))
            {
                where = " AND ( MenName like @ExactSearchStr OR MenCode like @ExactSearchStr ) ";
                Db.AddParameter("@ExactSearchStr", "%" + model.ExactSearchStr + "%");
            }

            var data = Db.ExecuteSQL(string.Format(sql, where));

            // The fixed row with MenID "0" and code "zd" is added whatever the search text, so it
            // appears even when the filter matches nothing. Inserting at index 0 keeps it ahead of
            // the sorted rows.
            var r = data.NewRow();
            r["Multi"] = "0";
            r["MenID"] = "0";
            r["MenName"] = "总店";
            r["MenCode"] = "zd";

            data.Rows.InsertAt(r, 0);

            return data;
        }


    }
}
