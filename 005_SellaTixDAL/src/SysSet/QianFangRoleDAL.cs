/*
 * Role data access for a schema where Plu_SS_Oper_Role stores the employee TypeId while operators
 * are identified to callers by the employee Rec. GetOperatorID translates each operator's ErpID (a
 * Rec) into the TypeId and stores that in OperID. The overridden queries join employee and
 * loginuser to go back from TypeId to Rec. This lets the base QueryDataByOperators bind Rec values
 * and match result rows by ErpID. QueryListData returns the full role list with operator names and
 * a status image.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Carpa.Web.Script;
using SellaTix.Model.SysSet;
using SellaTix.Utils;

namespace SellaTix.DAL.SysSet
{
    public class QianFangRoleDAL : RoleDAL
    {
        public QianFangRoleDAL()
        {
        }

        public QianFangRoleDAL(DbHelper db):base(db)
        {
           
        }

        protected override string queryOperatorRoleNameSql
        {
            get
            {
                // The CTE keeps each distinct Rec from the {0} list that has a live loginuser row
                // and at least one role link. It maps Rec to TypeId to reach Plu_SS_Oper_Role.
                // OperID in the result is the Rec, so rows match the callers' ErpID values.
                return @"
                                            WITH Opers AS(SELECT DISTINCT oper.Rec AS OperID FROM Plu_SS_Oper_Role operRole
                                            INNER JOIN  (SELECT e.TypeId AS OperatorID,e.Rec FROM [dbo].[employee] e 
                                            INNER JOIN dbo.loginuser b ON e.REC = b.ERec AND e.deleted = 0) oper ON oper.OperatorID = operRole.OperID
                                            WHERE oper.Rec IN ({0}))
                                            SELECT Opers.OperID, 
		                                           STUFF((SELECT ',' + r.RoleName FROM Plu_SS_Role r INNER JOIN Plu_SS_Oper_Role o ON r.RoleID = o.RoleID
                                                           INNER JOIN  (SELECT e.Rec,e.TypeId AS OperatorID,e.FullName AS OperatorName, e.UserCode AS OperatorCode FROM [dbo].[employee] e 
                                                           INNER JOIN dbo.loginuser b ON e.REC = b.ERec AND e.deleted = 0) oper ON oper.OperatorID = o.OperID
				                                           WHERE oper.Rec = Opers.OperID
				                                           ORDER BY r.RoleName FOR XML PATH('')),1,1,'') OperRoleName
                                            FROM Opers";
            }
        }

        protected override string queryOperatorSql
        {
            get
            {
                // Returns oper.Rec as OperID instead of the stored TypeId, so each row carries the
                // key callers use. OperRoleName still lists every role of that operator.
                return @"
                                            SELECT operRole.RoleID, oper.Rec AS OperID, oper.OperatorCode, oper.OperatorName,
		                                            STUFF((SELECT ',' + r.RoleName FROM Plu_SS_Role r INNER JOIN Plu_SS_Oper_Role o ON r.RoleID = o.RoleID
                                                    WHERE o.OperID = operRole.OperID
                                                    ORDER BY r.RoleName FOR XML PATH('')),1,1,'') OperRoleName
                                            FROM Plu_SS_Oper_Role operRole
                                            INNER JOIN  (SELECT e.Rec,e.TypeId AS OperatorID,e.FullName AS OperatorName, e.UserCode AS OperatorCode FROM [dbo].[employee] e 
                                            INNER JOIN dbo.loginuser b ON e.REC = b.ERec AND e.deleted = 0) oper ON oper.OperatorID = operRole.OperID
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
            // Operator names come from employee.FullName joined on TypeId, with no loginuser or
            // deleted filter, unlike the operator queries above.
            var sql = @"SELECT r.RoleID, r.RoleName, r.Describe, r.Stt,
                                           STUFF((SELECT ',' + e.FullName FROM employee e 
                                                    INNER JOIN Plu_SS_Oper_Role o ON e.TypeId = o.OperID 
                                                    WHERE o.RoleID = r.RoleID 
                                                    ORDER BY e.FullName FOR XML PATH('')),1,1,'') OperName
                                    FROM Plu_SS_Role r ORDER BY r.RoleName";

            DataTable dt = Db.ExecuteSQL(sql);

            SetImage(dt, new[] { "Stt" });

            return dt;
        }

        /// <summary>
        /// 获取操作员账号
        /// </summary>
        /// <param name="operators"></param>
        public override void GetOperatorID(List<RoleOperatorModel> operators)
        {
            if (operators == null || !operators.Any())
            {
                return;
            }

            // ErpID falls back to OperID so operators with either value get looked up; for
            // example, {OperID '12', ErpID null} is queried as Rec '12'.
            operators.Where(a => a.ErpID == null).ToList().ForEach(a => a.ErpID = a.OperID);

            const string queryOperatorCodeSql = @" SELECT e.TypeId AS OperatorCode,e.Rec AS OperID FROM [dbo].[employee] e WHERE e.Rec IN ({0}) ";
            var parameters = new List<string>();
            var index = 0;

            // One parameter per operator with an ErpID, so three operators give
            // '@Rec0,@Rec1,@Rec2' in the IN list. Only the names are formatted into the SQL; the
            // values are bound.
            foreach (RoleOperatorModel item in operators.Where(a => a.ErpID != null))
            {
                string paramterName = "@Rec" + index;
                Db.AddParameter(paramterName, item.ErpID);
                parameters.Add(paramterName);
                index++;
            }

            List<RoleOperatorModel> list = ConvertUtils.DataTableToList<RoleOperatorModel>(Db.ExecuteSQL(string.Format(queryOperatorCodeSql,string.Join(",",parameters))));

            // An operator whose Rec is found gets OperID replaced by the TypeId, or an empty
            // string when that value is null. Operators with no matching employee keep their
            // OperID. ErpID keeps the Rec in both cases.
            foreach (RoleOperatorModel item in operators)
            {
                if (list != null && list.Any(a => a.OperID == item.ErpID))
                {
                    item.OperID = list.FirstOrDefault(a => a.OperID == item.ErpID)?.OperatorCode ?? string.Empty;
                }
            }
        }
    }
}
