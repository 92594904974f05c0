/*
 * Lists operator accounts for the edition keyed "CaiMao", whose T_GBL_LoginUser table may or may
 * not carry a UserCode column, and sets their UpFlag. GetList first asks the catalog whether that
 * column exists. It then builds the filter fragment with BuildWhere and, when the column is
 * absent, points code lookups at an INNER JOINed Employee row (alias e) instead. Update works on
 * the login table alone, and GetDbVersion returns an empty string.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SellaTix.Model.Base.Operator;
using StructureMap;

namespace SellaTix.DAL.Base.Operator
{
    /// <summary>
    /// The Pluggable key "CaiMao" is the name under which StructureMap can pick this
    /// implementation.
    /// </summary>
    [Pluggable("CaiMao")]
    public class CaiMaoOperatorSyncDAL : OperatorSyncDAL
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
                // Placeholders are named by list index, so blank entries leave gaps. ["3", "",
                // "8"] yields "a.Rec IN (@ErpId0,@ErpId2)".
                for (var i = 0; i < query.ErpIds.Count; i++)
                {
                    if (!string.IsNullOrWhiteSpace(query.ErpIds[i]))
                    {
                        erpIdList.Add("@ErpId" + i);
                        Db.AddParameter("@ErpId" + i, query.ErpIds[i]);
                    }
                }
                // When every ID is blank, no IN clause is added and the ID filter disappears.
                if (erpIdList.Count > 0)
                {
                    conditions.Add(string.Format("a.Rec IN ({0})", string.Join(",", erpIdList)));
                }
            }
            // 更新标记
            if (query.UpFlag != -1)
            {
                // -1 disables the flag filter. Any other value, 0 included, must match exactly.
                conditions.Add("a.UpFlag=@UpFlag");
                Db.AddParameter("@UpFlag", query.UpFlag);
            }
            // 单据查询条件
            if (!string.IsNullOrEmpty(query.TCSearchStr))
            {
                // These three free-text filters match the name and code on the login row (alias a).
                conditions.Add(" (a.FullName LIKE @TCSearchStr OR a.UserCode LIKE @TCSearchStr) ");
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
                // SearchField picks the single column that SearchText is tested against, wrapped
                // as %text%. Blank or whitespace SearchText adds no condition for any field.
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
                // c is the LEFT JOINed Department. A NULL department name never satisfies LIKE, so
                // operators without a department drop out of this search.
                conditions.Add("c.FullName LIKE @Department");
                Db.AddParameter("@Department", string.Format("%{0}%", query.SearchText));
            }
            // Mobile, Email, Address and Remark have no column here. 1=2 is never true, so
            // choosing one of them with non-blank text empties the result.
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

            // Example: UpFlag 1 and OperatorCode search "A0" give "AND (a.UpFlag=@UpFlag AND
            // a.UserCode LIKE @OperatorCode)". GetList appends this after its fixed conditions.
            return string.Format("AND ({0})", string.Join(" AND ", conditions));
        }

        public override DataTable GetList(OperatorDbQueryModel queryParams)
        {
            // The catalog query yields 1 when a column named UserCode is found on an object named
            // T_GBL_LoginUser, and 0 otherwise. Only 1 counts as present.
            bool existsUserCode = Db.ExecuteIntSQL("IF EXISTS (SELECT a.name FROM sys.columns a INNER JOIN sys.objects b ON a.object_id=b.object_id WHERE b.name='T_GBL_LoginUser' AND a.name='UserCode') SELECT 1 ELSE SELECT 0") == 1;

            // This must run before ExecuteSQL, because it registers the parameters the filter text
            // uses. Without a UserCode column on the login row, the code filters test the employee's.
            string whereClase = BuildWhere(queryParams);
            // Example: "a.UserCode LIKE @OperatorCode" becomes "e.UserCode LIKE @OperatorCode".
            // Parameter names are not touched, so the parameters BuildWhere added still line up.
            if (!existsUserCode) whereClase = whereClase.Replace("a.UserCode", "e.UserCode");

            // The WHERE tests UserCode on the same row the code is read from. RowCount is the
            // unfiltered table total.
            string sql = string.Format(@";
                        WITH Result AS (SELECT * FROM ( SELECT COUNT(1) AS [RowCount] FROM dbo.T_GBL_LoginUser ) A
                            CROSS JOIN (SELECT ROW_NUMBER() OVER (ORDER BY a.Rec) AS [ROWID],
                                            0 AS MuSelect,
                                            a.UpFlag AS UpFlag,
                                            a.Rec AS ErpID,
                                            " + (existsUserCode ? "a" : "e") + @".UserCode AS OperatorCode,
                                            " + (existsUserCode ? "a" : "e") + @".FullName AS OperatorName,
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
                                            " + (existsUserCode ? string.Empty : "INNER JOIN dbo.Employee AS e ON e.typeid=a.etypeid") + @"
                                        WHERE   a.etypeid <> '00000' 
                                                AND a.etypeid<>'00001' 
                                                AND " + (existsUserCode ? "a" : "e") + @".UserCode <> '' 
                                                " + whereClase + @"
                                        ) B
                                        --WHERE B.ROWID>(@PageNo-1)*@PageSize
                                        --AND B.ROWID<=@PageNo*@PageSize
                                    )
                        SELECT * FROM Result");

            // When the Employee join is used, it is an INNER JOIN. Login rows with no employee of
            // that typeid are then absent from the table, while RowCount still counts them.
            return Db.ExecuteSQL(sql);
        }

        public override int Update(List<string> erpIds, int upFlag)
        {
            List<string> erpIdList = new List<string>();
            // erpIds must not be null. Blank entries are skipped with index-based names, as in
            // BuildWhere.
            for (var i = 0; i < erpIds.Count; i++)
            {
                if (!string.IsNullOrWhiteSpace(erpIds[i]))
                {
                    erpIdList.Add("@ErpId" + i);
                    Db.AddParameter("@ErpId" + i, erpIds[i]);
                }
            }
            Db.AddParameter("@upFlag", upFlag);
            // This never joins Employee, so it filters on the login table's own Rec and etypeid
            // whether or not UserCode exists.
            var sql = string.Format(@"UPDATE T_GBL_LoginUser SET UpFlag=@upFlag FROM T_GBL_LoginUser WHERE etypeid<>'00000' AND etypeid<>'00001' AND Rec IN({0})"
                    , string.Join(",", erpIdList));

            return Db.ExecuteNonQuerySQL(sql);
        }

        public override string GetDbVersion()
        {
            // No version is read for this edition, so callers get an empty string.
            return string.Empty;
        }
    }
}
