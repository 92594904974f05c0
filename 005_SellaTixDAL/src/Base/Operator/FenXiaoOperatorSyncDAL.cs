/*
 * Reads and updates operator login accounts for the "FenXiao" database variant by joining
 * loginuser to employee and Department. GetList first calls BuildWhere, which turns the query
 * model into an AND-joined SQL fragment and registers each value as a parameter on the shared Db
 * object. Because the fragment and its parameters both live on Db, they must be built before
 * ExecuteSQL runs. Update sets a sync flag on a set of employees chosen by Eid, using the same
 * numbered-parameter scheme. Columns are aliased to the shared names ErpID, OperatorCode,
 * Department and so on, which the other OperatorSyncDAL variants also return.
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
    /// Registered with StructureMap under the key "FenXiao", so the container returns this class
    /// when that variant of the OperatorSyncDAL family is requested.
    /// </summary>
    [Pluggable("FenXiao")]
    public class FenXiaoOperatorSyncDAL : OperatorSyncDAL
    {
        /// <summary>
        /// Returns either an empty string or a fragment starting with "AND (", because GetList
        /// appends it after its fixed WHERE conditions. Every user value goes through
        /// Db.AddParameter rather than into the SQL text.
        /// </summary>
        private string BuildWhere(OperatorDbQueryModel query)
        {
            var lstSql = new List<string>();

            if (query.ErpIds != null && query.ErpIds.Count > 0)
            {
                // Parameter names keep the original list index, so blank entries leave gaps. For
                // ["E1", " ", "E3"] the clause becomes "b.Eid IN (@ErpId0,@ErpId2)".
                var erpIds = new List<string>();
                for (var i = 0; i < query.ErpIds.Count; i++)
                {
                    if (!string.IsNullOrWhiteSpace(query.ErpIds[i]))
                    {
                        erpIds.Add("@ErpId" + i);
                        Db.AddParameter("@ErpId" + i, query.ErpIds[i]);
                    }
                }
                // If every ID is blank, no IN clause is added, so the ID filter is dropped
                // entirely.
                if (erpIds.Count > 0)
                {
                    lstSql.Add(string.Format("b.Eid IN ({0})", string.Join(",", erpIds)));
                }
            }

            // An UpFlag of -1 means no filter on the sync flag; any other value must equal
            // loginuser.WdSyncFlag.
            if (query.UpFlag != -1)
            {
                lstSql.Add("a.WdSyncFlag=@UpFlag");
                Db.AddParameter("@UpFlag", query.UpFlag);
            }
            // Each of the three free-text strings matches name or user code as a substring. When
            // several are set, their clauses are all ANDed together.
            if (!string.IsNullOrEmpty(query.TCSearchStr))
            {
                lstSql.Add(" (b.FullName LIKE @TCSearchStr OR b.UserCode LIKE @TCSearchStr) ");
                Db.AddParameter("@TCSearchStr", string.Format("%{0}%", query.TCSearchStr));
            }
            if (!string.IsNullOrEmpty(query.SearchStr))
            {
                lstSql.Add(" (b.FullName LIKE @SearchStr OR b.UserCode LIKE @SearchStr) ");
                Db.AddParameter("@SearchStr", string.Format("%{0}%", query.SearchStr));
            }
            if (!string.IsNullOrEmpty(query.ExactSearchStr))
            {
                lstSql.Add(" (b.FullName LIKE @ExactSearchStr OR b.UserCode LIKE @ExactSearchStr) ");
                Db.AddParameter("@ExactSearchStr", string.Format("%{0}%", query.ExactSearchStr));
            }
            // SearchField holds a single column choice, so at most one of the following per-field
            // blocks adds a clause, and only when SearchText is not blank.
            if (query.SearchField == OperatorSyncQueryColumns.OperatorCode && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                lstSql.Add("b.UserCode LIKE @OperatorCode");
                Db.AddParameter("@OperatorCode", string.Format("%{0}%", query.SearchText));
            }
            if (query.SearchField == OperatorSyncQueryColumns.OperatorName && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                lstSql.Add("b.FullName LIKE @OperatorName");
                Db.AddParameter("@OperatorName", string.Format("%{0}%", query.SearchText));
            }
            if (query.SearchField == OperatorSyncQueryColumns.Department && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                lstSql.Add("b.Department LIKE @Department");
                Db.AddParameter("@Department", string.Format("%{0}%", query.SearchText));
            }
            if (query.SearchField == OperatorSyncQueryColumns.Mobile && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                lstSql.Add("b.Mob LIKE @Mobile");
                Db.AddParameter("@Mobile", string.Format("%{0}%", query.SearchText));
            }
            if (query.SearchField == OperatorSyncQueryColumns.Email && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                lstSql.Add("b.Mail LIKE @Email");
                Db.AddParameter("@Email", string.Format("%{0}%", query.SearchText));                
            }
            if (query.SearchField == OperatorSyncQueryColumns.Address && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                lstSql.Add("b.[Address] LIKE @Address");
                Db.AddParameter("@Address", string.Format("%{0}%", query.SearchText));
            }
            if (query.SearchField == OperatorSyncQueryColumns.Remark && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                lstSql.Add("b.Comment LIKE @Remark");
                Db.AddParameter("@Remark", string.Format("%{0}%", query.SearchText));
            }
            // With no conditions, nothing is appended. For example, UpFlag 1 with SearchField
            // Mobile and text "138" gives "AND (a.WdSyncFlag=@UpFlag AND b.Mob LIKE @Mobile)",
            // with @Mobile set to "%138%".
            if (lstSql.Count == 0)
            {
                return string.Empty;
            }
            return string.Format("AND ({0})", string.Join(" AND ", lstSql));
        }
        /// <summary>
        /// The filter is built first so that its parameters are on Db when the query runs. The
        /// leading semicolon lets the WITH clause start a fresh T-SQL statement. Every row carries
        /// RowCount, which counts all loginuser rows regardless of the filter, along with a row
        /// number ordered by Eid and a constant MuSelect of 0. Because b.deleted=0 is required,
        /// IsStop is 0 on every returned row.
        /// </summary>
        public override DataTable GetList(OperatorDbQueryModel queryParams)
        {
            var whereStr = BuildWhere(queryParams);

            var sql = string.Format(@";
                        WITH Result AS (SELECT * FROM ( SELECT COUNT(1) AS [RowCount] FROM dbo.loginuser ) A
                            CROSS JOIN (SELECT ROW_NUMBER() OVER (ORDER BY b.Eid) AS [ROWID],
                                             0 AS MuSelect,
                                            a.WdSyncFlag AS UpFlag,
                                            b.Eid AS ErpID,
                                            b.UserCode AS OperatorCode,
                                            b.FullName AS OperatorName,
                                            a.[password],
                                            c.rec AS Dept_ErpID,
                                            b.Department,
                                            b.Mob AS Mobile,
                                            b.Mail AS Email,
                                            b.[Address],
                                            b.Comment AS Remark,
                                            b.deleted AS IsStop
                                        FROM    dbo.loginuser a
                                            JOIN dbo.employee b ON a.etypeid=b.typeid
                                            LEFT JOIN dbo.Department c ON c.typeid=b.DtypeID
                                        WHERE   a.etypeid <> '00000' 
                                                AND a.etypeid<>'00001' 
                                                AND b.typeid<>'00000' 
                                                AND b.typeid<>'00001' 
                                                AND b.UserCode <> '' 
                                                AND b.deleted=0 
                                                {0}
                                        ) B
                                        --WHERE B.ROWID>(@PageNo-1)*@PageSize
                                        --AND B.ROWID<=@PageNo*@PageSize
                                    )
                        SELECT * FROM Result", whereStr);

            return this.Db.ExecuteSQL(sql);
        }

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
            var sql = string.Format(@"UPDATE loginuser SET WdSyncFlag=@upFlag FROM loginuser INNER JOIN employee emp ON emp.typeId = loginuser.etypeid WHERE emp.typeid<>'00000' AND emp.Eid IN({0})", string.Join(",", professionIds));
            return this.Db.ExecuteNonQuerySQL(sql);
        }

        /// <summary>
        /// This variant reports no database version and returns an empty string.
        /// </summary>
        public override string GetDbVersion()
        {
            return string.Empty;
        }
    }
}
