/*
 * Lists operator accounts from T_GBL_LoginUser, joined to Department, for the edition keyed
 * "CaiMaoNet", and sets their UpFlag. GetList calls BuildWhere, which turns the query model into
 * one "AND (...)" fragment and pairs every placeholder it writes with an AddParameter call of the
 * same name. GetList then splices that fragment into a fixed SELECT. Mobile, email, address and
 * remark are returned as empty strings, and GetDbVersion returns an empty string.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SellaTix.Model.Base.Operator;
using StructureMap;

namespace SellaTix.DAL.Base.Operator
{
    /// <summary>
    /// The Pluggable key "CaiMaoNet" is the name under which StructureMap can pick this
    /// OperatorSyncDAL implementation.
    /// </summary>
    [Pluggable("CaiMaoNet")]
    public class CaiMaoNetOperatorSyncDAL : OperatorSyncDAL
    {
        /// <summary>
        /// 根据查询条件拼接SQL
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        private string BuildWhere(OperatorDbQueryModel query)
        {
            List<string> conditions = new List<string>();
            // ERPID
            if (query.ErpIds != null && query.ErpIds.Count > 0)
            {
                List<string> erpIdList = new List<string>();
                // Placeholders are named by list index, not by a running count, so blank entries
                // leave gaps. For ["7", " ", "9"] the text becomes "a.Rec IN (@ErpId0,@ErpId2)"
                // and two parameters are added.
                for (var i = 0; i < query.ErpIds.Count; i++)
                {
                    if (!string.IsNullOrWhiteSpace(query.ErpIds[i]))
                    {
                        erpIdList.Add("@ErpId" + i);
                        Db.AddParameter("@ErpId" + i, query.ErpIds[i]);
                    }
                }
                // If every ID is blank, no IN clause is added at all, and the ID filter drops out.
                if (erpIdList.Count > 0)
                {
                    conditions.Add(string.Format("a.Rec IN ({0})", string.Join(",", erpIdList)));
                }
            }
            // 更新标记
            if (query.UpFlag != -1)
            {
                // An UpFlag of -1 means no flag filter. Any other value, 0 included, keeps only
                // rows with that flag.
                conditions.Add("a.UpFlag=@UpFlag");
                Db.AddParameter("@UpFlag", query.UpFlag);
            }
            // 单据查询条件
            if (!string.IsNullOrEmpty(query.TCSearchStr))
            {
                conditions.Add(" (a.FullName LIKE @TCSearchStr OR a.UserCode LIKE @TCSearchStr) ");
                // Each free-text value is wrapped as %text% and tested against both name and code.
                // "li" therefore matches any row whose FullName or UserCode contains "li".
                Db.AddParameter("@TCSearchStr", string.Format("%{0}%", query.TCSearchStr));
            }
            if (!string.IsNullOrEmpty(query.SearchStr))
            {
                conditions.Add(" (a.FullName LIKE @SearchStr OR a.UserCode LIKE @SearchStr) ");
                Db.AddParameter("@SearchStr", string.Format("%{0}%", query.SearchStr));
            }
            if (!string.IsNullOrEmpty(query.ExactSearchStr))
            {
                conditions.Add(" (a.FullName LIKE @ExactSearchStr OR a.UserCode LIKE @ExactSearchStr) ");
                Db.AddParameter("@ExactSearchStr", string.Format("%{0}%", query.ExactSearchStr));
            }
            // 查询条件
            if (query.SearchField == Model.Enumeration.OperatorSyncQueryColumns.OperatorCode && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                conditions.Add("a.UserCode LIKE @OperatorCode");
                Db.AddParameter("@OperatorCode", string.Format("%{0}%", query.SearchText));
            }
            if (query.SearchField == Model.Enumeration.OperatorSyncQueryColumns.OperatorName && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                conditions.Add("a.FullName LIKE @OperatorName");
                Db.AddParameter("@OperatorName", string.Format("%{0}%", query.SearchText));
            }
            if (query.SearchField == Model.Enumeration.OperatorSyncQueryColumns.Department && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                // Alias c is the LEFT JOINed Department row. Operators without a department have
                // NULL here and never match a department search.
                conditions.Add("c.FullName LIKE @Department");
                Db.AddParameter("@Department", string.Format("%{0}%", query.SearchText));
            }
            // This table has no column for Mobile, Email, Address or Remark. The constant-false
            // 1=2 makes such a search return no rows instead of ignoring the filter.
            if (query.SearchField == Model.Enumeration.OperatorSyncQueryColumns.Mobile && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                // 目前平台暂无，没有此字段
                conditions.Add("1=2");
            }
            if (query.SearchField == Model.Enumeration.OperatorSyncQueryColumns.Email && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                // 目前平台暂无，没有此字段
                conditions.Add("1=2");
            }
            if (query.SearchField == Model.Enumeration.OperatorSyncQueryColumns.Address && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                // 目前平台暂无，没有此字段
                conditions.Add("1=2");
            }
            if (query.SearchField == Model.Enumeration.OperatorSyncQueryColumns.Remark && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                // 目前平台暂无，没有此字段
                conditions.Add("1=2");
            }

            if (conditions.Count == 0)
            {
                return string.Empty;
            }

            // Example: UpFlag 0 with SearchStr "li" gives "AND (a.UpFlag=@UpFlag AND  (a.FullName
            // LIKE @SearchStr OR a.UserCode LIKE @SearchStr) )". The leading AND lets GetList
            // append it directly to its fixed WHERE.
            return string.Format("AND ({0})", string.Join(" AND ", conditions));
        }

        public override DataTable GetList(OperatorDbQueryModel queryParams)
        {
            string whereClase = BuildWhere(queryParams);           

            // RowCount counts every T_GBL_LoginUser row with no filter, and the CROSS JOIN repeats
            // that number on each result row. ROWID numbers only the filtered rows, ordered by Rec
            // and starting at 1. Rows with etypeid '00000' or '00001', or with an empty UserCode,
            // are never listed.
            string sql = string.Format(@";
                        WITH Result AS (SELECT * FROM ( SELECT COUNT(1) AS [RowCount] FROM dbo.T_GBL_LoginUser ) A
                            CROSS JOIN (SELECT ROW_NUMBER() OVER (ORDER BY a.Rec) AS [ROWID],
                                            0 AS MuSelect,
                                            a.UpFlag AS UpFlag,
                                            a.Rec AS ErpID,
                                            a.UserCode AS OperatorCode,
                                            a.FullName AS OperatorName,
                                            a.password,
                                            c.rec AS Dept_ErpID,
                                            c.FullName AS Department,
                                            '' AS Mobile,
                                            '' AS Email,
                                            '' AS Address,
                                            '' AS Remark,
                                            0 AS IsStop
                                        FROM    dbo.T_GBL_LoginUser a
                                            LEFT JOIN dbo.Department c ON a.DtypeId=c.typeid
                                        WHERE   a.etypeid <> '00000' 
                                                AND a.etypeid<>'00001' 
                                                AND a.UserCode <> '' 
                                                {0}
                                        ) B
                                        --WHERE B.ROWID>(@PageNo-1)*@PageSize
                                        --AND B.ROWID<=@PageNo*@PageSize
                                    )
                        SELECT * FROM Result", whereClase);

            return Db.ExecuteSQL(sql);
        }

        public override int Update(List<string> erpIds, int upFlag)
        {
            List<string> erpIdList = new List<string>();
            // erpIds is read without a null check, so a null list throws here. Blank entries are
            // skipped with the same index-based names as in BuildWhere.
            for (var i = 0; i < erpIds.Count; i++)
            {
                if (!string.IsNullOrWhiteSpace(erpIds[i]))
                {
                    erpIdList.Add("@ErpId" + i);
                    Db.AddParameter("@ErpId" + i, erpIds[i]);
                }
            }
            Db.AddParameter("@upFlag", upFlag);
            // The same etypeid exclusions as GetList apply, so those rows keep their flag even
            // when their Rec is listed.
            var sql = string.Format(@"UPDATE T_GBL_LoginUser SET UpFlag=@upFlag FROM T_GBL_LoginUser WHERE etypeid<>'00000' AND etypeid<>'00001' AND Rec IN({0})"
                    , string.Join(",", erpIdList));

            return Db.ExecuteNonQuerySQL(sql);
        }

        public override string GetDbVersion()
        {
            // This edition reports no version, so callers get an empty string rather than null.
            return string.Empty;
        }
    }
}
