/*
 * Lists operator accounts for the edition keyed "ValviLixNet" by joining LoginUser to Employee on
 * EtypeId = TypeId, with Department LEFT JOINed, and sets the login flag. BuildWhere returns a
 * parameterised "AND (...)" fragment, and GetList splices it into a fixed SELECT. Every search
 * field, including mobile, email, address and remark, maps to a real Employee column, and IsStop
 * and IsEncrypt are returned too. Update selects rows by the same employee Rec that GetList
 * returns as ErpID. GetDbVersion returns an empty string.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SellaTix.Model.Base.Operator;
using StructureMap;

namespace SellaTix.DAL.Base.Operator
{
    /// <summary>
    /// Data access for the "ValviLixNet" edition. Identity and contact columns come from Employee
    /// (b), and the sync flag and password come from LoginUser (a).
    /// </summary>
    [Pluggable("ValviLixNet")]
    public class ValviLixNetOperatorSyncDAL : OperatorSyncDAL
    {
        /// <summary>
        /// 根据查询条件拼接SQL
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        private string BuildWhere(OperatorDbQueryModel query)
        {
            // Conditions are joined with AND, so every filter that is set must hold at once.
            List<string> conditions = new List<string>();
            // ERPID
            if (query.ErpIds != null && query.ErpIds.Count > 0)
            {
                List<string> erpIdList = new List<string>();
                // Placeholder names follow the list index, so blanks leave gaps. ["4", " ", "6"]
                // yields two parameters, @ErpId0 and @ErpId2.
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
                    // IDs are matched against Employee.Rec, the value GetList returns as ErpID.
                    // IDs read from a list can therefore be passed straight back here or to
                    // Update.
                    conditions.Add(string.Format("b.Rec IN ({0})", string.Join(",", erpIdList)));
                }
            }
            // 更新标记
            if (query.UpFlag != -1)
            {
                // -1 means no flag filter. The flag is still read from the login row, not the
                // employee.
                conditions.Add("a.UpFlag=@UpFlag");
                Db.AddParameter("@UpFlag", query.UpFlag);
            }
            // 单据查询条件
            if (!string.IsNullOrEmpty(query.TCSearchStr))
            {
                // Free-text values are wrapped as %text% and tested against the employee's name
                // and code. "wu" matches any FullName or UserCode containing "wu".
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
                // Department is LEFT JOINed, so employees without one have a NULL name and never
                // match this search.
                conditions.Add("c.FullName LIKE @Department");
                Db.AddParameter("@Department", string.Format("%{0}%", query.SearchText));
            }
            if (query.SearchField == Model.Enumeration.OperatorSyncQueryColumns.Mobile && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                // Mobile, Email, Address and Remark search the employee's Tel, Email, Address and
                // Comment, the same columns GetList returns under those names.
                conditions.Add("b.Tel LIKE @Mobile");
                Db.AddParameter("@Mobile", string.Format("%{0}%", query.SearchText));
            }
            if (query.SearchField == Model.Enumeration.OperatorSyncQueryColumns.Email && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                conditions.Add("b.Email LIKE @Email");
                Db.AddParameter("@Email", string.Format("%{0}%", query.SearchText));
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

            // Example: an Email search for "x.com" gives "AND (b.Email LIKE @Email)" with @Email
            // set to "%x.com%". With no filters the result is empty and only the fixed WHERE
            // applies.
            return string.Format("AND ({0})", string.Join(" AND ", conditions));
        }

        public override DataTable GetList(OperatorDbQueryModel queryParams)
        {
            string whereClase = BuildWhere(queryParams);           

            // ROWID numbers the filtered rows by b.Rec, while RowCount counts all of LoginUser,
            // including rows the joins and filters drop. CAST(b.stop AS BIT) turns any nonzero
            // stop value into 1. Only employees with Deleted = 0 and a nonempty UserCode are
            // listed.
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
                                            b.Email ,
                                            b.[Address],
                                            b.Comment AS Remark,
                                            CAST(b.stop AS BIT) AS IsStop,
                                            a.IsEncrypt
                                        FROM    dbo.LoginUser a
                                            INNER JOIN dbo.Employee b ON a.EtypeId=b.TypeId
                                            LEFT JOIN dbo.Department AS c ON b.Dtypeid = c.TypeId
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
            for (var i = 0; i < erpIds.Count; i++)
            {
                if (!string.IsNullOrWhiteSpace(erpIds[i]))
                {
                    erpIdList.Add("@ErpId" + i);
                    Db.AddParameter("@ErpId" + i, erpIds[i]);
                }
            }
            // The UPDATE joins Employee so the filter can use emp.Rec, the ErpID from GetList,
            // while only LoginUser.UpFlag is changed. erpIds must not be null.
            Db.AddParameter("@upFlag", upFlag);
            //必须限制SELECT A.etypeId FROM LoginUser AS A 关联出来的记录是单条，否则UPDATE源ORG-32576
            var sql = string.Format(@"UPDATE LoginUser SET LoginUser.UpFlag=@upFlag FROM LoginUser INNER JOIN Employee emp ON emp.TypeId=LoginUser.EtypeId WHERE emp.TypeId<>'00000' AND emp.Rec IN({0})"
                    , string.Join(",", erpIdList));

            return Db.ExecuteNonQuerySQL(sql);
        }

        public override string GetDbVersion()
        {
            // This edition reports no version, so callers get an empty string.
            return string.Empty;
        }
    }
}
