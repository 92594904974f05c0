/*
 * Reads and writes role permission data through the DbHelper inherited from DALParent, whose Db
 * property throws if no helper was supplied. QueryLimitByRole lists every menu-linked jurisdiction
 * with a flag showing whether the given role holds it. The other methods pass table names, a model
 * and column names to IsExists, Delete and InsertList.
 */
using Carpa.Web.Script;
using SellaTix.Model.SysSet;
using SellaTix.Utils;
using System.Collections.Generic;

namespace SellaTix.DAL
{
    public class LimitDAL : DALParent//据访问类
    {
        /// <summary>
        /// The RoleID test is in the LEFT JOIN's ON clause rather than a WHERE, so jurisdictions
        /// the role lacks still appear with HasLimit 0. For example, if role 3 holds jurisdiction
        /// 10 but not 11, both rows come back, 10 with 1 and 11 with 0. The INNER JOIN drops
        /// jurisdictions whose MenuID has no menu row. The trailing spaces let ORDER BY be appended
        /// directly.
        /// </summary>
        private string queryLimitByRoleSql = @"SELECT jur.JurID, JurName, JurOperName, jur.MenuID, JurTypeID, jur.OrderID, CAST((CASE WHEN roleJur.JurID IS NULL THEN 0 ELSE 1 END) AS BIT) AS HasLimit 
                                               FROM Plu_SS_Jurisdiction jur 
                                               INNER JOIN Plu_SS_WebMenu menu ON menu.MenuID = jur.MenuID
                                               LEFT JOIN Plu_SS_Role_Jur roleJur ON roleJur.JurID = jur.JurID AND roleJur.RoleID = @RoleID  ";
        /// <summary>
        /// 构造函数
        /// </summary>
        public LimitDAL(){}

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="helper">数据库操作类</param>
        public LimitDAL(DbHelper helper):base(helper) {}

        /// <summary>
        /// 查询角色对应的权限
        /// </summary>
        /// <param name="roleID"></param>
        /// <returns></returns>
        public List<LimitModel> QueryLimitByRole(int roleID)
        {
            // The parameter is added to the shared helper before ExecuteSQL because the query text
            // refers to @RoleID.
            Db.AddParameter("@RoleID",roleID);
            string sql = queryLimitByRoleSql + " ORDER BY jur.OrderID";
            return ConvertUtils.DataTableToList<LimitModel>(Db.ExecuteSQL(sql));
        }

        /// <summary>
        /// 查询用户是否存在
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        public bool QueryIsLoginUserRole(RoleOperatorModel role)
        {
            // Matches the operator-role table on RoleID and OperID together.
            return this.IsExists("Plu_SS_Oper_Role", role, new string[] { "RoleID", "OperID" }, string.Empty);
        }

        /// <summary>
        /// 查询角色是否存在
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        public bool CheckRoleIsExist(RoleLimitModel role)
        {
            return this.IsExists("Plu_SS_Role", role, new string[] { "RoleID" }, string.Empty);
        }

        /// <summary>
        /// 保存权限
        /// </summary>
        /// <param name="role"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        public bool Save(RoleLimitModel role, List<RoleLimitModel> list)
        {
            // Rows for the role's RoleID are removed before the list is inserted, so the saved set
            // replaces the old one rather than merging with it.
            this.Delete("Plu_SS_Role_Jur", role, new string[] { "RoleID" });
            this.InsertList("Plu_SS_Role_Jur", list, new string[] { "ZTID" });
            // Returns true whenever both calls finish without throwing.
            return true;
        }
    }
}
