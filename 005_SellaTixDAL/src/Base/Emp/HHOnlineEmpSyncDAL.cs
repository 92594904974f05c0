/*
 * Lists employees from dbo.employee for synchronisation and sets their UpFlag, keyed by etypeid.
 * It is the EmpSyncDAL variant that StructureMap resolves by this class's Pluggable key. GetList
 * calls BuildWhere for an optional AND clause whose values go to Db.AddParameter, then runs one
 * CTE query. That query maps the e-prefixed columns to shared result names such as ErpID,
 * ClerkCode and ClerkName. Update sets UpFlag for etypeid values using the same @ErpId-plus-index
 * placeholders.
 */
using SellaTix.Model.Base.Emp;
using SellaTix.Model.Enumeration;
using StructureMap;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SellaTix.DAL.Base.Emp
{
    /// <summary>
    /// 合合在线 员工
    /// </summary>
    [Pluggable("HHOnline")]
    public class HHOnlineEmpSyncDAL : EmpSyncDAL
    {
        /// <summary>
        /// Returns "" or "AND (...)" to append after GetList's fixed conditions. Run it before the
        /// query executes, because the values for its placeholders come only from its own
        /// AddParameter calls.
        /// </summary>
        private string BuildWhere(EmpSyncDbQueryModel query)
        {
            List<string> where = new List<string>();
            if (query.ErpIds != null && query.ErpIds.Count > 0)
            {
                List<string> ids = new List<string>();
                // Placeholders take the ErpIds index: ["A1", " ", "A3"] gives a.etypeid IN
                // (@ErpId0,@ErpId2). All-blank input drops the clause, so no ID filter applies.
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
                    where.Add($"a.etypeid IN ({string.Join(",", ids)})");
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
                where.Add("a.eusercode LIKE @ClerkCode");
                Db.AddParameter("@ClerkCode", $"%{query.SearchText}%");
            }

            if (query.SearchField == EmpSyncQueryColumns.ClerkName && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                where.Add("a.efullname LIKE @ClerkName");
                Db.AddParameter("@ClerkName", $"%{query.SearchText}%");
            }

            // Searches the joined b.dfullname, so employees without a matching department never
            // match.
            if (query.SearchField == EmpSyncQueryColumns.Department && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                where.Add("b.dfullname LIKE @Department");
                Db.AddParameter("@Department", $"%{query.SearchText}%");
            }

            // The parameter is named @Tel, but it filters a.Tel, which GetList returns as Mobile
            // while its Tel column stays empty.
            if (query.SearchField == EmpSyncQueryColumns.Mobile && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                where.Add("a.Tel LIKE @Tel");
                Db.AddParameter("@Tel", $"%{query.SearchText}%");
            }

            if (query.SearchField == EmpSyncQueryColumns.Email && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                where.Add("a.EMail LIKE @Email");
                Db.AddParameter("@Email", $"%{query.SearchText}%");
            }

            if (query.SearchField == EmpSyncQueryColumns.Address && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                where.Add("a.[Address] LIKE @Address");
                Db.AddParameter("@Address", $"%{query.SearchText}%");
            }

            if (query.SearchField == EmpSyncQueryColumns.Remark && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                where.Add("a.ecomment LIKE @Remark");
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

            // The semicolon before WITH ends any earlier statement, as T-SQL requires. RowCount
            // counts all of dbo.employee, unfiltered, and the CROSS JOIN repeats it on each row.
            // Only etypeid '00000' is excluded, and deleted=0 and esonnum=0 are also required.
            // Dept_ErpID is the employee's own Department value, so it is set even when the LEFT
            // JOIN finds no department and Department is null. isStop is cast to BIT for IsStop,
            // and no paging applies.
            string sql = $@"
                ;WITH Result AS ( 
                    SELECT * FROM ( SELECT COUNT(1) AS [RowCount] FROM dbo.employee ) A
                        CROSS JOIN ( SELECT ROW_NUMBER() OVER (ORDER BY a.etypeid) AS [ROWID],
                                        0 AS MuSelect,
                                        a.UpFlag,
                                        a.etypeid AS ErpID,
                                        a.eusercode AS ClerkCode,
                                        a.efullname AS ClerkName,
                                        a.Department AS Dept_ErpID,
                                        b.dfullname AS Department,
                                        a.Tel AS Mobile,
                                        '' AS Tel,
                                        '' AS QQ,
                                        a.EMail AS Email,
                                        a.[Address],
                                        a.ecomment AS Remark,
                                        CAST(a.isStop AS BIT) AS IsStop
                                    FROM    dbo.employee a
                                        LEFT JOIN Department b ON a.Department=b.dtypeid 
                                    WHERE   a.etypeid <> '00000' 
                                            AND a.eusercode <> ''
                                            AND a.deleted=0 
                                            AND a.esonnum=0 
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
            // erpIds must not be null; placeholder names follow BuildWhere's index scheme.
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
            // Matches etypeid, the value GetList returns as ErpID, so IDs read from the list can
            // be passed back here.
            string strSQL = string.Format("UPDATE dbo.employee SET UpFlag=@upFlag WHERE etypeid IN({0})", string.Join(",", ids));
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
