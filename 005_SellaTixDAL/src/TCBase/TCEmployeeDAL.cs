/*
 * Builds employee pick lists from several employee table layouts, each shaped into the same ElyID,
 * ElyName, ElyCode and DeptName columns. One method calls the Web_SearchOneE stored procedure and
 * copies its columns into those names. The other four run a SELECT joined to department, with a
 * LIKE filter on name or code, against the DbHelper the caller passes. The layouts differ in key,
 * join column and stop flag: Rec, TypeID, ETypeID, or DtypeID joined to typeid.
 */
using System.Linq;
using Carpa.Web.Script;
using SellaTix.Model.TCBase;

namespace SellaTix.DAL.TCBase
{
    public class TCEmployeeDAL : DALParent
    {
        public TCEmployeeDAL() { }

        public TCEmployeeDAL(string connectionString)
            : base(connectionString)
        {
            Db = new DbHelper(connectionString);
        }

        public TCEmployeeDAL(DbHelper dbHelper)
            : base(dbHelper)
        {

        }

        /// <summary>
        /// 分销获取店铺员工列表
        /// </summary>
        /// <param name="model"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public System.Data.DataTable GetFenXiaoEmployeeList(TCEmployeeModel model, string userId, DbHelper db)
        {

            // ExactSearchStr, when set, overwrites SearchStr, so one filter string reaches the
            // procedure; it stays empty when neither is given.
            var search = string.Empty;

            if (!string.IsNullOrWhiteSpace(model.SearchStr))
            {
                search = model.SearchStr;
            }
            if (!string.IsNullOrWhiteSpace(model.ExactSearchStr))
            {
                search = model.ExactSearchStr;
            }

            // The parent, mode and paging arguments are fixed values; only the filter and the
            // operator ID vary between calls.
            db.AddParameter("@parid", "00001");
            db.AddParameter("@filter", search);
            db.AddParameter("@Mode", "FullNameOrUserCode");
            db.AddParameter("@intPageNo", 1);
            db.AddParameter("@intPageSize", 2000);
            db.AddParameter("@OperatorID", userId);
            var data = db.ExecuteProcedure("Web_SearchOneE");

            // Columns.Add with only a name creates string columns, so the copied IDs and codes
            // come back as text under the names the other employee lists use.
            data.Columns.Add("ElyID");
            data.Columns.Add("ElyName");
            data.Columns.Add("ElyCode");
            data.Columns.Add("DeptName");

            // Each copy needs the procedure's result to contain UserCode, FullName, typeId and
            // Department; if one is missing, the row indexer throws.
            foreach (System.Data.DataRow r in data.Rows)
            {
                r["ElyCode"] = r["UserCode"];
                r["ElyName"] = r["FullName"];
                r["ElyID"] = r["typeId"];
                r["DeptName"] = r["Department"];
            }

            return data;
        }

        public System.Data.DataTable GetQFEmployeeList(TCEmployeeModel model, DbHelper db)
        {
            // Keys employees by Rec and joins departments on Rec. Stopped, deleted and non-leaf
            // employees are excluded, and the LEFT JOIN keeps employees without a department, with
            // a null DeptName.
            const string sql =
                @"select a.Rec AS ElyID,a.fullname AS ElyName,a.usercode AS ElyCode,b.fullname AS DeptName from Employee A LEFT JOIN  department B ON A.department = B.Rec WHERE A.IsStop = 0 AND A.Deleted = 0 AND A.sonnum = 0 {0}";

            // Here and in the sibling methods below, ExactSearchStr replaces the SearchStr clause
            // when both are set, and each value is wrapped as %text%.
            var where = string.Empty;

            if (!string.IsNullOrWhiteSpace(model.SearchStr))
            {
                where = @" AND ( a.fullname like @SearchStr OR a.usercode like @SearchStr ) ";
                db.AddParameter("@SearchStr", "%" + model.SearchStr + "%");
            }
            if (!string.IsNullOrWhiteSpace(model.ExactSearchStr))
            {
                where = @" AND ( a.fullname like @ExactSearchStr OR a.usercode like @ExactSearchStr ) ";
                db.AddParameter("@ExactSearchStr", "%" + model.ExactSearchStr + "%");
            }

            return db.ExecuteSQL(string.Format(sql, where));
        }

