/*
 * Reads employee rows from an edition-specific dbo.employee table for synchronisation and writes
 * an UpFlag value back onto chosen rows, with the concrete class chosen by its StructureMap
 * Pluggable name. GetList first calls the private BuildWhere, which both returns an extra AND
 * clause and binds that clause's parameters on the inherited Db, so the two must run in that order
 * on the same Db before the query executes. Update marks rows by key with one UPDATE statement,
 * and GetDbVersion returns an empty string in both editions shown. The QianFang class keys
 * employees on REC and joins departments on Rec; the LorveVia class uses etypeid and joins on
 * dtypeid.
 */
namespace SellaTix.DAL.Base.Emp
{
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using SellaTix.Model.Base.Emp;
    using SellaTix.Model.Enumeration;
    using StructureMap;

    /// <summary>
    /// 员工档案数据同步 数据层接口
    /// </summary>
    [PluginFamily]
    public abstract class EmpSyncDAL : DALParent
    {
        /// <summary>
        /// 获取查询列表数据
        /// </summary>
        /// <param name="queryParams">The query params.</param>
        /// <returns></returns>
        public abstract DataTable GetList(EmpSyncDbQueryModel queryParams);

        /// <summary>
        /// 更新关联状态
        /// </summary>
        /// <param name="erpIds">ERP Ids</param>
        /// <param name="upFlag">更新成功状态</param>
        /// <returns></returns>
        public abstract int Update(List<string> erpIds, int upFlag);

        /// <summary>
        /// 获取数据库版本号
        /// </summary>
        /// <returns></returns>
        public abstract string GetDbVersion();
    }

    /// <summary>
    /// 茜坊 员工档案数据同步 数据层接口
    /// </summary>
    [Pluggable("QianFang")]
    public class QianFangEmpSyncDAL : EmpSyncDAL
    {
        #region 查询条件
        /// <summary>
        /// 生成条件
        /// </summary>
        /// <param name="query">查询条件</param>
        /// <returns></returns>
        private string BuildWhere(EmpSyncDbQueryModel query)
        {
            // Collects independent conditions that are later joined with AND. Each condition that
            // uses a value binds its own named parameter on Db as it is added. query must not be
            // null, since its properties are read directly.
            var result = new List<string>();

            // A null or empty ErpIds list adds no key filter. Blank entries are skipped and names
            // use the list index; e.g. "5", "", "8" gives a.REC IN (@ErpId0,@ErpId2).
            if (query.ErpIds != null && query.ErpIds.Count > 0)
            {
                var list = new List<string>();
                for (var i = 0; i < query.ErpIds.Count; i++)
                {
                    if (string.IsNullOrWhiteSpace(query.ErpIds[i])) continue;
                    list.Add("@ErpId" + i);
                    this.Db.AddParameter("@ErpId" + i, query.ErpIds[i]);
                }
                if (list.Count > 0)
                {
                    result.Add(string.Format("a.REC IN ({0})", string.Join(",", list)));
                }
            }
            // -1 means no UpFlag filter; any other value, including 0, is matched exactly.
            if (query.UpFlag != -1)
            {
                result.Add("a.UpFlag=@UpFlag");
                this.Db.AddParameter("@UpFlag", query.UpFlag);
            }

            // Each search branch applies only when SearchField names that column and SearchText is
            // not blank. The text is wrapped in % for a substring match, so "13" becomes %13% and
            // also matches 013 or 2013; any % or _ typed by the user also acts as a wildcard.
            if (query.SearchField == EmpSyncQueryColumns.ClerkCode && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                result.Add("a.UserCode LIKE @ClerkCode");
                this.Db.AddParameter("@ClerkCode", string.Format("%{0}%", query.SearchText));
            }
            if (query.SearchField == EmpSyncQueryColumns.ClerkName && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                result.Add("a.FullName LIKE @ClerkName");
                this.Db.AddParameter("@ClerkName", string.Format("%{0}%", query.SearchText));
            }
            // The department name comes from the LEFT JOIN alias b. An employee with no matching
            // department has a null here and fails the LIKE, so it drops out of the search.
            if (query.SearchField == EmpSyncQueryColumns.Department && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                result.Add("b.Fullname LIKE @Department");
                this.Db.AddParameter("@Department", string.Format("%{0}%", query.SearchText));
            }
            if (query.SearchField == EmpSyncQueryColumns.Mobile && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                result.Add("a.Tel LIKE @Tel");
                this.Db.AddParameter("@Tel", string.Format("%{0}%", query.SearchText));
            }
            // GetList returns '' as Email in this edition, so an email search adds 1=2, which
            // matches no rows, and the result is empty.
            if (query.SearchField == EmpSyncQueryColumns.Email && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                result.Add("1=2");
            }
            if (query.SearchField == EmpSyncQueryColumns.Address && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                result.Add("a.[Address] LIKE @Address");
                this.Db.AddParameter("@Address", string.Format("%{0}%", query.SearchText));
            }
            if (query.SearchField == EmpSyncQueryColumns.Remark && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                result.Add("a.Comment LIKE @Remark");
                this.Db.AddParameter("@Remark", string.Format("%{0}%", query.SearchText));
            }

            // An empty string lets GetList run with only its fixed filters. Otherwise the result
            // looks like AND (a.UpFlag=@UpFlag AND a.UserCode LIKE @ClerkCode), ready to follow
            // the fixed WHERE.
            if (result.Count == 0) return string.Empty;
            return string.Format("AND ({0})", string.Join(" AND ", result));
        }
        #endregion

