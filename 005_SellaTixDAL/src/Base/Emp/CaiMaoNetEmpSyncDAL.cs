/*
 * Maps employee rows from this database's Employee and Department tables onto the shared sync
 * column set, filters them, and updates their upload flags. It is registered under the "CaiMaoNet"
 * plug-in key. GetList and Update never put caller text into the SQL. Each value is registered on
 * the shared Db parameter list first, and the SQL names only the placeholders. BuildWhere
 * therefore has to run before GetList executes its statement, because the parameters it adds are
 * sent with that statement.
 */
using System.Collections.Generic;
using System.Data;
using StructureMap;
using SellaTix.Model.Base.Emp;
using SellaTix.Model.Enumeration;

namespace SellaTix.DAL.Base.Emp
{
    [PluggableAttribute("CaiMaoNet")]
    public class CaiMaoNetEmpSyncDAL : EmpSyncDAL
    {
        #region 重写

        #region *拼接查询条件
        /// <summary>
        /// 查询条件
        /// </summary>
        private string BuildWhere(EmpSyncDbQueryModel query)
        {
            // Each filter adds its own SQL fragment here and binds its value on Db in the same
            // step, so every placeholder in the fragments has a matching parameter.
            List<string> whereconditions = new List<string>();
            if (query.ErpIds != null && query.ErpIds.Count > 0)
            {
                List<string> erpIds = new List<string>();
                // The placeholder suffix is the list index, not a running count, so skipped blanks
                // leave gaps. For example, ["A"," ","B"] binds @ErpId0 and @ErpId2 and gives
                // "a.Rec IN (@ErpId0,@ErpId2)".
                for (int i = 0; i < query.ErpIds.Count; i++)
                {
                    if (!string.IsNullOrWhiteSpace(query.ErpIds[i]))
                    {
                        erpIds.Add("@ErpId" + i);
                        Db.AddParameter("@ErpId" + i, query.ErpIds[i]);
                    }
                }
                // If every id is blank, no IN clause is added at all, so the id filter is dropped
                // rather than matching nothing.
                if (erpIds.Count > 0) { whereconditions.Add(string.Format("a.Rec IN ({0})", string.Join(",", erpIds))); }
            }
            // An UpFlag of -1 turns off the upload-flag filter; any other value is matched
            // exactly.
            if (query.UpFlag != -1)
            {
                whereconditions.Add("a.UpFlag=@UpFlag");
                Db.AddParameter("@UpFlag", query.UpFlag);
            }
            #region 搜索条件判断
            // SearchField picks which column the text is matched against. The text is wrapped as
            // %text% for a substring match, and blank text adds no condition.
            if (query.SearchField == EmpSyncQueryColumns.ClerkCode
                && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                whereconditions.Add("a.UserCode LIKE @ClerkCode");
                Db.AddParameter("@ClerkCode", string.Format("%{0}%", query.SearchText));
            }
            if (query.SearchField == EmpSyncQueryColumns.ClerkName
                && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                whereconditions.Add("a.FullName LIKE @ClerkName");
                Db.AddParameter("@ClerkName", string.Format("%{0}%", query.SearchText));
            }
            if (query.SearchField == EmpSyncQueryColumns.Department
                && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                whereconditions.Add("b.FullName LIKE @Department");
                Db.AddParameter("@Department", string.Format("%{0}%", query.SearchText));
            }
            if (query.SearchField == EmpSyncQueryColumns.Mobile
                && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                whereconditions.Add("a.Tel LIKE @Mobile");
                Db.AddParameter("@Mobile", string.Format("%{0}%", query.SearchText));
            }
            if (query.SearchField == EmpSyncQueryColumns.Mobile
                && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                whereconditions.Add("1=2");
            }
            if (query.SearchField == EmpSyncQueryColumns.Address
                && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                whereconditions.Add("a.[Address] LIKE @Address");
                Db.AddParameter("@Address", string.Format("%{0}%", query.SearchText));
            }
            if (query.SearchField == EmpSyncQueryColumns.Remark
                && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                whereconditions.Add("a.Comment LIKE @Remark");
                Db.AddParameter("@Remark", string.Format("%{0}%", query.SearchText));
            }
            #endregion
            // The result begins with "AND" because GetList places it after its own fixed WHERE
            // conditions. An empty string leaves those conditions unchanged.
            if (whereconditions.Count == 0)
            {
                return string.Empty;
            }
            else
            {
                return string.Format("AND ({0})", string.Join(" AND ", whereconditions));
            }
        }
        #endregion

