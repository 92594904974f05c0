/*
 * Loads the web menu rows for a logged-in user and stores the OpenWMS switch. Administrators get
 * every active menu marked valid. Other users also get every active menu, but each row's IsValid
 * comes from the menus their active roles grant, and a fixed set of IDs is always valid. QueryMenu
 * reads Plu_SS_WebMenu and QueryQqdMenu reads Plu_SS_QqdWebMenu with the same logic. The Qqd
 * queries return a blank Icon.
 */
using SellaTix.DAL;
using SellaTix.Model;
using SellaTix.Utils;
using System.Collections.Generic;

namespace SellaTix.DAL
{
    public class MenuDAL : DALParent
    {        
        /// <summary>
        /// The admin query sets IsValid to a constant 1 and sorts by Lvl and then OrderID.
        /// </summary>
        private string queryAdminMenuSql = @"SELECT 1 AS IsValid , Icon,MenuID, MenuName, Caption, ParID, Lvl, IsRoot, OrderID, HotKey, Stt, WebURL, MenuType FROM Plu_SS_WebMenu WHERE Stt = 1 ORDER BY Lvl, OrderID ";
        private string queryAdminQqdMenuSql = @"SELECT 1 AS IsValid , '' AS Icon,MenuID, MenuName, Caption, ParID, Lvl, IsRoot, OrderID, HotKey, Stt, WebURL, MenuType FROM Plu_SS_QqdWebMenu WHERE Stt = 1 ORDER BY Lvl, OrderID ";
        /// <summary>
        /// The CTE collects the distinct MenuIDs reachable through the operator's active roles. The
        /// LEFT JOIN keeps every active menu. A menu is valid when a role grants it or its ID is
        /// 4000, 1050 or 1060. For example, an ungranted menu 4000 gets IsValid 1, while any other
        /// ungranted menu gets 0.
        /// </summary>
        private string queryRoleMenuSql = @";WITH JurMenu AS (
                                            SELECT DISTINCT jur.MenuID FROM Plu_SS_Jurisdiction jur
                                            INNER JOIN Plu_SS_Role_Jur roleJur ON jur.JurID = roleJur.JurID
                                            INNER JOIN Plu_SS_Role role ON roleJur.RoleID = role.RoleID 
                                            INNER JOIN Plu_SS_Oper_Role operRole ON operRole.RoleID = role.RoleID 
                                            WHERE operRole.OperID = @OperatorID AND role.Stt = 1) 
                                            SELECT m.Icon,m.MenuID, m.MenuName, m.Caption, m.ParID, m.Lvl, m.IsRoot, m.OrderID, m.HotKey, m.Stt, m.WebURL, m.MenuType,
                                            (CASE WHEN (jm.MenuID IS NULL) THEN (CASE WHEN m.MenuID IN (4000,1050,1060) THEN 1 ELSE 0 END) ELSE 1 END) AS IsValid 
										FROM Plu_SS_WebMenu m 
                                            LEFT JOIN JurMenu jm ON m.MenuID = jm.MenuID WHERE m.Stt = 1 ";

        /// <summary>
        /// This is the same rule against Plu_SS_QqdWebMenu, where the IDs valid without a grant are
        /// 5007, 30000, 8101 and 8100.
        /// </summary>
        private string queryRoleQqdMenuSql = @";WITH JurMenu AS (
                                            SELECT DISTINCT jur.MenuID FROM Plu_SS_Jurisdiction jur
                                            INNER JOIN Plu_SS_Role_Jur roleJur ON jur.JurID = roleJur.JurID
                                            INNER JOIN Plu_SS_Role role ON roleJur.RoleID = role.RoleID 
                                            INNER JOIN Plu_SS_Oper_Role operRole ON operRole.RoleID = role.RoleID 
                                            WHERE operRole.OperID = @OperatorID AND role.Stt = 1) 
                                            SELECT '' AS Icon,m.MenuID, m.MenuName, m.Caption, m.ParID, m.Lvl, m.IsRoot, m.OrderID, m.HotKey, m.Stt, m.WebURL, m.MenuType,
                                            (CASE WHEN (jm.MenuID IS NULL) THEN (CASE WHEN m.MenuID IN (5007,30000,8101,8100) THEN 1 ELSE 0 END) ELSE 1 END) AS IsValid 
										FROM Plu_SS_QqdWebMenu m 
                                            LEFT JOIN JurMenu jm ON m.MenuID = jm.MenuID WHERE m.Stt = 1 ";

        /// <summary>
        /// 查询用户的菜单信息
        /// </summary>
        /// <param name="user">用户信息</param>
        /// <returns></returns>
        public List<WebMenu> QueryMenu(LoginUser user)
        {
            // Only the role queries reference @OperatorID, so the parameter is added just for
            // non-admin users.
            if (!user.IsAdmin) {
                Db.AddParameter("@OperatorID", user.UserId);
            }            
            // User.IsAdmin picks the query, and the resulting table is mapped to WebMenu objects.
            return ConvertUtils.DataTableToList<WebMenu>(Db.ExecuteSQL(user.IsAdmin ? queryAdminMenuSql : queryRoleMenuSql));
        }

        /// <summary>
        /// 查询用户的菜单信息
        /// </summary>
        /// <param name="user">用户信息</param>
        /// <returns></returns>
        public List<WebMenu> QueryQqdMenu(LoginUser user)
        {
            if (!user.IsAdmin)
            {
                Db.AddParameter("@OperatorID", user.UserId);
            }
            return ConvertUtils.DataTableToList<WebMenu>(Db.ExecuteSQL(user.IsAdmin ? queryAdminQqdMenuSql : queryRoleQqdMenuSql));
        }

        /// <summary>
        /// 修改wms状态
        /// </summary>
        /// <param name="isOpenWMS"></param>
        public void UpdateWmsStatus(bool isOpenWMS)
        {
            // Convert.ToInt32 stores true as 1 and false as 0.
            Db.AddParameter("@CfgValue", System.Convert.ToInt32(isOpenWMS));
            // The statement updates the OpenWMS row if one exists and otherwise inserts it with
            // its remark. This keeps a single OpenWMS row per call path.
            string sql = @" IF EXISTS (SELECT 1 FROM dbo.Plu_SS_SysCfg WHERE CfgName='OpenWMS')
                           BEGIN 
	                           UPDATE dbo.Plu_SS_SysCfg SET CfgValue=@CfgValue WHERE CfgName='OpenWMS'
                           END
                           ELSE 
                           BEGIN 
	                           INSERT INTO dbo.Plu_SS_SysCfg( CfgName, CfgValue, Remark )
	                           VALUES  ( 'OpenWMS', @CfgValue, '是否开启WMS' )
                           END ";
            Db.ExecuteNonQuerySQL(sql);
        }
    }
}
