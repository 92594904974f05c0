/*
 * Lists leaf, undeleted stype rows ordered by UserCode as STypeID, SFullName and UserCode, plus a
 * constant Multi of 0. An optional contains filter on name or code is bound on the inherited Db
 * helper.
 */
using Carpa.Web.Script;
using SellaTix.Model.TCBase;

namespace SellaTix.DAL.TCBase
{
    public class TCSTypeDAL : DALParent
    {
        public TCSTypeDAL() { }

        public TCSTypeDAL(string connectionString)
            : base(connectionString)
        {
            // Db is assigned a helper for this connection string once the base constructor has
            // run.
            Db = new DbHelper(connectionString);
        }

        public TCSTypeDAL(DbHelper dbHelper)
            : base(dbHelper)
        {

        }

        public System.Data.DataTable GetSTypeList(TCSTypeModel model)
        {
            const string sql =
                @"SELECT 0 AS Multi, TypeId AS STypeID, FullName AS SFullName, UserCode FROM stype WHERE sonnum = 0 AND deleted=0 {0} order by UserCode ";

            // If both strings are given, the ExactSearchStr clause overwrites the SearchStr one;
            // each is wrapped as %text%.
            var where = string.Empty;

            if (!string.IsNullOrWhiteSpace(model.SearchStr))
            {
                where = " AND ( FullName like @SearchStr OR UserCode like @SearchStr ) ";
                Db.AddParameter("@SearchStr", "%" + model.SearchStr + "%");
            }
            if (!string.IsNullOrWhiteSpace(model.ExactSearchStr))
            {
                where = " AND ( FullName like @ExactSearchStr OR UserCode like @ExactSearchStr ) ";
                Db.AddParameter("@ExactSearchStr", "%" + model.ExactSearchStr + "%");
            }

            return Db.ExecuteSQL(string.Format(sql, where));
        }


    }
}
