/*
 * Stores roles in Plu_SS_Role and their operator links in Plu_SS_Oper_Role, and reads them back as
 * DataTables or models. The SQL texts are virtual properties, and QueryListData and GetOperatorID
 * are virtual, so schema-specific subclasses swap the operator lookups while the public methods
 * keep one flow. Each query binds its parameters on the shared Db helper just before executing.
 * QueryDataByOperators first calls GetOperatorID, then binds the ErpID values and fills
 * OperRoleName on matching operators. It finally copies ErpID into OperID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Carpa.Web.Script;
using SellaTix.Model.SysSet;
using SellaTix.Utils;

namespace SellaTix.DAL.SysSet
{
    /// <summary>
    /// 角色数据服务类
    /// </summary>
    public class RoleDAL : DALParent
    {
        protected virtual string queryOperatorSql
        {
            get
            {
                return @"SELECT operRole.RoleID, operRole.OperID, oper.usercode as OperatorCode, oper.OperatorName,
		                                            STUFF((SELECT ',' + r.RoleName FROM Plu_SS_Role r INNER JOIN Plu_SS_Oper_Role o ON r.RoleID = o.RoleID
                                                    WHERE o.OperID = operRole.OperID
                                                    ORDER BY r.RoleName FOR XML PATH('')),1,1,'') OperRoleName
                                            FROM Plu_SS_Oper_Role operRole
                                            INNER JOIN employee oper ON oper.typeid = operRole.OperID
                                            WHERE operRole.RoleID = @RoleID 
                                            ORDER BY oper.OperatorCode";
            }
        }

        protected virtual string queryOperatorRoleNameSql
        {
            get
            {
                // {0} receives generated names such as '@OperID0,@OperID1'. The leading semicolon
                // ends any earlier statement, which a T-SQL CTE requires. Operators with no role
                // link produce no row.
                return @";WITH Opers AS(SELECT DISTINCT OperID FROM Plu_SS_Oper_Role WHERE OperID IN ({0}))
                                                     SELECT Opers.OperID, 
		                                                    STUFF((SELECT ',' + r.RoleName FROM Plu_SS_Role r INNER JOIN Plu_SS_Oper_Role o ON r.RoleID = o.RoleID
				                                                    WHERE o.OperID = Opers.OperID
				                                                    ORDER BY r.RoleName FOR XML PATH('')),1,1,'') OperRoleName
                                                     FROM Opers";
            }
        }

        protected virtual string queryRoleByOperatorSql
        {
            get
            {
                // The LEFT JOIN keeps every role; IsSelectd is 1 only where a link to @OperID
                // exists, and 0 otherwise.
                return @"SELECT CASE WHEN operRole.OperID IS NULL THEN 0 ELSE 1 END AS IsSelectd, r.RoleID, r.RoleName, r.Describe FROM Plu_SS_Role r 
                                                   LEFT JOIN Plu_SS_Oper_Role operRole ON r.RoleID = operRole.RoleID AND operRole.OperID = @OperID
                                                  ORDER BY r.RoleName";
            }
        }

        protected virtual string queryRoleSql
        {
            get
            {
                // Lists every role with IsSelectd fixed at 0, for the case with no user.
                return @"SELECT r.RoleID, r.RoleName, r.Describe, r.Stt, 0 AS IsSelectd FROM Plu_SS_Role r ORDER BY r.RoleName";
            }
        }

        public RoleDAL()
        {
        }

        public RoleDAL(DbHelper helper) : base(helper)
        {
        }

        /// <summary>
        /// 查询角色列表数据
        /// </summary>
        /// <returns></returns>
        public virtual DataTable QueryListData(RoleQueryParams queryParams)
        {
            var sql = @"SELECT r.RoleID, r.RoleName, r.Describe, r.Stt,
                                           STUFF((SELECT ',' + e.FullName FROM employee e 
                                                    INNER JOIN Plu_SS_Oper_Role o ON e.typeid = o.OperID 
                                                    WHERE o.RoleID = r.RoleID 
                                                    ORDER BY e.FullName FOR XML PATH('')),1,1,'') OperName
                                    FROM Plu_SS_Role r ORDER BY r.RoleName";

            // The query choice works like this. With IsOnlyQueryRole and an empty UserID it runs
            // queryRoleSql; with a UserID it runs queryRoleByOperatorSql; otherwise it runs the
            // full list with operator names. @OperID is bound in all three cases.
            Db.AddParameter("@OperID", queryParams.UserID);

            DataTable dt = Db.ExecuteSQL(queryParams.IsOnlyQueryRole
                ? (string.IsNullOrEmpty(queryParams.UserID) ? queryRoleSql : queryRoleByOperatorSql)
                : sql);

            // Only the full list gets the SttImage column; the role-only results are returned as
            // read.
            if (!queryParams.IsOnlyQueryRole && dt != null)
            {
                SetImage(dt, new[] { "Stt" });
            }

            return dt;
        }

        /// <summary>
        /// 获取操作员账号
        /// </summary>
        /// <param name="operators"></param>
        public virtual void GetOperatorID(List<RoleOperatorModel> operators)
        {
            if(operators ==null || !operators.Any())
            {
                return;
            }

            // Each id fills the other when missing. {OperID 'A', ErpID null} ends with both 'A',
            // and {OperID null, ErpID 'B'} ends with both 'B'. If both are null, both stay null.
            operators.Where(a => a.ErpID == null).ToList().ForEach(a => a.ErpID = a.OperID);

            operators.Where(a => a.OperID == null).ToList().ForEach(a => a.OperID = a.ErpID);
        }

        /// <summary>
        /// 删除角色
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool Delete(RoleModel model)
        {
            // Deletes rows keyed by the model's RoleID from the link table and Plu_SS_Role_Jur
            // first, then the role row itself.
            DBUtils.Delete(this, "Plu_SS_Oper_Role", model,"RoleID");
            DBUtils.Delete(this, "Plu_SS_Role_Jur", model,"RoleID");
            DBUtils.Delete(this, "Plu_SS_Role", model,"RoleID");

            return true;
        }

        /// <summary>
        /// For each field, adds a string column '&lt;field&gt;Image' (Stt gives SttImage) holding
        /// the On.png path for true and the Off.png path for false. Adding a column that already
        /// exists throws, so call this once per table. A DBNull value makes Convert.ToBoolean
        /// throw.
        /// </summary>
        public void SetImage(DataTable dt, params string[] imageFields)
        {
            foreach (var field in imageFields)
            {
                string fieldName = $"{field}Image";
                dt.Columns.Add(new DataColumn {ColumnName = fieldName, DataType = typeof (string)});

                foreach (DataRow row in dt.Rows)
                {
                    row[fieldName] = Convert.ToBoolean(row[field]) ? "Image/Button/Common/On.png" : "Image/Button/Common/Off.png";
                }
            }
        }

        /// <summary>
        /// 根据角色ID,查询与角色对应的操作员
        /// </summary>
        /// <returns></returns>
        public DataTable QueryOperatorByRole(RoleModel queryParams)
        {
            // queryOperatorSql is virtual, so the subclass in use decides the join and which id
            // comes back as OperID.
            Db.AddParameter("@RoleID", queryParams.RoleID);
            return Db.ExecuteSQL(queryOperatorSql);
        }

        /// <summary>
        /// 根据操作员集合,查询操作员的角色信息
        /// </summary>
        public void QueryDataByOperators(RoleModel queryParams)
        {
            var index = 0;
            var parameters = new List<string>();

            // This must run before binding, because it fills ErpID, the value each @OperIDn
            // carries and the key result rows are matched on. Operators must not be null, since
            // the loop and Find read it directly.
            this.GetOperatorID(queryParams.Operators);

            foreach (RoleOperatorModel item in queryParams.Operators)
            {
                string paramterName = "@OperID" + index;
                Db.AddParameter(paramterName, item.ErpID);
                parameters.Add(paramterName);
                index++;
            }

            DataTable dt = Db.ExecuteSQL(string.Format(queryOperatorRoleNameSql, string.Join(",", parameters)));

            if (dt != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    // Find takes the first operator with that ErpID, so when ErpIDs repeat, only
                    // the first one gets OperRoleName.
                    var operID = Convert.ToString(row["OperID"]);
                    var item = queryParams.Operators.Find(c => c.ErpID == operID);
                    if (item != null)
                    {
                        item.OperRoleName = row["OperRoleName"].ToString();
                    }
                }
            }

            // Overwrites OperID with ErpID for every operator, replacing any id GetOperatorID put
            // there.
            queryParams.Operators.ForEach(a => a.OperID = a.ErpID);
        }

        /// <summary>
        /// 查询根据角色ID仅查询角色数据
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        public DataRow QueryDataByRole(RoleModel queryParams)
        {
            Dictionary<string,object> whereValues = new Dictionary<string, object>();
            whereValues["RoleID"] = queryParams.RoleID;

            // Returns the first Plu_SS_Role row for RoleID, with only these four columns.
            return DBUtils.SelectFirstRow(this, "Plu_SS_Role", new[] { "RoleID", "RoleName", "Describe", "Stt" }, whereValues);
        }

        /// <summary>
        /// 改变角色停启用状态
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool ChangeStt(RoleModel model)
        {
            // Flips the caller's model in place and writes only Stt, keyed by RoleID. model.Stt
            // must therefore hold the currently stored state: true is saved as false, and the
            // model then reads false.
            model.Stt = !model.Stt;
            DBUtils.UpdateAppoint(this, "Plu_SS_Role", model, new[] {"Stt"}, "RoleID");
            return true;
        }

        /// <summary>
        /// 是否已经赋于角色
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public bool HasRole(string userId)
        {
            // True when any Plu_SS_Oper_Role row has OperID = userId, whether or not that role is
            // enabled.
            return DBUtils.IsExists(this, "Plu_SS_Oper_Role",new RoleOperatorModel() { OperID = userId }, new[] { "OperID" }, string.Empty);
        }

        /// <summary>
        /// 查询操作员所属启用角色的基础资料权限标志
        /// </summary>
        /// <param name="userId"></param>
        /// <returns>An empty list when the operator has no enabled role.</returns>
        public IEnumerable<RoleDbModel> QueryRoleLimitsByOperator(string userId)
        {
            Db.AddParameter("@OperID", userId);
            // Only roles with Stt = 1 count, so the limit tags of disabled roles are left out.
            string sql = @"SELECT r.RoleID, r.RoleName, r.Describe, r.Stt, r.WhsLimitTag, r.EShopLimitTag, r.StoreLimitTag, r.BTypeLimitTag, r.EmployeeLimitTag
                                    FROM Plu_SS_Role r INNER JOIN Plu_SS_Oper_Role o ON r.RoleID = o.RoleID
                                    WHERE r.Stt = 1 AND o.OperID = @OperID";
            return ConvertUtils.DataTableToListDefault<RoleDbModel>(Db.ExecuteSQL(sql));
        }

        /// <summary>
        /// 该角色名是否已存在
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool CheckIsExistName(RoleModel model)
        {
            // Passes "RoleID" as the last argument when editing an existing role, and an empty
            // string for a new one (RoleID 0).
            return DBUtils.IsExists(this, "Plu_SS_Role",model,new[] { "RoleName" }, (model.RoleID ==0 ? string.Empty : "RoleID")); 
        }

        /// <summary>
        /// 保存角色及操作员
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool Save(RoleModel model)
        {
            // A RoleID above 0 means an existing role: its row is updated and all its operator
            // links are deleted, so the list below replaces them. Otherwise a new row is inserted
            // with only Describe, RoleName and Stt, and the id from InsertReturn is kept.
            if (model.RoleID > 0)
            {
                DBUtils.Update(this, "Plu_SS_Role", model, new[] { "RoleID", "Operators", "Stt", "IsQueryOperator","IsUpdateStt",  "ZTID" }, "RoleID");
                
                //删除该角色下所有操作员角色关系
                DBUtils.Delete(this, "Plu_SS_Oper_Role", model,"RoleID");
            }
            else
            {
                //新增
                model.RoleID =
                    DBUtils.InsertReturn(this, "Plu_SS_Role", new RoleDbModel()
                    {
                        Describe = model.Describe,
                        RoleID = model.RoleID,
		                RoleName = model.RoleName,
		                Stt = model.Stt,
                    }
                        , new[] { "RoleID", "ZTID" });
            }

            // With no operators the method stops here, so an edited role ends up with no operator
            // links.
            if (model.Operators == null || model.Operators.Count == 0)
            {
                return true;
            }

            // Runs only once model.RoleID is final, so a new role passes the id from InsertReturn
            // along with the operators before they go into Plu_SS_Oper_Role.
            DBUtils.CopyFromMain(this, model,model.Operators,"RoleID");

            DBUtils.InsertList(this,"Plu_SS_Oper_Role",model.Operators,"OperatorCode", "OperatorName", "OperRoleName","ZTID","ErpID");
            
            return true;
        }
    }
}
