/*
 * Provides data access for syncing account units to WMS. Its one query lists leaf Ac_Items rows of
 * type B, filtered by a table-valued function.
 */
using SellaTix.Model;
using SellaTix.Model.Base.Account;
using Carpa.Web.Script;
using System.Data;
using SellaTix.Model.Enumeration.WMS;
using Newtonsoft.Json;
using System.Data.SqlClient;

namespace SellaTix.DAL.WMS.WMSAccountSync
{
    /// <summary>
    /// 往来单位同步数据访问
    /// </summary>
    public class WmsAccountSyncDAL : DALParent
    {
        public WmsAccountSyncDAL() { }
        public WmsAccountSyncDAL(string connectionString) : base(connectionString)
        {
            // Db is assigned a new helper on the same connection string after the base constructor
            // runs.
            Db = new DbHelper(connectionString);
        }

        public WmsAccountSyncDAL(DbHelper dbHelper) : base(dbHelper) { }


        /// <summary>
        /// 查询往来单位列表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public DataTable GetAccountList(AccountSyncModel model, DbHelper db)
        {
            // SonNum = 0 keeps leaf items only. The join with F_GetAllManagerBaseTypeId limits
            // rows to the type ids it returns. Mult is a constant 0 column. The query runs on the
            // db argument, not on this instance's Db.
            string sql = @"select 0 Mult, UserCode AccountCode,FullName AccountName,WdSyncFlag UpFlag,nId ErpID,Comment Remark from Ac_Items A INNER JOIN F_GetAllManagerBaseTypeId('', 5, '00001') ON F_GetAllManagerBaseTypeId.TypeId = nid WHERE SonNum = 0 and TypeName = 'B'";
            return db.ExecuteSQL(sql);
        }
    }
}
