/*
 * Role data access for an employee schema where operators are Employee rows keyed by etypeid, with
 * the name from efullname and the code from eusercode. It keeps RoleDAL's flow and swaps in only
 * the SQL. QueryOperatorByRole in the base class runs the overridden operator query. QueryListData
 * here returns the full role list with joined operator names and a status image column, whatever
 * flags queryParams carries.
 */
using System.Data;
using Carpa.Web.Script;
using SellaTix.Model.SysSet;
using SellaTix.Utils;

namespace SellaTix.DAL.SysSet
{
    public class LorveViaRoleDAL : RoleDAL
    {
        public LorveViaRoleDAL()
        {
        }

        public LorveViaRoleDAL(DbHelper db):base(db)
        {
           
        }

        protected override string queryOperatorSql
        {
            get
            {
                // Only employees with a matching loginuser row and deleted = 0 are listed.
                // OperRoleName joins every role of that operator, not just @RoleID; for example,
                // roles Admin and Sales give 'Admin,Sales'.
                return @"
                                            SELECT operRole.RoleID, operRole.OperID, oper.OperatorCode, oper.OperatorName,
		                                            STUFF((SELECT ',' + r.RoleName FROM Plu_SS_Role r INNER JOIN Plu_SS_Oper_Role o ON r.RoleID = o.RoleID
                                                    WHERE o.OperID = operRole.OperID
                                                    ORDER BY r.RoleName FOR XML PATH('')),1,1,'') OperRoleName
                                            FROM Plu_SS_Oper_Role operRole
                                            INNER JOIN  (SELECT e.etypeid AS OperatorID,e.efullname AS OperatorName, e.eusercode AS OperatorCode FROM [dbo].[Employee] e 
                                            INNER JOIN dbo.loginuser b ON e.etypeid = b.etypeid AND e.deleted = 0) oper ON oper.OperatorID = operRole.OperID
                                            WHERE operRole.RoleID = @RoleID 
                                            ORDER BY oper.OperatorCode";
            }
        }

        /// <summary>
        /// 查询角色列表数据
        /// </summary>
        /// <returns></returns>
        public override DataTable QueryListData(RoleQueryParams queryParams)
        {
            // STUFF(...,1,1,'') drops the leading comma that FOR XML PATH('') builds, so
            // ',Ann,Bob' becomes 'Ann,Bob'. A role with no operators gets NULL in OperName.
            var sql = @"SELECT r.RoleID, r.RoleName, r.Describe, r.Stt,
                                           STUFF((SELECT ',' + e.efullname FROM Employee e 
                                                    INNER JOIN Plu_SS_Oper_Role o ON e.etypeid = o.OperID 
                                                    WHERE o.RoleID = r.RoleID 
                                                    ORDER BY e.eFullName FOR XML PATH('')),1,1,'') OperName
                                    FROM Plu_SS_Role r ORDER BY r.RoleName";

            DataTable dt = Db.ExecuteSQL(sql);

            // Adds an SttImage column beside Stt with the On/Off image path; see SetImage.
            SetImage(dt, new[] { "Stt" });

            return dt;
        }
    }
}