        /// <summary>
        /// 获取员工列表
        /// </summary>
        public override DataTable GetList(EmpSyncDbQueryModel queryParams)
        {
            // BuildWhere registers its parameters on Db, so it must run before ExecuteSQL below.
            string where = BuildWhere(queryParams);

            // The inner query keeps only leaf rows (sonnum=0) with a non-blank UserCode and a
            // typeId other than the two listed. It renames columns to the shared sync names and
            // fills Tel, QQ and Email with empty strings. ROWID numbers the rows in Rec order, and
            // RowCount is repeated on every row through the CROSS JOIN.
            string sql = string.Format(@";
                        WITH Result AS ( SELECT * FROM ( SELECT COUNT(1) AS [RowCount] FROM dbo.Employee ) A
                            CROSS JOIN ( SELECT ROW_NUMBER() OVER (ORDER BY a.Rec) AS [ROWID],
                                            0 AS MuSelect,
                                            a.UpFlag,
                                            a.Rec AS ErpID,
                                            a.UserCode AS ClerkCode,
                                            a.FullName AS ClerkName,
                                            a.Department AS Dept_ErpID,
                                            b.FullName AS Department,
                                            '' AS Tel,
                                            a.Tel AS Mobile,
                                            '' AS QQ,
                                            '' AS Email,
                                            a.[Address],
                                            a.Comment AS Remark,
                                            a.deleted AS IsStop
                                        FROM    dbo.Employee a
                                            LEFT JOIN dbo.Department b ON a.Department = b.typeid
                                         WHERE  a.typeId <> '00000' 
                                                AND a.typeId <> '00001' 
                                                AND a.UserCode <> '' 
                                                AND a.sonnum=0 
                                                {0}
                                        ) B
                                        --WHERE B.ROWID>(@PageNo-1)*@PageSize
                                        --AND B.ROWID<=@PageNo*@PageSize
                                    )
                        SELECT * FROM Result", where);
            return Db.ExecuteSQL(sql);
        }

        /// <summary>
        /// 修改员工上传标记
        /// </summary>
        /// <param name="erpIds">编号集合</param>
        /// <param name="upFlag">上传标记</param>
        /// <returns></returns>
        public override int Update(List<string> erpIds, int upFlag)
        {
            // Placeholders use the list index as their suffix, matching the naming scheme in
            // BuildWhere.
            List<string> idIds = new List<string>();
            // Only non-blank ids are bound. If every id is blank, nothing is updated.
            for (int i = 0; i < erpIds.Count; i++)
            {
                if (!string.IsNullOrWhiteSpace(erpIds[i]))
                {
                    idIds.Add("@ErpId" + i);
                    Db.AddParameter("@ErpId" + i, erpIds[i]);
                }
            }
            // Returning 0 here means no statement is sent to the database when there are no usable
            // ids.
            if (idIds.Count == 0)
            {
                return 0;
            }
            Db.AddParameter("@upFlag", upFlag);
            // The count returned is the number of Employee rows whose Rec matched one of the ids.
            string sql = string.Format("UPDATE dbo.Employee SET UpFlag=@upFlag WHERE Rec IN({0})", string.Join(",", idIds));
            return Db.ExecuteNonQuerySQL(sql);
        }

        /// <summary>
        /// 查询服务器数据库版本号
        /// </summary>
        /// <returns></returns>
        public override string GetDbVersion()
        {
            // This database reports no version, so callers always get an empty string.
            return string.Empty;
        }

        #endregion
    }
}
