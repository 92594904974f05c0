/*
 * Reads and updates operator login accounts for the "HHOnline" database variant, where loginuser
 * and employee are linked by etypeid. GetList calls BuildWhere, which collects optional filters
 * into one "AND (...)" fragment and puts their values on the shared Db object as parameters. Only
 * then does GetList run the query, so the two steps must stay in that order. Update writes a new
 * UpFlag value for the employees whose etypeid is in the given list. The department name comes
 * from the Department table through the employee's Department column.
 */
using System.Linq;
using SellaTix.Model.Base.Operator;
using SellaTix.Model.Enumeration;
using System.Data;
using System.Collections.Generic;
using StructureMap;

namespace SellaTix.DAL.Base.Operator
{
    /// <summary>
    /// Registered with StructureMap under the key "HHOnline", so the container returns this class
    /// for that variant.
    /// </summary>
    [Pluggable("HHOnline")]
    public class HHOnlineOperatorSyncDAL : OperatorSyncDAL
    {
        /// <summary>
        /// Builds an empty string when no filter applies; otherwise it returns "AND (" plus the
        /// clauses joined by " AND " and a closing parenthesis. This is appended after the fixed
        /// conditions in GetList.
        /// </summary>
        private string BuildWhere(OperatorDbQueryModel query)
        {
            var lstSql = new List<string>();

            if (query.ErpIds != null && query.ErpIds.Count > 0)
            {
                // Numbering follows the list index, and blank IDs are skipped without renumbering.
                // For example, ["7", "", "9"] yields "b.etypeid IN (@ErpId0,@ErpId2)".
                var erpIds = new List<string>();
                for (var i = 0; i < query.ErpIds.Count; i++)
                {
                    if (!string.IsNullOrWhiteSpace(query.ErpIds[i]))
                    {
                        erpIds.Add("@ErpId" + i);
                        Db.AddParameter("@ErpId" + i, query.ErpIds[i]);
                    }
                }
                // When all IDs are blank, no ID clause is added, so the list does not restrict the
                // result.
                if (erpIds.Count > 0)
                {
                    lstSql.Add(string.Format("b.etypeid IN ({0})", string.Join(",", erpIds)));
                }
            }
            // -1 disables the flag filter.
            if (query.UpFlag != -1)
            {
                lstSql.Add("a.UpFlag=@UpFlag");
                Db.AddParameter("@UpFlag", query.UpFlag);
            }
            // Each free-text string is wrapped in % wildcards and matched against both full name
            // and user code. Setting several of them requires all of them to match.
            if (!string.IsNullOrEmpty(query.TCSearchStr))
            {
                lstSql.Add(" (b.efullname LIKE @TCSearchStr OR b.eusercode LIKE @TCSearchStr) ");
                Db.AddParameter("@TCSearchStr", string.Format("%{0}%", query.TCSearchStr));
            }
            if (!string.IsNullOrEmpty(query.SearchStr))
            {
                lstSql.Add(" (b.efullname LIKE @SearchStr OR b.eusercode LIKE @SearchStr) ");
                Db.AddParameter("@SearchStr", string.Format("%{0}%", query.SearchStr));
            }
            if (!string.IsNullOrEmpty(query.ExactSearchStr))
            {
                lstSql.Add(" (b.efullname LIKE @ExactSearchStr OR b.eusercode LIKE @ExactSearchStr) ");
                Db.AddParameter("@ExactSearchStr", string.Format("%{0}%", query.ExactSearchStr));
            }
            // Only the block whose column equals SearchField can fire, so at most one per-field
            // clause is added, and only for non-blank SearchText.
            if (query.SearchField == OperatorSyncQueryColumns.OperatorCode && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                lstSql.Add("b.eusercode LIKE @OperatorCode");
                Db.AddParameter("@OperatorCode", string.Format("%{0}%", query.SearchText));
            }
            if (query.SearchField == OperatorSyncQueryColumns.OperatorName && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                lstSql.Add("b.efullname LIKE @OperatorName");
                Db.AddParameter("@OperatorName", string.Format("%{0}%", query.SearchText));
            }
            if (query.SearchField == OperatorSyncQueryColumns.Department && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                // The department search matches the joined department's name, c.dfullname. The
                // employee's own Department column holds the key used in the join.
                lstSql.Add("c.dfullname LIKE @Department");
                Db.AddParameter("@Department", string.Format("%{0}%", query.SearchText));
            }
            if (query.SearchField == OperatorSyncQueryColumns.Mobile && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                lstSql.Add("b.Tel LIKE @Mobile");
                Db.AddParameter("@Mobile", string.Format("%{0}%", query.SearchText));
            }
            if (query.SearchField == OperatorSyncQueryColumns.Email && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                lstSql.Add("b.EMail LIKE @Email");
                Db.AddParameter("@Email", string.Format("%{0}%", query.SearchText));
            }
            if (query.SearchField == OperatorSyncQueryColumns.Address && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                lstSql.Add("b.[Address] LIKE @Address");
                Db.AddParameter("@Address", string.Format("%{0}%", query.SearchText));
            }
            if (query.SearchField == OperatorSyncQueryColumns.Remark && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                lstSql.Add("b.ecomment LIKE @Remark");
                Db.AddParameter("@Remark", string.Format("%{0}%", query.SearchText));
            }
            // For example, SearchField Remark with text "vip" and UpFlag -1 gives "AND (b.ecomment
            // LIKE @Remark)", with @Remark set to "%vip%".
            if (lstSql.Count == 0)
            {
                return string.Empty;
            }
            return string.Format("AND ({0})", string.Join(" AND ", lstSql));
        }
        /// <summary>
        /// The leading semicolon lets WITH begin a new T-SQL statement. RowCount is the count of
        /// every loginuser row, cross-joined onto each filtered row, so it does not reflect the
        /// filter. Rows are numbered by etypeid, and isStop is cast to BIT so that IsStop has the
        /// same type as in the other variants.
        /// </summary>
        public override DataTable GetList(OperatorDbQueryModel queryParams)
        {
            var whereStr = BuildWhere(queryParams);

            var sql = string.Format(@";
                WITH Result AS ( SELECT * FROM ( SELECT COUNT(1) AS [RowCount] FROM dbo.loginuser ) A
                    CROSS JOIN ( SELECT ROW_NUMBER() OVER (ORDER BY b.etypeid) AS [ROWID],
                                    0 AS MuSelect,
                                    a.UpFlag,
                                    b.etypeid AS ErpID,
                                    b.eusercode AS OperatorCode,
                                    b.efullname AS OperatorName,
                                    a.[password],
                                    b.Department AS Dept_ErpID,
                                    c.dfullname AS Department,
                                    b.Tel AS Mobile,
                                    b.EMail AS Email,
                                    b.[Address],
                                    b.ecomment AS Remark,
                                    CAST(b.isStop AS BIT) AS IsStop
                                FROM    dbo.loginuser a
                                    INNER JOIN dbo.employee b ON a.etypeid=b.etypeid
                                    LEFT JOIN dbo.Department c ON b.Department=c.dtypeid 
                                WHERE   a.etypeid <> '00000' 
                                        AND b.etypeid<>'00000' 
                                        AND b.eusercode <> '' 
                                        AND b.deleted=0 
                                        {0}
                                ) B
                                --WHERE B.ROWID>(@PageNo-1)*@PageSize
                                --AND B.ROWID<=@PageNo*@PageSize
                            )
                SELECT * FROM Result", whereStr);

            return this.Db.ExecuteSQL(sql);
        }

        /// <summary>
        /// Uses the same index-based parameter names as BuildWhere, skipping blank IDs, then
        /// updates loginuser.UpFlag through the join on etypeid. Returns whatever
        /// ExecuteNonQuerySQL reports.
        /// </summary>
        public override int Update(List<string> erpIds, int upFlag)
        {
            var professionIds = new List<string>();
            for (var i = 0; i < erpIds.Count; i++)
            {
                if (!string.IsNullOrWhiteSpace(erpIds[i]))
                {
                    professionIds.Add("@ErpId" + i);
                    this.Db.AddParameter("@ErpId" + i, erpIds[i]);
                }
            }
            this.Db.AddParameter("@upFlag", upFlag);
            var sql = string.Format(@"UPDATE dbo.loginuser SET UpFlag=@upFlag FROM dbo.loginuser  INNER JOIN dbo.employee emp ON emp.etypeid=loginuser.etypeid WHERE emp.etypeid<>'00000' AND emp.etypeid IN({0})", string.Join(",", professionIds));
            return this.Db.ExecuteNonQuerySQL(sql);
        }

        /// <summary>
        /// No version is read for this variant; the result is always an empty string.
        /// </summary>
        public override string GetDbVersion()
        {
            return string.Empty;
        }
    }
}