        /// <summary>
        /// BuildWhere must run before the text is formatted and executed, because it both supplies
        /// the {0} clause and binds the parameters that clause names.
        /// </summary>
        public override DataTable GetList(EmpSyncDbQueryModel queryParams)
        {
            var where = this.BuildWhere(queryParams);
            // The fixed filters keep employees whose typeId is not '00000', whose UserCode is not
            // empty, whose deleted is 0 and whose sonnum is 0. RowCount counts all of
            // dbo.employee, with none of these filters. The LEFT JOIN keeps employees without a
            // matching department and leaves Department null; MuSelect, Tel and QQ are constants.
            var cmdText = string.Format(@";
                        WITH Result AS ( SELECT * FROM ( SELECT COUNT(1) AS [RowCount] FROM dbo.employee ) A
                            CROSS JOIN ( SELECT ROW_NUMBER() OVER (ORDER BY a.REC) AS [ROWID],
                                            0 AS MuSelect,
                                            a.UpFlag,
                                            a.REC AS ErpID,
                                            a.UserCode AS ClerkCode,
                                            a.FullName AS ClerkName,
                                            a.Department AS Dept_ErpID,
                                            b.Fullname AS Department,
                                            a.Tel AS Mobile,
                                            '' AS Tel,
                                            '' AS QQ,
                                            '' AS Email,
                                            a.[Address],
                                            a.Comment AS Remark,
                                            CAST(a.isStop AS BIT) AS IsStop
                                         FROM    dbo.employee a
                                            LEFT JOIN Department b ON a.Department=b.Rec 
                                         WHERE a.typeId <> '00000' AND a.UserCode <> '' AND a.deleted=0 AND a.sonnum=0 {0}) B
                                        --WHERE B.ROWID>(@PageNo-1)*@PageSize
                                        --AND B.ROWID<=@PageNo*@PageSize
                                    )
                        SELECT * FROM Result", where);
            return this.Db.ExecuteSQL(cmdText);
        }

        /// <summary>
        /// erpIds must not be null. Blank entries are skipped, and when none remain 0 is returned
        /// with no UPDATE sent; otherwise the method returns whatever ExecuteNonQuerySQL reports.
        /// </summary>
        public override int Update(List<string> erpIds, int upFlag)
        {
            var list = new List<string>();
            for (var i = 0; i < erpIds.Count; i++)
            {
                if (string.IsNullOrWhiteSpace(erpIds[i])) continue;
                list.Add("@ErpId" + i);
                this.Db.AddParameter("@ErpId" + i, erpIds[i]);
            }
            if (list.Count == 0) return 0;
            // @upFlag is bound only after at least one id is known, so the early return adds no
            // flag parameter to Db.
            this.Db.AddParameter("@upFlag", upFlag);
            var cmdText = string.Format("UPDATE dbo.employee SET UpFlag=@upFlag WHERE REC IN({0})", string.Join(",", list));
            return this.Db.ExecuteNonQuerySQL(cmdText);
        }

        /// <summary>
        /// This edition reports no version and always returns an empty string without a query.
        /// </summary>
        public override string GetDbVersion()
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// 员工档案数据同步 数据层接口
    /// </summary>
    [Pluggable("LorveVia")]
    public class LorveViaEmpSyncDAL : EmpSyncDAL
    {
        #region 查询条件

        /// <summary>
        /// 生成条件
        /// </summary>
        /// <param name="query">查询条件</param>
        /// <returns></returns>
        private string BuildWhere(EmpSyncDbQueryModel query)
        {
            // Builds the same conditions as the QianFang edition, but against this edition's
            // column names: etypeid, eusercode, efullname and ecomment.
            var result = new List<string>();

            if (query.ErpIds != null && query.ErpIds.Count > 0)
            {
                var list = new List<string>();
                for (var i = 0; i < query.ErpIds.Count; i++)
                {
                    if (string.IsNullOrWhiteSpace(query.ErpIds[i])) continue;
                    list.Add("@ErpId" + i);
                    this.Db.AddParameter("@ErpId" + i, query.ErpIds[i]);
                }
                if (list.Count > 0)
                {
                    // Keys are matched on etypeid, the column that GetList reports as ErpID and
                    // that Update writes to.
                    result.Add(string.Format("a.etypeid IN ({0})", string.Join(",", list)));
                }
            }
            // -1 skips the flag filter; any other value is bound as @UpFlag and compared exactly.
            if (query.UpFlag != -1)
            {
                result.Add("a.UpFlag=@UpFlag");
                this.Db.AddParameter("@UpFlag", query.UpFlag);
            }
            if (query.SearchField == EmpSyncQueryColumns.ClerkCode && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                result.Add("a.eusercode LIKE @ClerkCode");
                this.Db.AddParameter("@ClerkCode", string.Format("%{0}%", query.SearchText));
            }
            if (query.SearchField == EmpSyncQueryColumns.ClerkName && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                result.Add("a.efullname LIKE @ClerkName");
                this.Db.AddParameter("@ClerkName", string.Format("%{0}%", query.SearchText));
            }
            // b.dfullname comes from the joined department row. An employee whose Department has
            // no dtypeid match has a null here and fails the LIKE.
            if (query.SearchField == EmpSyncQueryColumns.Department && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                result.Add("b.dfullname LIKE @Department");
                this.Db.AddParameter("@Department", string.Format("%{0}%", query.SearchText));
            }
            if (query.SearchField == EmpSyncQueryColumns.Mobile && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                result.Add("a.Tel LIKE @Tel");
                this.Db.AddParameter("@Tel", string.Format("%{0}%", query.SearchText));
            }
            // Unlike the QianFang edition, email is searchable here, through a.EMail.
            if (query.SearchField == EmpSyncQueryColumns.Email && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                result.Add("a.EMail LIKE @Email");
                this.Db.AddParameter("@Email", string.Format("%{0}%", query.SearchText));
            }
            if (query.SearchField == EmpSyncQueryColumns.Address && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                result.Add("a.[Address] LIKE @Address");
                this.Db.AddParameter("@Address", string.Format("%{0}%", query.SearchText));
            }
            if (query.SearchField == EmpSyncQueryColumns.Remark && !string.IsNullOrWhiteSpace(query.SearchText))
            {
                result.Add("a.ecomment LIKE @Remark");
                this.Db.AddParameter("@Remark", string.Format("%{0}%", query.SearchText));
            }

            // Returns empty when no condition applies; otherwise one parenthesised AND group
            // prefixed with AND.
            if (result.Count == 0) return string.Empty;
            return string.Format("AND ({0})", string.Join(" AND ", result));
        }
        #endregion


        /// <summary>
        /// BuildWhere runs first, so its parameters are on Db before the query that names them
        /// executes.
        /// </summary>
        public override DataTable GetList(EmpSyncDbQueryModel queryParams)
        {
            var where = this.BuildWhere(queryParams);
            // Rows are numbered by etypeid and filtered on etypeid, eusercode, deleted and
            // esonnum; the department join uses dtypeid. RowCount is still the unfiltered total of
            // dbo.employee.
            var cmdText = string.Format(@";
                        WITH Result AS ( SELECT * FROM ( SELECT COUNT(1) AS [RowCount] FROM dbo.employee ) A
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
                                         WHERE a.etypeid <> '00000' AND a.eusercode <> '' AND a.deleted=0 AND a.esonnum=0 {0}) B
                                        --WHERE B.ROWID>(@PageNo-1)*@PageSize
                                        --AND B.ROWID<=@PageNo*@PageSize
                                    )
                        SELECT * FROM Result", where);
            return this.Db.ExecuteSQL(cmdText);
        }

        /// <summary>
        /// Same flow as the QianFang Update, but rows are matched on etypeid. erpIds must not be
        /// null, and an all-blank list returns 0 without a query.
        /// </summary>
        public override int Update(List<string> erpIds, int upFlag)
        {
            var list = new List<string>();
            for (var i = 0; i < erpIds.Count; i++)
            {
                if (string.IsNullOrWhiteSpace(erpIds[i])) continue;
                list.Add("@ErpId" + i);
                this.Db.AddParameter("@ErpId" + i, erpIds[i]);
            }
            if (list.Count == 0) return 0;
            this.Db.AddParameter("@upFlag", upFlag);
            // The IN list holds only names of non-blank ids, with gaps where blanks were skipped;
            // e.g. IN(@ErpId0,@ErpId3).
            var cmdText = string.Format("UPDATE dbo.employee SET UpFlag=@upFlag WHERE etypeid IN({0})", string.Join(",", list));
            return this.Db.ExecuteNonQuerySQL(cmdText);
        }

        /// <summary>
        /// Returns an empty string and runs no query.
        /// </summary>
        public override string GetDbVersion()
        {
            return string.Empty;
        }
    }
}
