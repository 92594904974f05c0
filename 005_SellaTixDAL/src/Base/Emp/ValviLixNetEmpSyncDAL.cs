/*
 * Lists employees from dbo.Employee, joined to dbo.Department, for synchronisation and sets their
 * UpFlag by Rec. It is the EmpSyncDAL variant that StructureMap resolves by this class's Pluggable
 * key. GetList calls BuildWhere, whose optional AND clause carries only placeholders while the
 * values go to Db.AddParameter, then runs one CTE query. Update writes UpFlag for a list of Rec
 * values named with the same @ErpId-plus-index placeholders.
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
    /// 服装宝 员工
    /// </summary>
    [Pluggable("ValviLixNet")]
    public class ValviLixNetEmpSyncDAL : EmpSyncDAL
    {
        /// <summary>
        /// Returns "" when nothing filters, else "AND (...)" to append after GetList's fixed
        /// conditions. It must run before the query executes, since it alone adds the values for
        /// its placeholders.
        /// </summary>
        private string BuildWhere(EmpSyncDbQueryModel query)
        {
            List<string> where = new List<string>();
            if (query.ErpIds != null && query.ErpIds.Count > 0)
            {
                List<string> ids = new List<string>();
                // Placeholders take the ErpIds index, so ["3", "", "4"] gives a.Rec IN
                // (@ErpId0,@ErpId2). If every entry is blank the ID filter is skipped.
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
                    where.Add($"a.Rec IN ({string.Join(",", ids)})");
                }
            }

            // -1 means no flag filter; 0 and every other value must equal UpFlag.
            if (query.UpFlag != -1)
            {
                where.Add("a.UpFlag=@UpFlag");
                Db.AddParameter("@UpFlag", query.UpFlag);
            }

            // At most one branch matches SearchField, and whitespace SearchText adds none. "Wang"
            // becomes "%Wang%" for a substring match.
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

            // Searches the joined department name, so employees with no matching department never
            // match.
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

            // Email maps to a.Email, which GetList also returns, so Email searches can match.
            if (query.SearchField == EmpSyncQueryColumns.Email && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                where.Add("a.Email LIKE @Email");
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
            // row. ROWID numbers the filtered rows by Rec. Dept_ErpID and Department are null when
            // no department has TypeId equal to Dtypeid. Tel is empty while a.Tel fills Mobile,
            // and stop is cast to BIT for IsStop. TypeId '00000' is excluded, Deleted and SonNum
            // must be 0, and there is no paging.
            String sql = $@";
                        WITH Result AS ( SELECT * FROM ( SELECT COUNT(1) AS [RowCount] FROM dbo.Employee ) A
                            CROSS JOIN ( SELECT  ROW_NUMBER() OVER ( ORDER BY a.Rec ) AS [ROWID] ,
                                            0 AS MuSelect ,
                                            a.UpFlag ,
                                            a.Rec AS ErpID ,
                                            a.UserCode AS ClerkCode ,
                                            a.FullName AS ClerkName ,
                                            b.Rec AS Dept_ErpID ,
                                            b.FullName AS Department ,
                                            '' AS Tel ,
                                            a.Tel AS Mobile ,
                                            a.qq AS QQ ,
                                            a.Email ,
                                            a.[Address] ,
                                            a.Comment AS Remark,
                                            CAST(a.stop AS BIT) AS IsStop
                                        FROM    dbo.Employee AS a
                                            LEFT JOIN dbo.Department AS b ON a.Dtypeid = b.TypeId
                                        WHERE   a.TypeId <> '00000'
                                                AND a.UserCode <> ''
                                                AND a.Deleted = 0
                                                AND a.SonNum = 0 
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
            // erpIds must not be null; placeholders follow BuildWhere's index scheme.
            List<string> ids = new List<string>();
            for (int i = 0; i < erpIds.Count; i++)
            {
                if (!string.IsNullOrWhiteSpace(erpIds[i]))
                {
                    ids.Add($"@ErpId{i}");
                    Db.AddParameter("@ErpId" + i, erpIds[i]);
                }
            }

            // With no usable IDs there is nothing to update.
            if (ids.Count == 0)
            {
                return 0;
            }

            // Added after the empty check, so the early return adds no @upFlag parameter.
            Db.AddParameter("@upFlag", upFlag);
            // Matches Rec, the value GetList returns as ErpID.
            string strSQL = string.Format("UPDATE dbo.Employee SET UpFlag=@upFlag WHERE Rec IN({0})", string.Join(",", ids));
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
