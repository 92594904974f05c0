/*
 * Reads and replaces a local table of logistics units, Plu_LogistBtype. GetLogistList filters by a
 * contains-match and by an exact match on code or name. UpdateLogistInfo deletes every row and
 * then inserts the supplied list one row at a time.
 */
using SellaTix.Model.Base.BType;
using SellaTix.Model.Response.BType;
using SellaTix.Model.TCBase;
using Newtonsoft.Json;
using StructureMap;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace SellaTix.DAL.Base.BType
{
    public class LogistSelectDAL : DALParent
    {
        public LogistSelectDAL() { }

        public LogistSelectDAL(string connectionString)
            : base(connectionString)
        {
            // After the base constructor runs, Db is replaced with a new helper built from
            // connectionString.
            Db = new Carpa.Web.Script.DbHelper(connectionString);
        }

        public LogistSelectDAL(Carpa.Web.Script.DbHelper dbHelper): base (dbHelper) { }


        /// <summary>
        /// 获取物流单位信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public DataTable GetLogistList(LogistSelectModel model,Carpa.Web.Script.DbHelper Db)
        {
            // Uses the Db argument, not the Db property, for its parameters and execution, so the
            // caller chooses the connection. A SearchStr of "SF" adds @SearchStr = "%SF%", and an
            // ExactSearchStr adds an equality test. Both filters may apply together, and with
            // neither the query returns every row.
            StringBuilder whereSql = new StringBuilder();
            string sql = "  SELECT LogistBTypeID,LogistBTypeCode,LogistBTypeName,StartCode FROM Plu_LogistBtype WHERE 1=1 {0}";
            if (!string.IsNullOrWhiteSpace(model.SearchStr))
            {
                whereSql.Append(" AND ( LogistBTypeCode like @SearchStr OR LogistBTypeName like @SearchStr ) ");
                Db.AddParameter("@SearchStr", "%" + model.SearchStr + "%");
            }
            if (!string.IsNullOrWhiteSpace(model.ExactSearchStr))
            {
                whereSql.Append(string.Format(" AND ( LogistBTypeCode = @ExactSearchStr OR LogistBTypeName = @ExactSearchStr ) ", model.ExactSearchStr));
                Db.AddParameter("@ExactSearchStr",model.ExactSearchStr);
            }
            return Db.ExecuteSQL((string.Format( sql, whereSql)));
        }

        /// <summary>
        /// 更新物流单位资料
        /// </summary>
        /// <param name="logists"></param>
        public void UpdateLogistInfo(List<LogistInfo> logists)
        {
            // The delete runs before any insert, so the table ends up holding the supplied list;
            // an empty list leaves the table empty.
            string delSql = " DELETE FROM Plu_LogistBtype "; 
            Db.ExecuteNonQuerySQL(delSql);
            string sql = "  INSERT INTO Plu_LogistBtype (LogistBTypeID,LogistBTypeCode,LogistBTypeName,StartCode) VALUES (@LogistBTypeID,@LogistBTypeCode,@LogistBTypeName,@StartCode) ";
            foreach (var item in logists)
            {
                // The same four parameter names are added again for every item before each insert.
                Db.AddParameter("@LogistBTypeID", item.LogistBTypeID);
                Db.AddParameter("@LogistBTypeCode", item.LogistBTypeCode);
                Db.AddParameter("@LogistBTypeName", item.LogistBTypeName);
                Db.AddParameter("@StartCode", item.StartCode);
                Db.ExecuteNonQuerySQL(sql);
            }
        }

    }
}
