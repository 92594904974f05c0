/*
 * Lists operator accounts for the edition keyed "ValviLixS" and sets their login flag, with the
 * same shape as the other operator DAL classes here. BuildWhere returns a parameterised "AND
 * (...)" fragment, and GetList splices it into a SELECT over LoginUser, Employee, Department and
 * Branch. Unlike ValviLixNet, the ID filter matches Employee.TypeId instead of Rec when IsMsgApi
 * is set. GetDbVersion reads the DBVERSION entry from SysData instead of returning an empty
 * string.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SellaTix.Model.Base.Operator;
using StructureMap;

namespace SellaTix.DAL.Base.Operator
{
    /// <summary>
    /// Data access for the "ValviLixS" edition. It is like ValviLixNet but keeps only employees
    /// whose branch type is 1 or 7, and it has no email column.
    /// </summary>
    [Pluggable("ValviLixS")]
    public class ValviLixSOperatorSyncDAL : OperatorSyncDAL
    {
        /// <summary>
        /// 根据查询条件拼接SQL
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        private string BuildWhere(OperatorDbQueryModel query)
        {
            // Conditions are joined with AND, so all filters that are set must hold together.
            List<string> conditions = new List<string>();
            // ERPID
            if (query.ErpIds != null && query.ErpIds.Count > 0)
            {
                List<string> erpIdList = new List<string>();
                // Placeholders use the list index, so blank IDs leave gaps. ["2", "", "5"] gives
                // @ErpId0 and @ErpId2 and no @ErpId1.
                for (var i = 0; i < query.ErpIds.Count; i++)
                {
                    if (!string.IsNullOrWhiteSpace(query.ErpIds[i]))
                    {
                        erpIdList.Add("@ErpId" + i);
                        Db.AddParameter("@ErpId" + i, query.ErpIds[i]);
                    }
                }
                if (erpIdList.Count > 0)
                {
                    // With IsMsgApi true, IDs are compared with b.TypeId, otherwise with b.rec.
                    // ["5"] gives "b.TypeId IN (@ErpId0)" or "b.rec IN (@ErpId0)". Update always
                    // matches on emp.Rec.
                    conditions.Add(string.Format("{0} IN ({1})", query.IsMsgApi ? "b.TypeId" : "b.rec", string.Join(",", erpIdList)));
                }
            }
            // 更新标记
            if (query.UpFlag != -1)
            {
                // -1 disables the flag filter. Any other value, 0 included, must match a.UpFlag
                // exactly.
                conditions.Add("a.UpFlag=@UpFlag");
                Db.AddParameter("@UpFlag", query.UpFlag);
            }
            // 单据查询条件
            if (!string.IsNullOrEmpty(query.TCSearchStr))
            {
                // Each free-text value is wrapped as %text% and matched against the employee's
                // FullName or UserCode.
                conditions.Add(" (b.FullName LIKE @TCSearchStr OR b.UserCode LIKE @TCSearchStr) ");
                Db.AddParameter("@TCSearchStr", string.Format("%{0}%", query.TCSearchStr));
            }
            if (!string.IsNullOrEmpty(query.SearchStr))
            {
                conditions.Add(" (b.FullName LIKE @SearchStr OR b.UserCode LIKE @SearchStr) ");
                Db.AddParameter("@SearchStr", string.Format("%{0}%", query.SearchStr));
            }
            if (!string.IsNullOrEmpty(query.ExactSearchStr))
            {
                conditions.Add(" (b.FullName LIKE @ExactSearchStr OR b.UserCode LIKE @ExactSearchStr) ");
                Db.AddParameter("@ExactSearchStr", string.Format("%{0}%", query.ExactSearchStr));
            }
            // 查询条件
            if (query.SearchField == Model.Enumeration.OperatorSyncQueryColumns.OperatorCode && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                conditions.Add("b.UserCode LIKE @OperatorCode");
                Db.AddParameter("@OperatorCode", string.Format("%{0}%", query.SearchText));
            }
            if (query.SearchField == Model.Enumeration.OperatorSyncQueryColumns.OperatorName && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                conditions.Add("b.FullName LIKE @OperatorName");
                Db.AddParameter("@OperatorName", string.Format("%{0}%", query.SearchText));
            }
            if (query.SearchField == Model.Enumeration.OperatorSyncQueryColumns.Department && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                // Department is LEFT JOINed, so a NULL department name never satisfies this LIKE.
                conditions.Add("c.FullName LIKE @Department");
                Db.AddParameter("@Department", string.Format("%{0}%", query.SearchText));
            }
            if (query.SearchField == Model.Enumeration.OperatorSyncQueryColumns.Mobile && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                conditions.Add("b.Tel LIKE @Mobile");
                Db.AddParameter("@Mobile", string.Format("%{0}%", query.SearchText));
            }
            // 1=2 is never true, so choosing Email with non-blank text returns an empty list
            // instead of ignoring the filter.
            if (query.SearchField == Model.Enumeration.OperatorSyncQueryColumns.Email && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                // 此平台的员工记录表不含Email字段
                conditions.Add("1=2");
            }
            if (query.SearchField == Model.Enumeration.OperatorSyncQueryColumns.Address && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                conditions.Add("b.[Address] LIKE @Address");
                Db.AddParameter("@Address", string.Format("%{0}%", query.SearchText));
            }
            if (query.SearchField == Model.Enumeration.OperatorSyncQueryColumns.Remark && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                conditions.Add("b.Comment LIKE @Remark");
                Db.AddParameter("@Remark", string.Format("%{0}%", query.SearchText));
            }

            if (conditions.Count == 0)
            {
                return string.Empty;
            }

            // Example: UpFlag 0 and a Mobile search "138" give "AND (a.UpFlag=@UpFlag AND b.Tel
            // LIKE @Mobile)" with @Mobile set to "%138%".
            return string.Format("AND ({0})", string.Join(" AND ", conditions));
        }

        public override DataTable GetList(OperatorDbQueryModel queryParams)
        {
            string whereClase = BuildWhere(queryParams);

            // The Branch INNER JOIN also drops employees whose BranchId has no Branch row. ROWID
            // and the filter fragment apply after it, while RowCount counts every LoginUser row.
            // Email is always an empty string, and IsStop is 1 for any nonzero stop value.
            string sql = string.Format(@";
                        WITH Result AS ( SELECT * FROM ( SELECT COUNT(1) AS [RowCount] FROM dbo.LoginUser ) A
                            CROSS JOIN ( SELECT ROW_NUMBER() OVER (ORDER BY b.Rec) AS [ROWID],
                                            0 AS MuSelect,
                                            a.UpFlag,
                                            b.Rec AS ErpID,
                                            b.UserCode AS OperatorCode,
                                            b.FullName AS OperatorName,
                                            a.[Password],
                                            c.Rec AS Dept_ErpID,
                                            c.FullName AS Department,
                                            b.Tel AS Mobile,
                                            '' AS Email ,
                                            b.[Address],
                                            b.Comment AS Remark,
                                            CAST(b.stop AS BIT) AS IsStop,
                                            a.IsEncrypt
                                        FROM    dbo.LoginUser a
                                            INNER JOIN dbo.Employee b ON a.EtypeId=b.TypeId
                                            LEFT JOIN dbo.Department AS c ON b.Dtypeid = c.TypeId
                                            INNER JOIN dbo.Branch d ON b.BranchId=d.BranchID AND d.BranchType IN(1,7)
                                        WHERE   a.EtypeId <> '00000' 
                                                AND b.TypeId<>'00000' 
                                                AND b.UserCode <> '' 
                                                AND b.Deleted = 0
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
            // Update has no Branch join and always matches emp.Rec, so it can flag employees that
            // GetList would not list.
            Db.AddParameter("@upFlag", upFlag);
            //必须限制SELECT A.etypeId FROM LoginUser AS A 关联出来的记录是单条，否则UPDATE源ORG-32576
            var sql = string.Format(@"UPDATE LoginUser SET LoginUser.UpFlag=@upFlag FROM LoginUser INNER JOIN Employee emp ON emp.TypeId=LoginUser.EtypeId WHERE emp.TypeId<>'00000' AND emp.Rec IN({0})"
                    , string.Join(",", erpIdList));

            return Db.ExecuteNonQuerySQL(sql);
        }

        public override string GetDbVersion()
        {
            // The parameter name matches the @SubName placeholder in the SELECT, so the lookup key
            // is "DBVERSION".
            Db.AddParameter("@SubName", "DBVERSION");
            var sql = "SELECT SubValue FROM dbo.SysData WHERE SubName = @SubName";

            // Index 0 of the ExecuteFirstRowSQL result is read. The ?. operator yields null when
            // that value is null, instead of calling ToString on it.
            return Db.ExecuteFirstRowSQL(sql)[0]?.ToString();
        }
    }
}
