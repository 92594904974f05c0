/*
 * Adapts role management to a schema where operators are rows of dbo.T_GBL_LoginUser.
 * Plu_SS_Oper_Role.OperID holds the user's etypeId, while the OperID columns these queries return
 * carry Rec. The class overrides RoleDAL's operator SQL text, the role list query and
 * GetOperatorID, which turns Rec values back into etypeId. Comma-separated name lists use STUFF
 * over FOR XML PATH: each name is prefixed with a comma and STUFF removes the first character, so
 * roles A and B give A,B.
 */
using System.Linq;
using System.Data;
using SellaTix.Model.SysSet;
using SellaTix.Utils;
using Carpa.Web.Script;
using System.Collections.Generic;

namespace SellaTix.DAL.SysSet
{
    /// <summary>
    /// 角色权限管理数据访问层
    /// </summary>
    public class CaiMaoRoleDAL : RoleDAL
    {

        public CaiMaoRoleDAL() { }

        public CaiMaoRoleDAL(DbHelper db)
            : base(db)
        { }

        /// <summary>
        /// 查询操作员角色名称SQL
        /// </summary>
        protected override string queryOperatorRoleNameSql
        {
            get
            {
                // {0} takes a list of Rec values. Opers keeps each distinct Rec that has at least
                // one role link, and each one is paired with its role names ordered by RoleName.
                return @"
                                            WITH Opers AS(SELECT DISTINCT oper.Rec AS OperID FROM Plu_SS_Oper_Role operRole
                                            INNER JOIN  (SELECT b.Rec,b.etypeId AS OperatorID,b.FullName AS OperatorName, b.UserCode AS OperatorCode FROM dbo.T_GBL_LoginUser b) oper ON oper.OperatorID = operRole.OperID
                                            WHERE oper.Rec IN ({0}))
                                            SELECT Opers.OperID, 
		                                           STUFF((SELECT ',' + r.RoleName FROM Plu_SS_Role r 
                                                           INNER JOIN Plu_SS_Oper_Role o ON r.RoleID = o.RoleID
                                                           INNER JOIN  (SELECT b.Rec,b.etypeId AS OperatorID,b.FullName AS OperatorName, b.UserCode AS OperatorCode FROM dbo.T_GBL_LoginUser b) oper ON oper.OperatorID = o.OperID
				                                           WHERE oper.Rec = Opers.OperID
				                                           ORDER BY r.RoleName FOR XML PATH('')),1,1,'') OperRoleName
                                            FROM Opers";
            }
        }

        /// <summary>
        /// 查询操作员SQL（有参数RoleID）
        /// </summary>
        protected override string queryOperatorSql
        {
            get
            {
                // Returns the operators linked to @RoleID, ordered by OperatorCode. OperRoleName
                // lists every role of each operator, not only @RoleID.
                return @"
                                            SELECT operRole.RoleID, oper.Rec AS OperID, oper.OperatorCode, oper.OperatorName,
		                                            STUFF((SELECT ',' + r.RoleName FROM Plu_SS_Role r INNER JOIN Plu_SS_Oper_Role o ON r.RoleID = o.RoleID
                                                    WHERE o.OperID = operRole.OperID
                                                    ORDER BY r.RoleName FOR XML PATH('')),1,1,'') OperRoleName
                                            FROM Plu_SS_Oper_Role operRole
                                            INNER JOIN  (SELECT b.Rec,b.etypeId AS OperatorID,b.FullName AS OperatorName, b.UserCode AS OperatorCode FROM dbo.T_GBL_LoginUser b) oper ON oper.OperatorID = operRole.OperID
                                            WHERE operRole.RoleID = @RoleID 
                                            ORDER BY oper.OperatorCode";
            }
        }

        public override System.Data.DataTable QueryListData(RoleQueryParams queryParams)
        {
            // Returns all roles ordered by name, each with its operators' FullName values joined
            // by commas. A role without operators gets NULL in OperName.
            string sql = @"SELECT r.RoleID, r.RoleName, r.Describe, r.Stt,
                                           STUFF((SELECT ',' + lgn.FullName FROM T_GBL_LoginUser lgn
                                                    INNER JOIN Plu_SS_Oper_Role o ON lgn.etypeId = o.OperID 
                                                    WHERE o.RoleID = r.RoleID 
                                                    ORDER BY lgn.FullName FOR XML PATH('')),1,1,'') OperName
                                    FROM Plu_SS_Role r ORDER BY r.RoleName";
            System.Data.DataTable dt = Db.ExecuteSQL(sql);
            SetImage(dt, new string[] { "Stt" });
            return dt;
        }

        /// <summary>
        /// Rewrites each operator's OperID from a Rec value to its etypeId, using ErpID to hold the
        /// Rec. Operators lacking ErpID first copy OperID into it. For example, OperID 12 gets
        /// ErpID 12, and if Rec 12 has etypeId 00005 then OperID becomes 00005 while ErpID stays
        /// 12. Operators whose Rec has no matching row keep their OperID.
        /// </summary>
        public override void GetOperatorID(List<RoleOperatorModel> operators)
        {
            if (operators == null || !operators.Any())
                return;

            operators.Where(a => a.ErpID == null).ToList().ForEach(a => a.ErpID = a.OperID);

            // The aliases make DataTableToList put etypeId into OperatorCode and Rec into OperID.
            string sql = @" SELECT lgn.etypeId AS OperatorCode,lgn.Rec AS OperID FROM dbo.T_GBL_LoginUser lgn WHERE lgn.Rec IN ({0}) ";
            List<string> pars = new List<string>();
            int index = 0;
            foreach (var opr in operators.Where(a => a.ErpID != null))
            {
                string par = "@Rec" + index.ToString();
                Db.AddParameter(par, opr.ErpID);
                pars.Add(par);
                index++;
            }
            List<RoleOperatorModel> list = ConvertUtils.DataTableToList<RoleOperatorModel>(
                Db.ExecuteSQL(string.Format(sql, string.Join(",", pars))));

            foreach (var item in operators)
            {
                if (list != null && list.Any(a => a.OperID == item.ErpID))
                {
                    // ?? leaves OperID empty when the matched row's etypeId is null.
                    item.OperID = list.FirstOrDefault(a => a.OperID == item.ErpID)?.OperatorCode ?? string.Empty;
                }
            }
        }
    }
}