        public System.Data.DataTable GetCMEmployeeList(TCEmployeeModel model, DbHelper db)
        {
            // In this layout employees and departments are keyed by TypeID/typeid, and rows are
            // filtered only on deleted and sonnum, with no stop flag.
            const string sql =
                @"  select A.TypeID AS ElyID,A.fullname AS ElyName,A.usercode AS ElyCode,B.fullname AS DeptName from Employee A LEFT JOIN  department B ON A.Department = B.typeid WHERE A.deleted = 0 AND A.Deleted = 0 AND A.sonnum = 0  {0}";

            var where = string.Empty;

            if (!string.IsNullOrWhiteSpace(model.SearchStr))
            {
                where = @" AND ( A.fullname like @SearchStr OR A.usercode like @SearchStr ) ";
                db.AddParameter("@SearchStr", "%" + model.SearchStr + "%");
            }
            if (!string.IsNullOrWhiteSpace(model.ExactSearchStr))
            {
                where = @" AND ( A.fullname like @ExactSearchStr OR A.usercode like @ExactSearchStr ) ";
                db.AddParameter("@ExactSearchStr", "%" + model.ExactSearchStr + "%");
            }

            return db.ExecuteSQL(string.Format(sql, where));
        }

        public System.Data.DataTable GetEmployeeList(TCEmployeeModel model, DbHelper db)
        {
            // Here the columns carry e and d prefixes, such as ETypeID and efullname, and the
            // department join uses dtypeid.
            const string sql =
                @"select ETypeID AS ElyID,efullname AS ElyName,eusercode AS ElyCode,dfullname AS DeptName from Employee A LEFT JOIN  department B ON A.department = B.dtypeid WHERE A.IsStop = 0 AND A.Deleted = 0 AND A.esonnum = 0 {0}";

            var where = string.Empty;

            if (!string.IsNullOrWhiteSpace(model.SearchStr))
            {
                where = @" AND ( efullname like @SearchStr OR eusercode like @SearchStr ) ";
                db.AddParameter("@SearchStr", "%" + model.SearchStr + "%");
            }
            if (!string.IsNullOrWhiteSpace(model.ExactSearchStr))
            {
                where = @" AND ( efullname like @ExactSearchStr OR eusercode like @ExactSearchStr ) ";
                db.AddParameter("@ExactSearchStr", "%" + model.ExactSearchStr + "%");
            }

            return db.ExecuteSQL(string.Format(sql, where));
        }

        /// <summary>
        /// 分销
        /// </summary>
        /// <param name="model"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public System.Data.DataTable GetFZSEmployeeList(TCEmployeeModel model, DbHelper db)
        {
            // The department is matched through the employee's DtypeID, and the stop flag is named
            // Stop rather than IsStop.
            const string sql =
                @" select A.TypeID AS ElyID,A.fullname AS ElyName,A.usercode AS ElyCode,B.fullname AS DeptName from Employee A LEFT JOIN  department B ON A.DtypeID = B.typeid WHERE A.Stop = 0 AND A.Deleted = 0 AND A.sonnum = 0 {0}";

            var where = string.Empty;

            if (!string.IsNullOrWhiteSpace(model.SearchStr))
            {
                where = @" AND ( A.fullname like @SearchStr OR A.usercode like @SearchStr ) ";
                db.AddParameter("@SearchStr", "%" + model.SearchStr + "%");
            }
            if (!string.IsNullOrWhiteSpace(model.ExactSearchStr))
            {
                where = @" AND ( A.fullname like @ExactSearchStr OR A.usercode like @ExactSearchStr ) ";
                db.AddParameter("@ExactSearchStr", "%" + model.ExactSearchStr + "%");
            }

            return db.ExecuteSQL(string.Format(sql, where));
        }
    }
}
