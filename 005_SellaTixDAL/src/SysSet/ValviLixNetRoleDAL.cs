/*
 * Maps roles to operators for the ValviLixNet edition. Here an operator is known by employee.Rec,
 * while Plu_SS_Oper_Role stores the employee TypeId. The two SQL properties replace the base
 * RoleDAL queries: one has a {0} slot for Rec parameters, and the other takes @RoleID.
 * QueryListData lists every role along with its members' names. GetOperatorID turns each
 * operator's Rec (held in ErpID) into its TypeId in OperID, adding its parameters to Db before
 * running the query.
 */
using SellaTix.Interface.SysSet;
using SellaTix.Model.SysSet;
using SellaTix.Utils;
using Carpa.Web.Script;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SellaTix.DAL.SysSet
{
    public class ValviLixNetRoleDAL : RoleDAL
    {
        protected override string queryOperatorRoleNameSql { get { 
            // Unlike a plain join, Opers itself keeps only Rec values from {0} whose employee is
            // not deleted, has a loginuser row, and holds at least one role link. For each one,
            // FOR XML PATH('') joins ',' + RoleName in name order and STUFF(...,1,1,'') drops the
            // first comma, so Admin and Sales become 'Admin,Sales'.
            return @"
                                            WITH Opers AS(SELECT DISTINCT oper.Rec AS OperID FROM Plu_SS_Oper_Role operRole
                                            INNER JOIN  (SELECT e.TypeId AS OperatorID,e.Rec FROM [dbo].[employee] e 
                                            INNER JOIN dbo.loginuser b ON e.typeid = b.etypeid AND e.deleted = 0) oper ON oper.OperatorID = operRole.OperID
                                            WHERE oper.Rec IN ({0}))
                                            SELECT Opers.OperID, 
		                                           STUFF((SELECT ',' + r.RoleName FROM Plu_SS_Role r INNER JOIN Plu_SS_Oper_Role o ON r.RoleID = o.RoleID
                                                           INNER JOIN  (SELECT e.Rec,e.TypeId AS OperatorID,e.FullName AS OperatorName, e.UserCode AS OperatorCode FROM [dbo].[employee] e 
                                                           INNER JOIN dbo.loginuser b ON e.typeid = b.etypeid AND e.deleted = 0) oper ON oper.OperatorID = o.OperID
				                                           WHERE oper.Rec = Opers.OperID
				                                           ORDER BY r.RoleName FOR XML PATH('')),1,1,'') OperRoleName
                                            FROM Opers"; } }

        /// <summary>
        /// 查询角色成员的SQL
        /// </summary>
        protected override string queryOperatorSql
        {
            get {
                // Returns one row per link for @RoleID whose employee is not deleted and has a
                // loginuser row, with Rec as OperID and rows ordered by OperatorCode; OperRoleName
                // lists all roles of that TypeId.
                return @"
                                            SELECT operRole.RoleID, oper.Rec AS OperID, oper.OperatorCode, oper.OperatorName,
		                                            STUFF((SELECT ',' + r.RoleName FROM Plu_SS_Role r INNER JOIN Plu_SS_Oper_Role o ON r.RoleID = o.RoleID
                                                    WHERE o.OperID = operRole.OperID
                                                    ORDER BY r.RoleName FOR XML PATH('')),1,1,'') OperRoleName
                                            FROM Plu_SS_Oper_Role operRole
                                            INNER JOIN  (SELECT e.Rec,e.TypeId AS OperatorID,e.FullName AS OperatorName, e.UserCode AS OperatorCode FROM [dbo].[employee] e 
                                            INNER JOIN dbo.loginuser b ON e.typeid = b.etypeid AND e.deleted = 0) oper ON oper.OperatorID = operRole.OperID
                                            WHERE operRole.RoleID = @RoleID 
                                            ORDER BY oper.OperatorCode";
            }
        }

        public ValviLixNetRoleDAL() { }
        /// <summary>
        /// Hands the given DbHelper to RoleDAL, so Db calls made here use it.
        /// </summary>
        public ValviLixNetRoleDAL(DbHelper db) : base(db) { }

        public override DataTable QueryListData(RoleQueryParams queryParams)
        {
            // Returns every role by name, with OperName holding the comma-joined FullName of
            // employees linked by TypeId. These names are not limited to non-deleted or login
            // employees, and a role with no links gets NULL.
            string sql = @"SELECT r.RoleID, r.RoleName, r.Describe, r.Stt,
                                           STUFF((SELECT ',' + e.FullName FROM employee e 
                                                    INNER JOIN Plu_SS_Oper_Role o ON e.TypeId = o.OperID 
                                                    WHERE o.RoleID = r.RoleID 
                                                    ORDER BY e.FullName FOR XML PATH('')),1,1,'') OperName
                                    FROM Plu_SS_Role r ORDER BY r.RoleName";
            DataTable dt = Db.ExecuteSQL(sql);
            // SetImage runs on the Stt column before the table is returned, so callers receive its
            // result.
            SetImage(dt, "Stt");
            return dt;
        }
        /// <summary>
        /// 获取操作员的ID
        /// </summary>
        public override void GetOperatorID(List<RoleOperatorModel> operators)
        {
            // Returning on an empty list avoids running a query with an empty IN list.
            if (operators == null || !operators.Any()) return;

            // An operator without an ErpID uses its current OperID as the Rec to look up.
            operators.Where(a => a.ErpID == null).ToList().ForEach(a => a.ErpID = a.OperID);

            string queryOperIDSql = @" SELECT e.TypeId AS OperatorCode,e.Rec AS OperID FROM [dbo].[employee] e WHERE e.Rec IN ({0}) ";
            List<string> paramNames = new List<string>();
            int recCount = 0;
            foreach (var oper in operators.Where(a=>a.ErpID!=null))
            {
                // Each non-null ErpID gets its own parameter, so ErpIDs 3 and 8 give IN
                // (@Rec0,@Rec1).
                string paramName = "@Rec" + recCount;
                Db.AddParameter(paramName, oper.ErpID);
                paramNames.Add(paramName);
                recCount++;
            }

            // RoleOperatorModel is reused for the result: OperatorCode receives TypeId and OperID
            // receives Rec.
            List<RoleOperatorModel> operatorList = Db.ExecuteSQL(string.Format(queryOperIDSql, string.Join(",", paramNames))).DataTableToList<RoleOperatorModel>();

            foreach (var item in operators)
            {
                // Only matched operators change, taking the first matching row's TypeId, or an
                // empty string if it is null; the others keep their OperID.
                if (operatorList != null && operatorList.Any(a=>a.OperID==item.ErpID))
                {
                    item.OperID = operatorList?.FirstOrDefault(a=>a.OperID==item.ErpID)?.OperatorCode ?? string.Empty;
                }
            }
        }
    }
}
