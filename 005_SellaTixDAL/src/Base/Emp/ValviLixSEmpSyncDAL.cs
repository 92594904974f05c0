/*
 * Lists employees from dbo.Employee for synchronisation, sets their UpFlag by Rec, and reads a
 * stored database version. It is the EmpSyncDAL variant that StructureMap resolves by this class's
 * Pluggable key. The listing is limited to employees whose row in dbo.Branch has BranchType 1 or
 * 7. GetList calls BuildWhere, whose optional AND clause carries only placeholders with values
 * passed to Db.AddParameter, then runs one CTE query. Update and GetDbVersion each run a single
 * parameterised statement.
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
    [Pluggable("ValviLixS")]
    public class ValviLixSEmpSyncDAL : EmpSyncDAL
    {
        /// <summary>
        /// Returns "" or "AND (...)" to append after GetList's fixed conditions. It must run before
        /// the query executes, because its placeholders get values only from its own AddParameter
        /// calls.
        /// </summary>
        private string BuildWhere(EmpSyncDbQueryModel query)
        {
            List<string> where = new List<string>();
            if (query.ErpIds != null && query.ErpIds.Count > 0)
            {
                List<string> ids = new List<string>();
                // Placeholders take the ErpIds index, so ["1", " ", "2"] gives IN
                // (@ErpId0,@ErpId2). If every entry is blank, no ID filter is added.
                for (int i = 0; i < query.ErpIds.Count; i++)
                {
                    if (!string.IsNullOrWhiteSpace(query.ErpIds[i]))
                    {
                        ids.Add($"@ErpId{i}");
                        Db.AddParameter("@ErpId" + i, query.ErpIds[i]);
                    }
                }

                // With IsMsgApi set, the IDs are matched against a.TypeId instead of a.Rec. Update
                // has no such switch and always matches Rec.
                if (ids.Count > 0)
                {
                    where.Add($"{(query.IsMsgApi ? "a.TypeId" : "a.Rec")} IN ({string.Join(",", ids)})");
                }
            }

            // -1 means no flag filter; any other value must equal UpFlag.
            if (query.UpFlag != -1)
            {
                where.Add("a.UpFlag=@UpFlag");
                Db.AddParameter("@UpFlag", query.UpFlag);
            }

            // At most one branch matches SearchField, and whitespace SearchText adds none. The
            // text is wrapped as %text% for a substring match.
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
            // condition that is never true and yields no rows.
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

            // The semicolon before WITH ends any earlier statement, as T-SQL requires. The INNER
            // JOIN drops employees with no Branch row or with another BranchType. RowCount still
            // counts all of dbo.Employee, those rows included, and the CROSS JOIN repeats it on
            // each result row. Tel, QQ and Email are empty constants. stop is cast to BIT for
            // IsStop, and no paging applies.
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
                                            '' AS QQ ,
                                            '' AS Email ,
                                            a.[Address] ,
                                            a.Comment AS Remark,
                                            CAST(a.stop AS BIT) AS IsStop
                                        FROM    dbo.Employee AS a
                                            LEFT JOIN dbo.Department AS b ON a.Dtypeid = b.TypeId
                                            INNER JOIN dbo.Branch c ON a.BranchId=c.BranchID AND c.BranchType IN(1,7)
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

            // If every ID is blank, there is nothing to update.
            if (ids.Count == 0)
            {
                return 0;
            }

            // Added after the empty check, so the early return adds no @upFlag parameter.
            Db.AddParameter("@upFlag", upFlag);
            string strSQL = string.Format("UPDATE dbo.Employee SET UpFlag=@upFlag WHERE Rec IN({0})", string.Join(",", ids));
            return Db.ExecuteNonQuerySQL(strSQL);
        }

        /// <summary>
        /// Reads SubValue from the SysData row whose SubName is DBVERSION. [0] takes the first
        /// value of the row that Db.ExecuteFirstRowSQL returns, and ?. gives null rather than
        /// throwing when that value is a null reference.
        /// </summary>
        public override string GetDbVersion()
        {
            Db.AddParameter("@SubName", "DBVERSION");
            string strSQL = "SELECT SubValue FROM dbo.SysData WHERE SubName = @SubName";

            return Db.ExecuteFirstRowSQL(strSQL)[0]?.ToString();
        }
    }
}
