/*
 * Reads employee rows for synchronisation and sets their sync flag over dbo.Employee joined to
 * dbo.Department. It is the EmpSyncDAL variant that StructureMap resolves by this class's
 * Pluggable key. GetList calls BuildWhere, which turns the query model into an extra AND clause
 * and hands each value to Db.AddParameter, then runs one CTE query. Update sets UpFlag for a list
 * of Rec values, and both methods name ID placeholders @ErpId plus the list index.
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
    /// 云财猫 展司宝 （员工）
    /// </summary>
    [Pluggable("CaiMao")]
    public class CaiMaoEmpSyncDAL : EmpSyncDAL
    {
        /// <summary>
        /// Returns "" when nothing filters, else "AND (c1 AND c2 ...)" to append after GetList's
        /// fixed conditions. Values go only through Db.AddParameter, so the returned text holds
        /// placeholders and this must run before the query executes.
        /// </summary>
        private string BuildWhere(EmpSyncDbQueryModel query)
        {
            List<string> where = new List<string>();
            if (query.ErpIds != null && query.ErpIds.Count > 0)
            {
                List<string> ids = new List<string>();
                // Placeholders use the ErpIds index, not a running count, so blanks leave gaps:
                // ["7", " ", "9"] yields a.Rec IN (@ErpId0,@ErpId2) with two parameters added.
                for (int i = 0; i < query.ErpIds.Count; i++)
                {
                    if (!string.IsNullOrWhiteSpace(query.ErpIds[i]))
                    {
                        ids.Add($"@ErpId{i}");
                        Db.AddParameter("@ErpId" + i, query.ErpIds[i]);
                    }
                }

                // When every ID is blank no IN clause is written, so the ID filter is skipped
                // rather than matching nothing.
                if (ids.Count > 0)
                {
                    where.Add($"a.Rec IN ({string.Join(",", ids)})");
                }
            }

            // -1 means no flag filter; any other value, 0 included, must equal UpFlag.
            if (query.UpFlag != -1)
            {
                where.Add("a.UpFlag=@UpFlag");
                Db.AddParameter("@UpFlag", query.UpFlag);
            }

            // SearchField selects at most one of these branches, so at most one LIKE is added, and
            // whitespace SearchText adds none. Wrapping in % gives a substring match: "138"
            // becomes "%138%".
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

            // Filters on the joined department name, so employees without a matching department
            // never match.
            if (query.SearchField == EmpSyncQueryColumns.Department && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                where.Add("b.FullName LIKE @Department");
                Db.AddParameter("@Department", $"%{query.SearchText}%");
            }

            if (query.SearchField == EmpSyncQueryColumns.Mobile && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                where.Add("a.Tel LIKE @Mobile");
                Db.AddParameter("@Mobile", $"%{query.SearchText}%");
            }

            // GetList returns Email as a constant empty string, so an Email search adds a
            // condition that is never true and returns no rows.
            if (query.SearchField == EmpSyncQueryColumns.Email && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                where.Add("1=2");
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
            // COUNT(1) over all of dbo.Employee, unfiltered, and the CROSS JOIN repeats it on each
            // row. Deleted rows are not excluded and show through IsStop. Tel, QQ and Email are
            // empty constants. No page bounds apply, so every matching row comes back.
            String sql = $@";
                        WITH Result AS ( SELECT * FROM ( SELECT COUNT(1) AS [RowCount] FROM dbo.Employee ) A
                            CROSS JOIN ( SELECT ROW_NUMBER() OVER (ORDER BY a.Rec) AS [ROWID],
                                            0 AS MuSelect,
                                            a.UpFlag,
                                            a.Rec AS ErpID,
                                            a.UserCode AS ClerkCode,
                                            a.FullName AS ClerkName,
                                            b.rec AS Dept_ErpID,
                                            b.FullName AS Department,
                                            '' AS Tel ,
                                            a.Tel AS Mobile ,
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
            // erpIds must not be null, because the loop reads Count directly; placeholders follow
            // BuildWhere's index scheme.
            List<string> ids = new List<string>();
            for (int i = 0; i < erpIds.Count; i++)
            {
                if (!string.IsNullOrWhiteSpace(erpIds[i]))
                {
                    ids.Add($"@ErpId{i}");
                    Db.AddParameter("@ErpId" + i, erpIds[i]);
                }
            }

            // If every ID was blank, there is nothing to update.
            if (ids.Count == 0)
            {
                return 0;
            }

            // Added after the empty check, so the early return leaves no @upFlag parameter behind.
            Db.AddParameter("@upFlag", upFlag);
            string strSQL = string.Format("UPDATE dbo.Employee SET UpFlag=@upFlag WHERE Rec IN({0})", string.Join(",", ids));
            return Db.ExecuteNonQuerySQL(strSQL);
        }

        /// <summary>
        /// No version is read for this schema; the result is always an empty string.
        /// </summary>
        public override string GetDbVersion()
        {
            return string.Empty;
        }
    }
}
