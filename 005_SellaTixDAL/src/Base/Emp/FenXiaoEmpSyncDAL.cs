/*
 * Lists employee rows from dbo.employee for synchronisation and sets their sync state. It is the
 * EmpSyncDAL variant that StructureMap resolves by this class's Pluggable key. GetList calls
 * BuildWhere, which builds an optional AND clause and hands its values to Db.AddParameter, then
 * runs one CTE query. Update writes the flag for a list of Eid values. The sync state lives in
 * WdSyncFlag and the key in Eid, and GetList renames them UpFlag and ErpID.
 */
using SellaTix.Model.Base.Emp;
using SellaTix.Model.Enumeration;
using StructureMap;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SellaTix.DAL.Base.Emp
{
    /// <summary>
    /// 分销商 员工
    /// </summary>
    [Pluggable("FenXiao")]
    public class FenXiaoEmpSyncDAL : EmpSyncDAL
    {
        /// <summary>
        /// Returns "" when nothing filters, else "AND (...)" for appending after GetList's fixed
        /// conditions. It must run before the query, since the placeholders it writes get values
        /// only from its own AddParameter calls.
        /// </summary>
        private string BuildWhere(EmpSyncDbQueryModel query)
        {
            List<string> where = new List<string>();
            if (query.ErpIds != null && query.ErpIds.Count > 0)
            {
                List<string> ids = new List<string>();
                // Placeholder names take the ErpIds index, so ["5", "", "8"] yields a.Eid IN
                // (@ErpId0,@ErpId2). If every entry is blank, the ID filter is left out entirely.
                for (int i = 0; i < query.ErpIds.Count; i++)
                {
                    if (!string.IsNullOrWhiteSpace(query.ErpIds[i]))
                    {
                        ids.Add($"@ErpId{i}");
                        Db.AddParameter("@ErpId" + i, query.ErpIds[i]);
                    }
                }

                if (ids.Count > 0)
                {
                    where.Add($"a.Eid IN ({string.Join(",", ids)})");
                }
            }

            // -1 means any sync state; any other value is compared with WdSyncFlag.
            if (query.UpFlag != -1)
            {
                where.Add("a.WdSyncFlag=@UpFlag");
                Db.AddParameter("@UpFlag", query.UpFlag);
            }

            // Only the branch matching SearchField adds a condition, and whitespace SearchText
            // adds none. "Li" becomes "%Li%", which matches any value containing it.
            if (query.SearchField == EmpSyncQueryColumns.ClerkCode && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                where.Add("a.UserCode LIKE @ClerkCode");
                Db.AddParameter("@ClerkCode", $"%{query.SearchText}%");
            }

            if (query.SearchField == EmpSyncQueryColumns.ClerkName && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                where.Add("a.FullName LIKE @ClerkName");
                Db.AddParameter("@ClerkName", $"%{query.SearchText}%");
            }

            // Matches the employee row's own Department text, not the joined department table.
            if (query.SearchField == EmpSyncQueryColumns.Department && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                where.Add("a.Department LIKE @Department");
                Db.AddParameter("@Department", $"%{query.SearchText}%");
            }

            if (query.SearchField == EmpSyncQueryColumns.Mobile && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                where.Add("a.Mob LIKE @Mobile");
                Db.AddParameter("@Mobile", $"%{query.SearchText}%");
            }

            // Email is backed by a.Mail here, so Email searches can return rows.
            if (query.SearchField == EmpSyncQueryColumns.Email && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                where.Add("a.Mail LIKE @Email");
                Db.AddParameter("@Email", $"%{query.SearchText}%");
            }

            if (query.SearchField == EmpSyncQueryColumns.Address && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                where.Add("a.[Address] LIKE @Address");
                Db.AddParameter("@Address", $"%{query.SearchText}%");
            }

            if (query.SearchField == EmpSyncQueryColumns.Remark && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                where.Add("a.Comment LIKE @Remark");
                Db.AddParameter("@Remark", $"%{query.SearchText}%");
            }

            if (where.Count == 0)
            {
                return string.Empty;
            }

            // With UpFlag 0 and a Mobile search this returns "AND (a.WdSyncFlag=@UpFlag AND a.Mob
            // LIKE @Mobile)".
            return string.Format("AND ({0})", string.Join(" AND ", where));
        }

        /// <summary>
        /// 查询员工列表
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        public override DataTable GetList(EmpSyncDbQueryModel queryParams)
        {
            string strWhere = BuildWhere(queryParams);

            // The semicolon before WITH ends any earlier statement, as T-SQL requires. RowCount is
            // COUNT(1) over all of dbo.employee, unfiltered, and the CROSS JOIN repeats it on each
            // row. Because deleted=0 is required, IsStop is 0 on every returned row. Dept_ErpID
            // comes from the department joined on DtypeID and is null when none matches, while
            // Department is read from the employee row. All matching rows are returned, with no
            // paging.
            String sql = $@";
                        WITH Result AS ( SELECT * FROM ( SELECT COUNT(1) AS [RowCount] FROM dbo.employee ) A
                            CROSS JOIN ( SELECT ROW_NUMBER() OVER (ORDER BY a.Eid) AS [ROWID],
                                            0 AS MuSelect,
                                            a.WdSyncFlag AS UpFlag,
                                            a.Eid AS ErpID,
                                            a.UserCode AS ClerkCode,
                                            a.FullName AS ClerkName,
                                            b.rec AS Dept_ErpID,
                                            a.Department,
                                            a.Tel,
                                            a.Mob AS Mobile,
                                            a.QQ,
                                            a.Mail AS Email,
                                            a.[Address],
                                            a.Comment AS Remark,
                                            a.deleted AS IsStop
                                         FROM    dbo.employee a
                                            LEFT JOIN dbo.Department b ON b.typeid=a.DtypeID
                                         WHERE  a.typeId <> '00000' 
                                                AND a.typeId <> '00001' 
                                                AND a.UserCode <> '' 
                                                AND a.sonnum=0 
                                                AND a.deleted=0 
                                                {strWhere}
                                        ) B
                                        --WHERE B.ROWID>(@PageNo-1)*@PageSize
                                        --AND B.ROWID<=@PageNo*@PageSize
                                    )
                        SELECT * FROM Result";
            return Db.ExecuteSQL(sql);
        }

        /// <summary>
        /// 修改对同步状态
        /// </summary>
        /// <param name="erpIds"></param>
        /// <param name="upFlag"></param>
        /// <returns></returns>
        public override int Update(List<string> erpIds, int upFlag)
        {
            // erpIds must not be null; placeholders follow the same index scheme as BuildWhere.
            List<string> ids = new List<string>();
            for (int i = 0; i < erpIds.Count; i++)
            {
                if (!string.IsNullOrWhiteSpace(erpIds[i]))
                {
                    ids.Add($"@ErpId{i}");
                    Db.AddParameter("@ErpId" + i, erpIds[i]);
                }
            }

            // If every ID is blank, there is nothing to update.
            if (ids.Count == 0)
            {
                return 0;
            }

            // Added after the empty check, so an early return adds no @upFlag parameter.
            Db.AddParameter("@upFlag", upFlag);
            // Writes WdSyncFlag, the column GetList reports as UpFlag.
            string strSQL = string.Format("UPDATE dbo.employee SET WdSyncFlag=@upFlag WHERE Eid IN({0})", string.Join(",", ids));
            return Db.ExecuteNonQuerySQL(strSQL);
        }

        /// <summary>
        /// No version is read; the result is always an empty string.
        /// </summary>
        public override string GetDbVersion()
        {
             return string.Empty;
        }
    }
}
