/*
 * Maps roles to operators for the FenXiao edition. Here an operator is known by the employee
 * table's Eid, while Plu_SS_Oper_Role stores the employee typeid in OperID. The two SQL properties
 * replace the base RoleDAL queries: one has a {0} slot for a list of Eid parameters, and the other
 * takes @RoleID. GetOperatorID goes the other way, turning each operator's Eid (held in ErpID)
 * into its typeid in OperID.
 */
using SellaTix.Interface.SysSet;
using SellaTix.Model.SysSet;
using SellaTix.Utils;
using System.Collections.Generic;
using System.Data;
using System.Linq;


namespace SellaTix.DAL.SysSet
{
    /// <summary>
    /// 粉销角色DAL
    /// </summary>
    public class FenXiaoRoleDAL : RoleDAL
    {
        public FenXiaoRoleDAL() { }
        /// <summary>
        /// Hands the given DbHelper to RoleDAL, so Db calls made here use it.
        /// </summary>
        public FenXiaoRoleDAL(Carpa.Web.Script.DbHelper db) : base(db) { }


        protected override string queryOperatorRoleNameSql { 
            get 
            {
                // Opers keeps each distinct Eid from {0} that has a role link. For each one, FOR
                // XML PATH('') joins ',' + RoleName in name order and STUFF(...,1,1,'') drops the
                // first comma, so Admin and Sales become ',Admin,Sales' and then 'Admin,Sales'.
                // The subquery only counts non-deleted employees that have a loginuser row; an Eid
                // without one gets NULL.
                return @";WITH Opers AS(SELECT DISTINCT b.Eid AS OperID  FROM Plu_SS_Oper_Role a INNER JOIN employee b ON a.OperID=b.typeid WHERE b.Eid IN ({0}))
                                                     SELECT Opers.OperID, 
		                                                    STUFF((SELECT ',' + r.RoleName FROM Plu_SS_Role r INNER JOIN Plu_SS_Oper_Role o ON r.RoleID = o.RoleID
                                                                    INNER JOIN  (SELECT e.Eid,e.typeid AS OperatorID,e.FullName AS OperatorName, e.UserCode AS OperatorCode FROM [dbo].[Employee] e 
                                                                    INNER JOIN dbo.loginuser b ON e.typeid = b.etypeid AND e.deleted = 0) oper ON oper.OperatorID = o.OperID
				                                                    WHERE oper.Eid = Opers.OperID
				                                                    ORDER BY r.RoleName FOR XML PATH('')),1,1,'') OperRoleName
                                                     FROM Opers"; 
            } 
        }

        /// <summary>
        /// 查询角色成员的SQL
        /// </summary>
        protected override string queryOperatorSql
        {
            get
            {
                // Returns one row per link for @RoleID whose employee is not deleted and has a
                // loginuser row, with Eid as OperID.
                return @"
                                            SELECT operRole.RoleID, oper.Eid AS OperID, oper.OperatorCode, oper.OperatorName,
		                                            STUFF((SELECT ',' + r.RoleName FROM Plu_SS_Role r INNER JOIN Plu_SS_Oper_Role o ON r.RoleID = o.RoleID
                                                    WHERE o.OperID = operRole.OperID
                                                    ORDER BY r.RoleName FOR XML PATH('')),1,1,'') OperRoleName
                                            FROM Plu_SS_Oper_Role operRole
                                            INNER JOIN  (SELECT e.Eid,e.typeid AS OperatorID,e.FullName AS OperatorName, e.UserCode AS OperatorCode FROM [dbo].[Employee] e 
                                            INNER JOIN dbo.loginuser b ON e.typeid = b.etypeid AND e.deleted = 0) oper ON oper.OperatorID = operRole.OperID
                                            WHERE operRole.RoleID = @RoleID 
                                            ORDER BY oper.OperatorCode";
            }
        }

        /// <summary>
        /// 获取操作员的ID
        /// </summary>
        public override void GetOperatorID(List<RoleOperatorModel> operators)
        {
            // Returning on an empty list avoids running a query with an empty IN list.
            if (operators == null || !operators.Any()) return;

            // An operator without an ErpID uses its current OperID as the Eid to look up.
            operators.Where(a => a.ErpID == null).ToList().ForEach(a => a.ErpID = a.OperID);

            string queryOperIDSql = @" SELECT e.TypeId AS OperatorCode,e.Eid AS OperID FROM [dbo].[employee] e WHERE e.Eid IN ({0}) ";
            List<string> paramNames = new List<string>();
            int recCount = 0;
            foreach (var oper in operators.Where(a=>a.ErpID!=null))
            {
                // Each non-null ErpID gets its own parameter, so ErpIDs 5 and 9 give IN
                // (@Rec0,@Rec1).
                string paramName = "@Rec" + recCount;
                Db.AddParameter(paramName, oper.ErpID);
                paramNames.Add(paramName);
                recCount++;
            }

            // RoleOperatorModel is reused for the result: OperatorCode receives TypeId and OperID
            // receives Eid.
            List<RoleOperatorModel> operatorList = Db.ExecuteSQL(string.Format(queryOperIDSql, string.Join(",", paramNames))).DataTableToList<RoleOperatorModel>();

            foreach (var item in operators)
            {
                // Only matched operators change, taking the first matching row's TypeId, or an
                // empty string if it is null; unmatched ones keep their OperID.
                if (operatorList != null && operatorList.Any(a=>a.OperID==item.ErpID))
                {
                    item.OperID = operatorList?.FirstOrDefault(a=>a.OperID==item.ErpID)?.OperatorCode ?? string.Empty;
                }
            }
        }


    }
}
