/*
 * Reads login data for several ERP products. Which SQL runs depends on DefaultSetting.Product,
 * because each product keeps employees and logins in differently shaped tables. Each method adds
 * its named parameters to the inherited Db helper first and then runs the select that uses them.
 * The user lookup and the user-list method return null for a product that none of their branches
 * covers. The password overload checks the password inside SQL Server and picks its query by a
 * schema probe. GetOperLimit reduces the operator's role grants to one row per menu and right.
 */
using SellaTix.Model;
using SellaTix.Model.Enumeration;
using SellaTix.Model.SysSet;
using SellaTix.Utils;
using Carpa.Web.Script;
using System;
using System.Collections.Generic;
using System.Data;
using StructureMap;
using System.Linq;

namespace SellaTix.DAL
{
    public class LoginDAL : DALParent
    { 
        public LoginDAL()
        {

        }

        public LoginDAL(DbHelper db) : base(db){}

        /// <summary>
        /// 临时获取用户信息
        /// </summary>
        /// <returns></returns>
        public IHashObject GetUserInfo(string UserCode,bool isErpLogin = false)
        { 
             // One branch per product family. Each branch fixes its own table and column names but
             // returns the same ElyCode, ElyID, leveal, ElyName and Password aliases, so callers
             // can read any product's row the same way.
             if (DefaultSetting.Product == ERPProduct.MicRetail || DefaultSetting.Product == ERPProduct.PosCloud)
             {
                  string strSql = @"SELECT
	                                                    emp.eusercode AS ElyCode,
	                                                    emp.etypeid AS ElyID,
	                                                    emp.leveal AS leveal,
	                                                    emp.efullname AS ElyName,
	                                                    lgu.password AS Password
                                                     FROM
	                                                    dbo.employee AS emp
                                                     INNER JOIN dbo.loginuser AS lgu ON emp.etypeid = lgu.etypeid
                                                     WHERE emp.eusercode = @UserCode and emp.deleted=0";
                 // The value is bound by name to @UserCode in the query text, so it must be added
                 // before SelectFirstRow runs.
                 Db.AddParameter("UserCode", UserCode); 
                 return Db.SelectFirstRow(strSql);
             }
             else if (DefaultSetting.Product == ERPProduct.MaCloudLog)
             {
                 // Only this branch and the ClientStation branch use isErpLogin. When it is true,
                 // the value is matched against emp.typeId instead of emp.UserCode, so a call with
                 // "123" and true finds the employee whose typeId is "123". Only the column name
                 // is spliced into the text; the value itself stays a parameter.
                 string strSql = @"SELECT 
	                                                emp.UserCode AS ElyCode,
                                                    emp.typeId AS ElyID,
                                                    emp.leveal AS leveal,
	                                                emp.FullName AS ElyName,
	                                                lgu.password AS Password
                                                FROM dbo.employee AS emp
                                                INNER JOIN dbo.loginuser AS lgu
                                                ON emp.typeId = lgu.etypeid 
                                                WHERE emp.deleted=0 AND " + (isErpLogin ? "emp.typeId" : "emp.UserCode") + @" = @UserCode";
                 Db.AddParameter("UserCode", UserCode);
                 return Db.SelectFirstRow(strSql);
             }
             else if (DefaultSetting.Product == ERPProduct.ClientStation||DefaultSetting.Product==ERPProduct.ClientStationCloud)
             {
                 // This is the same lookup as the MaCloudLog branch, and it also returns
                 // lgu.IsEncrypt with the password.
                 string strSql = @"SELECT 
	                                                emp.UserCode AS ElyCode,
                                                    emp.typeId AS ElyID,
                                                    emp.leveal AS leveal,
	                                                emp.FullName AS ElyName,
	                                                lgu.password AS Password,lgu.IsEncrypt
                                                FROM dbo.employee AS emp
                                                INNER JOIN dbo.loginuser AS lgu
                                                ON emp.typeId = lgu.etypeid 
                                                WHERE emp.deleted=0 AND " + (isErpLogin ? "emp.typeId" : "emp.UserCode") + @" = @UserCode";
                 Db.AddParameter("UserCode", UserCode);
                 return Db.SelectFirstRow(strSql);
             }
             else if (DefaultSetting.Product == ERPProduct.Saas || DefaultSetting.Product == ERPProduct.SaasCloud)
             {
                 // The join runs from T_GBL_LoginUser.UserCode to emp.typeId, and lgn.ismanager is
                 // added to the row.
                 string sql = "SELECT lgn.ismanager,emp.FullName AS ElyName,emp.typeId AS ElyID,emp.UserCode AS ElyCode,emp.leveal AS leveal,lgn.password AS Password " +
                              "FROM dbo.Employee AS emp INNER JOIN dbo.T_GBL_LoginUser AS lgn ON lgn.UserCode =emp.typeId WHERE emp.deleted =0 AND emp.UserCode =@UserCode";
                 Db.AddParameter("UserCode", UserCode);
                 return Db.SelectFirstRow(sql);
             }
             else if (DefaultSetting.Product == ERPProduct.ClientStationValdaVelCloud)
             {
                 // The login row is linked through lgn.ERec = emp.REC rather than a type id, and
                 // the password is cast to VARCHAR before it is returned.
                 string strSql = @"SELECT 
	                                    emp.FullName AS ElyName,
                                        emp.typeId AS ElyID,
                                        emp.UserCode AS ElyCode,
                                        emp.leveal AS leveal,
                                        CAST (password AS VARCHAR) AS Password
                                    FROM dbo.Employee AS emp
                                    INNER JOIN dbo.loginuser AS lgn
                                    ON lgn.ERec =emp.REC WHERE emp.UserCode = @UserCode";
                 Db.AddParameter("UserCode", UserCode);
                 return Db.SelectFirstRow(strSql);
             }
            // This is reached only for a product no branch above names, and the caller then gets
            // no user row.
            return null;
        }

        /// <summary>
        /// 用于登录认证
        /// </summary>
        /// <param name="userCode"></param>
        /// <returns></returns>
        public IHashObject GetUserInfo(string userCode, string password)
        {
            // A non-null result means T_GBL_LoginUser has a UserCode column of its own. In that
            // case the login table alone holds name and code, and the Employee join is not needed.
            var colResult = Db.ExecuteScalerSQL(@"SELECT a.Name FROM sys.columns a
	INNER JOIN sys.objects
	b ON a.object_id = b.object_id WHERE b.Name='T_GBL_LoginUser' AND a.Name='UserCode'");
            // PWDCOMPARE checks the clear password against the stored hash. A NULL stored password
            // is replaced by PWDENCRYPT(''), so it matches an empty password. The outer ISNULL
            // turns a NULL comparison into 0, which means no match. Password is returned as '' so
            // the hash never leaves the database.
            string sql = $@"SELECT 
		    e.FullName AS ElyName,lgn.etypeId AS ElyID,e.UserCode AS ElyCode,lgn.ismanager AS ismanager,'' AS Password 
		FROM dbo.T_GBL_LoginUser AS lgn 
        INNER JOIN dbo.Employee AS e ON e.typeId = lgn.etypeid
    WHERE e.UserCode =@UserCode and ISNULL(PWDCOMPARE(@password, ISNULL(lgn.password, PWDENCRYPT(''))),0) = 1";
            string sql1 = $@"SELECT lgn.FullName AS ElyName,lgn.etypeId AS ElyID,lgn.UserCode AS ElyCode,lgn.ismanager AS ismanager,'' AS Password FROM dbo.T_GBL_LoginUser AS lgn WHERE lgn.UserCode =@UserCode and ISNULL(PWDCOMPARE(@password, ISNULL(lgn.password, PWDENCRYPT(''))),0) = 1";
            // Both queries use the same two parameters, so they are added once before the branch
            // picks which query to run.
            Db.AddParameter("UserCode", userCode);
            Db.AddParameter("password", password);
            if (colResult != null)
            {
                return Db.SelectFirstRow(sql1);
            }
            return Db.SelectFirstRow(sql);

        }

        /// <summary>
        /// 临时获取用户列表
        /// </summary>
        /// <returns></returns>
        public IHashObjectList GetAllLoginUser()
        {
            // Each branch returns rows with UserName and UserCode. Deleted employees are dropped
            // only where a branch filters e.deleted.
            if (DefaultSetting.Product  == ERPProduct.MicRetail ||DefaultSetting.Product == ERPProduct.PosCloud )
            {
                string strSql = @"SELECT e.efullname AS UserName, e.eusercode AS UserCode FROM [dbo].[employee] e INNER JOIN dbo.loginuser b " +
                                "ON e.etypeid = b.etypeid AND e.deleted = 0";
                return Db.Select(strSql);
            }
            else if (DefaultSetting.Product == ERPProduct.MaCloudLog || DefaultSetting.Product == ERPProduct.ClientStation)
            {
                string strSql = @"SELECT e.FullName AS UserName, e.UserCode AS UserCode FROM [dbo].[employee] e INNER JOIN dbo.loginuser b " +
                                " ON e.typeid = b.etypeid AND e.deleted = 0";
                return Db.Select(strSql);
            }
            else if (DefaultSetting.Product == ERPProduct.ClientStationCloud)
            {
                // This branch keeps only employees whose branch has branchtype 1 or 7.
                string strSql = @"SELECT e.FullName AS UserName,e.UserCode AS UserCode FROM [dbo].[employee] e " +
                               "INNER JOIN branch b ON e.branchid =b.branchid AND b.branchtype IN (1,7) INNER JOIN dbo.loginuser l ON e.typeid =l.etypeid AND e.deleted = 0";

                return Db.Select(strSql);
            }
            else if (DefaultSetting.Product == ERPProduct.Saas ||DefaultSetting.Product == ERPProduct.SaasCloud)
            {
                // This is the same schema probe as the password login. When the login table has
                // its own UserCode column, names and codes come straight from it.
                var colResult = Db.ExecuteScalerSQL(@"SELECT a.Name FROM sys.columns a
	INNER JOIN sys.objects
	b ON a.object_id = b.object_id WHERE b.Name='T_GBL_LoginUser' AND a.Name='UserCode'");
                // ismanager DESC puts manager logins first in the list.
                string sql = $@"SELECT e.FullName  AS UserName,e.UserCode AS UserCode FROM dbo.T_GBL_LoginUser AS lgn
INNER JOIN dbo.Employee AS e ON e.typeId = lgn.etypeid
ORDER BY
lgn.ismanager DESC";

                string sql1 = "SELECT lgn.FullName AS UserName,lgn.UserCode AS UserCode FROM dbo.T_GBL_LoginUser AS lgn order by ismanager desc";
                if (colResult != null)
                {
                    return Db.Select(sql1);
                }
                return Db.Select(sql);
            }
            else if (DefaultSetting.Product == ERPProduct.ClientStationValdaVelCloud)
            {
                // The join runs on ERec = REC, and the list is sorted by employee leveal in
                // ascending order.
                string strSql = @"SELECT e.FullName AS UserName,e.UserCode AS UserCode FROM dbo.employee AS e " +
                        "INNER JOIN dbo.loginuser AS l ON l.ERec =e.REC /*AND isnull(l.Locking,'') =''*/ ORDER BY e.leveal ASC";
                return Db.Select(strSql);
            }
            // Products without a branch get null, not an empty list.
            return null;
        }

        /// <summary>
        /// 获取用户的权限
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public List<LimitItem> GetOperLimit(string userId)
        {
            try
            {
                List<LimitItem> result = new List<LimitItem>();
                // The operator id is bound to @OperatorID in the join below. Only roles with Stt =
                // 1 count.
                Db.AddParameter("@OperatorID", userId);
                string sql = @"SELECT jur.MenuID, jur.JurID, jur.JurTypeID AS JurType FROM Plu_SS_Jurisdiction jur
                                                    INNER JOIN Plu_SS_Role_Jur roleJur ON jur.JurID = roleJur.JurID
                                                    INNER JOIN Plu_SS_Role role ON roleJur.RoleID = role.RoleID 
                                                    INNER JOIN Plu_SS_Oper_Role operRole ON operRole.RoleID = role.RoleID 
                                                    WHERE operRole.OperID = @OperatorID AND role.Stt = 1";
                DataTable dt = Db.ExecuteSQL(sql);
                if (dt != null && dt.Rows.Count > 0)
                {
                    // ToTable(true, ...) keeps distinct rows over MenuID, JurID and JurType. If
                    // two active roles both grant JurID 12 on MenuID 3, the join yields two rows
                    // and one is kept. A null conversion falls back to an empty list.
                    DataView dv = new DataView(dt);
                    result = ConvertUtils.DataTableToList<LimitItem>(dv.ToTable(true, "MenuID", "JurID", "JurType")) ?? new List<LimitItem>();
                }
                // When no rows come back, the result is the empty list created above.
                return result;
            }
            catch (Exception ex)
            {
                // On any exception the message is logged and null is returned. An operator with no
                // rights gets an empty list instead.
                LogUtils.ErrorFormat("用户登录获取权限失败:{0}", ex.Message);
                return null;
            }
        }
    }
}
