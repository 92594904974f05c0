/*
 * Reads department rows from an edition-specific dbo.Department table so they can be synchronised,
 * with one StructureMap plugin per edition and the concrete class chosen by the name in its
 * Pluggable attribute. Every edition offers the same three operations: a full list of rows whose
 * deleted flag is 0, the same kind of rows narrowed to a set of keys, and a yes/no check for one
 * key. Both row queries share one shape: a CTE cross joins a single whole-table count with the
 * numbered rows, so each returned row carries the total and its own position. Key lookups bind
 * each value on the inherited Db with AddParameter before the command runs, and the command text
 * refers to those parameters by name. The editions differ mainly in which column is the key (rec,
 * Rec, TypeId/Typeid or dtypeid) and in how many extra raw columns come back.
 */
namespace SellaTix.DAL.Base.Dept
{
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using StructureMap;

    /// <summary>
    /// 部门数据同步 数据层接口
    /// 机构的DAL 基类
    /// </summary>
    [PluginFamily]
    public abstract class DeptSyncDAL : DALParent
    {
        /// <summary>
        /// 获取部门
        /// Each edition returns its own column set. Only ErpID, DeptCode, DeptName, Remark, ROWID
        /// and RowCount are aliased consistently across editions.
        /// </summary>
        /// <returns></returns>
        public abstract DataTable GetList();

        /// <summary>
        /// 获取部门信息
        /// Implementations return null for a null or empty id list.
        /// </summary>
        /// <param name="ids">ID集合</param>
        /// <returns></returns>
        public abstract DataTable GetData(List<string> ids);

        /// <summary>
        /// 查询指定部门信息是否存在
        /// 机构ERPID 存在
        /// </summary>
        /// <param name="deptErpId">部门ERP ID</param>
        /// <returns></returns>
        public abstract bool Exists(string deptErpId);
    }

    /// <summary>
    /// 财贸网版
    /// </summary>
    [Pluggable("CaiMaoNet")]
    public class CaiMaoNetDeptSyncDAL : DeptSyncDAL
    {
        /// <summary>
        /// Returns every department whose deleted flag is 0, keyed and ordered by rec, along with
        /// this edition's raw structural columns. It takes no input and binds no parameters.
        /// </summary>
        public override System.Data.DataTable GetList()
        {
            // A is one row holding COUNT(1) over the whole table, taken without the deleted
            // filter, and B is the numbered live rows; the CROSS JOIN copies that single count
            // onto each row of B. Example: four rows in dbo.Department, one with deleted=1, give
            // three rows with ROWID 1, 2 and 3, each carrying RowCount 4. The leading semicolon
            // ends any earlier statement in the batch, which T-SQL requires before WITH.
            var cmdText = @";
                        WITH Result AS ( SELECT * FROM ( SELECT COUNT(1) AS [RowCount] FROM dbo.Department ) A
                            CROSS JOIN ( SELECT ROW_NUMBER() OVER (ORDER BY rec) AS [ROWID],
                                                a.typeid,
                                                a.parid ,
                                                a.leveal ,
                                                a.sonnum ,
                                                a.soncount ,
                                                a.usercode AS DeptCode ,
                                                a.FullName AS DeptName,
                                                a.Comment AS Remark,
                                                a.deleted ,
                                                a.rec AS ErpID,
                                                a.namepy ,
                                                a.parrec ,
                                                a.OrderNo,
                                                a.deptype,
                                                a.Costtype,
                                                a.Atypeid,
                                                a.UpdateTag ,
                                                a.EtypeID
                                        FROM    dbo.Department a 
                                        WHERE   a.deleted=0 ) B
                                        --WHERE B.ROWID>(@PageNo-1)*@PageSize
                                        --AND B.ROWID<=@PageNo*@PageSize
                                    )
                        SELECT * FROM Result";
            // Nothing in this text comes from input, so it runs without parameters.
            return this.Db.ExecuteSQL(cmdText);
        }

        /// <summary>
        /// Builds an IN list of parameter names, one for each usable id, and runs the GetList query
        /// narrowed to those rec values.
        /// </summary>
        public override DataTable GetData(List<string> ids)
        {
            // A null or empty list returns null without touching the database, so callers must
            // handle a null table as well as an empty one.
            if (ids == null || ids.Count == 0) return null;
            var list = new List<string>();
            for (var i = 0; i < ids.Count; i++)
            {
                // Null, empty or whitespace-only entries are dropped here and bind no parameter.
                if (string.IsNullOrWhiteSpace(ids[i])) continue;
                // The loop index names each parameter, not a running counter, so skipped entries
                // leave gaps but names never repeat. Example: ids "7", " ", "9" bind @dtypeids0
                // and @dtypeids2 and produce IN (@dtypeids0,@dtypeids2).
                list.Add("@dtypeids" + i);
                this.Db.AddParameter("@dtypeids" + i, ids[i]);
            }
            // If every entry was blank, no parameter was bound. Returning null here keeps an empty
            // IN () list, which SQL Server rejects, from being sent.
            if (list.Count == 0) return null;
            // The clause fills the {0} slot inside B's WHERE, so it narrows only the numbered rows
            // and not the count subquery.
            var where = string.Format(" AND a.rec IN ({0})", string.Join(",", list));
            // Because the id filter sits inside B, ROWID restarts at 1 over the matched rows,
            // while RowCount stays the unfiltered table total. Example: asking for two existing
            // live ids returns two rows with ROWID 1 and 2, each carrying the same RowCount that
            // GetList reports.
            var cmdText = string.Format(@";
                        WITH Result AS ( SELECT * FROM ( SELECT COUNT(1) AS [RowCount] FROM dbo.Department ) A
                            CROSS JOIN ( SELECT ROW_NUMBER() OVER (ORDER BY rec) AS [ROWID],
                                                a.typeid,
                                                a.parid ,
                                                a.leveal ,
                                                a.sonnum ,
                                                a.soncount ,
                                                a.usercode AS DeptCode ,
                                                a.FullName AS DeptName,
                                                a.Comment AS Remark,
                                                a.deleted ,
                                                a.rec AS ErpID,
                                                a.namepy ,
                                                a.parrec ,
                                                a.OrderNo,
                                                a.deptype,
                                                a.Costtype,
                                                a.Atypeid,
                                                a.UpdateTag ,
                                                a.EtypeID
                                        FROM    dbo.Department a 
                                        WHERE   a.deleted=0 {0}) B
                                    )
                        SELECT * FROM Result", where);
            // The parameters bound in the loop must already be on Db when this runs, because the
            // text refers to them only by name.
            return this.Db.ExecuteSQL(cmdText);
        }

        /// <summary>
        /// Answers whether a row with the given rec exists. The deleted flag is not checked, so a
        /// deleted department still counts as present.
        /// </summary>
        public override bool Exists(string deptErpId)
        {
            // A null, empty or whitespace id returns false at once, with no query run and no
            // parameter added.
            if (string.IsNullOrWhiteSpace(deptErpId)) return false;
            // The IF/ELSE batch selects exactly one integer, 1 or 0, so ExecuteIntSQL has a single
            // scalar to read.
            var cmdText = @"IF EXISTS(SELECT 1 FROM dbo.Department WHERE rec=@deptErpId) SELECT 1 ELSE SELECT 0;";
            this.Db.AddParameter("@deptErpId", deptErpId);
            var iRetVal = this.Db.ExecuteIntSQL(cmdText);
            // Any value other than 1 is treated as not found.
            return 1 == iRetVal;
        }
    }

    /// <summary>
    /// 福庄
    /// </summary>
    [Pluggable("ValviLixNet")]
    public class ValviLixNetDeptSyncDAL : DeptSyncDAL
    {
        /// <summary>
        /// Lists live departments of this edition with only the five aliased fields. ErpID is taken
        /// from TypeId, and rows are numbered in TypeId order.
        /// </summary>
        public override System.Data.DataTable GetList()
        {
            // Same count-plus-numbering shape as the other editions. Deleted=0 filters only the
            // numbered side, so RowCount includes deleted rows.
            var cmdText = @";
                        WITH Result AS ( SELECT * FROM ( SELECT COUNT(1) AS [RowCount] FROM dbo.Department ) A
                            CROSS JOIN ( SELECT ROW_NUMBER() OVER (ORDER BY a.TypeId) AS [ROWID],
                                                a.TypeId AS ErpID,
                                                a.UserCode AS DeptCode ,
                                                a.FullName AS DeptName,
                                                a.Comment AS Remark
                                        FROM    dbo.Department a 
                                        WHERE   a.Deleted=0 ) B
                                        --WHERE B.ROWID>(@PageNo-1)*@PageSize
                                        --AND B.ROWID<=@PageNo*@PageSize
                                    )
                        SELECT * FROM Result";
            return this.Db.ExecuteSQL(cmdText);
        }

        /// <summary>
        /// Looks departments up by Rec. In this query, both ErpID and the ROWID order come from
        /// Rec, and the filter matches Rec against the bound ids.
        /// </summary>
        public override DataTable GetData(List<string> ids)
        {
            if (ids == null || ids.Count == 0) return null;
            var list = new List<string>();
            for (var i = 0; i < ids.Count; i++)
            {
                if (string.IsNullOrWhiteSpace(ids[i])) continue;
                // Each name is @erpId plus the entry's original list index, so the positions of
                // skipped blank ids do not appear in the IN list.
                list.Add("@erpId" + i);
                this.Db.AddParameter("@erpId" + i, ids[i]);
            }
            if (list.Count == 0) return null;
            // The names are comma-joined into a single IN clause and placed in the {0} slot after
            // Deleted=0.
            var where = string.Format(" AND a.Rec IN ({0})", string.Join(",", list));
            var cmdText = string.Format(@";
                        WITH Result AS ( SELECT * FROM ( SELECT COUNT(1) AS [RowCount] FROM dbo.Department ) A
                            CROSS JOIN ( SELECT ROW_NUMBER() OVER (ORDER BY a.Rec) AS [ROWID],
                                                a.Rec AS ErpID,
                                                a.UserCode AS DeptCode ,
                                                a.FullName AS DeptName,
                                                a.Comment AS Remark
                                        FROM    dbo.Department a 
                                        WHERE   a.Deleted=0 {0}) B
                                    )
                        SELECT * FROM Result", where);
            return this.Db.ExecuteSQL(cmdText);
        }

        /// <summary>
        /// Checks Rec for the id and ignores the Deleted flag. A blank id returns false without a
        /// query.
        /// </summary>
        public override bool Exists(string erpId)
        {
            if (string.IsNullOrWhiteSpace(erpId)) return false;
            // The batch selects a single 1 or 0, and only 1 makes the method return true.
            var cmdText = @"IF EXISTS(SELECT 1 FROM dbo.Department WHERE Rec=@erpId) SELECT 1 ELSE SELECT 0;";
            this.Db.AddParameter("@erpId", erpId);
            var iRetVal = this.Db.ExecuteIntSQL(cmdText);
            return 1 == iRetVal;
        }
    }

    /// <summary>
    /// 福庄s版
    /// </summary>
    [Pluggable("ValviLixS")]
    public class ValviLixSDeptSyncDAL : DeptSyncDAL
    {
        /// <summary>
        /// In this edition ErpID and the ordering come from Typeid, the same as in ValviLixNet.
        /// </summary>
        public override System.Data.DataTable GetList()
        {
            // The count subquery has no filter, so RowCount includes deleted rows, while only rows
            // with Deleted=0 receive a ROWID. Example: ten rows, two of them deleted, give eight
            // rows, each with RowCount 10.
            var cmdText = @";
                        WITH Result AS ( SELECT * FROM ( SELECT COUNT(1) AS [RowCount] FROM dbo.Department ) A
                            CROSS JOIN ( SELECT ROW_NUMBER() OVER (ORDER BY a.Typeid) AS [ROWID],
                                                a.Typeid AS ErpID,
                                                a.UserCode AS DeptCode ,
                                                a.FullName AS DeptName,
                                                a.Comment AS Remark
                                        FROM    dbo.Department a 
                                        WHERE   a.Deleted=0 ) B
                                        --WHERE B.ROWID>(@PageNo-1)*@PageSize
                                        --AND B.ROWID<=@PageNo*@PageSize
                                    )
                        SELECT * FROM Result";
            return this.Db.ExecuteSQL(cmdText);
        }

        public override DataTable GetData(List<string> ids)
        {
            if (ids == null || ids.Count == 0) return null;
            var list = new List<string>();
            for (var i = 0; i < ids.Count; i++)
            {
                if (string.IsNullOrWhiteSpace(ids[i])) continue;
                list.Add("@erpId" + i);
                this.Db.AddParameter("@erpId" + i, ids[i]);
            }
            if (list.Count == 0) return null;
            // The filter compares a.Rec with the bound names, and this query also reports Rec as
            // ErpID and numbers rows by it.
            var where = string.Format(" AND a.Rec IN ({0})", string.Join(",", list));
            var cmdText = string.Format(@";
                        WITH Result AS ( SELECT * FROM ( SELECT COUNT(1) AS [RowCount] FROM dbo.Department ) A
                            CROSS JOIN ( SELECT ROW_NUMBER() OVER (ORDER BY a.Rec) AS [ROWID],
                                                a.Rec AS ErpID,
                                                a.UserCode AS DeptCode ,
                                                a.FullName AS DeptName,
                                                a.Comment AS Remark
                                        FROM    dbo.Department a 
                                        WHERE   a.Deleted=0 {0}) B
                                    )
                        SELECT * FROM Result", where);
            return this.Db.ExecuteSQL(cmdText);
        }

        public override bool Exists(string erpId)
        {
            if (string.IsNullOrWhiteSpace(erpId)) return false;
            // The existence test matches Rec and ignores Deleted, so it can return true for a
            // department that GetList leaves out.
            var cmdText = @"IF EXISTS(SELECT 1 FROM dbo.Department WHERE Rec=@erpId) SELECT 1 ELSE SELECT 0;";
            this.Db.AddParameter("@erpId", erpId);
            var iRetVal = this.Db.ExecuteIntSQL(cmdText);
            return 1 == iRetVal;
        }
    }

    /// <summary>
    /// 分销
    /// </summary>
    [Pluggable("FenXiao")]
    public class FenXiaoDeptSyncDAL : DeptSyncDAL
    {
        /// <summary>
        /// Lists live departments keyed and numbered by rec, with only the five shared aliases plus
        /// RowCount and ROWID.
        /// </summary>
        public override System.Data.DataTable GetList()
        {
            // Every returned row repeats the same RowCount, the size of the whole table; ROWID
            // runs from 1 up to the number of rows with deleted=0.
            var cmdText = @";
                        WITH Result AS ( SELECT * FROM ( SELECT COUNT(1) AS [RowCount] FROM dbo.Department ) A
                            CROSS JOIN ( SELECT ROW_NUMBER() OVER (ORDER BY a.rec) AS [ROWID],
                                                a.rec AS ErpID,
                                                a.usercode AS DeptCode ,
                                                a.FullName AS DeptName,
                                                a.Comment AS Remark
                                        FROM    dbo.Department a 
                                        WHERE   a.deleted=0 ) B
                                        --WHERE B.ROWID>(@PageNo-1)*@PageSize
                                        --AND B.ROWID<=@PageNo*@PageSize
                                    )
                        SELECT * FROM Result";
            return this.Db.ExecuteSQL(cmdText);
        }

        public override DataTable GetData(List<string> ids)
        {
            if (ids == null || ids.Count == 0) return null;
            var list = new List<string>();
            for (var i = 0; i < ids.Count; i++)
            {
                if (string.IsNullOrWhiteSpace(ids[i])) continue;
                list.Add("@erpId" + i);
                this.Db.AddParameter("@erpId" + i, ids[i]);
            }
            if (list.Count == 0) return null;
            // rec is both the filter column and the ErpID in the result, so each returned row's
            // ErpID corresponds to one requested id that exists and is not deleted.
            var where = string.Format(" AND a.rec IN ({0})", string.Join(",", list));
            var cmdText = string.Format(@";
                        WITH Result AS ( SELECT * FROM ( SELECT COUNT(1) AS [RowCount] FROM dbo.Department ) A
                            CROSS JOIN ( SELECT ROW_NUMBER() OVER (ORDER BY a.rec) AS [ROWID],
                                                a.rec AS ErpID,
                                                a.usercode AS DeptCode ,
                                                a.FullName AS DeptName,
                                                a.Comment AS Remark
                                        FROM    dbo.Department a 
                                        WHERE   a.deleted=0 {0}) B
                                    )
                        SELECT * FROM Result", where);
            return this.Db.ExecuteSQL(cmdText);
        }

        /// <summary>
        /// Looks for rec only, with no deleted filter. A blank id returns false without a query,
        /// and any result other than 1 is false.
        /// </summary>
        public override bool Exists(string erpId)
        {
            if (string.IsNullOrWhiteSpace(erpId)) return false;
            var cmdText = @"IF EXISTS(SELECT 1 FROM dbo.Department WHERE rec=@erpId) SELECT 1 ELSE SELECT 0;";
            this.Db.AddParameter("@erpId", erpId);
            var iRetVal = this.Db.ExecuteIntSQL(cmdText);
            return 1 == iRetVal;
        }
    }

    /// <summary>
    /// 汇昊
    /// </summary>
    [Pluggable("HHOnline")]
    public class HHOnlineDeptSyncDAL : DeptSyncDAL
    {
        /// <summary>
        /// In this edition dtypeid is the key: it becomes ErpID, orders ROWID, and is the column
        /// that GetData and Exists match.
        /// </summary>
        public override System.Data.DataTable GetList()
        {
            // drec comes back under its own name, not as ErpID; only dtypeid is aliased to ErpID
            // here. dname and dfullname both appear, with dfullname serving as DeptName.
            var cmdText = @";
                        WITH Result AS ( SELECT * FROM ( SELECT COUNT(1) AS [RowCount] FROM dbo.Department ) A
                            CROSS JOIN ( SELECT ROW_NUMBER() OVER (ORDER BY dtypeid) AS [ROWID],
                                                a.dtypeid AS ErpID,
                                                a.parid ,
                                                a.leveal ,
                                                a.dsonnum ,
                                                a.soncount ,
                                                a.dusercode AS DeptCode ,
                                                a.dname ,
                                                a.dfullname AS DeptName,
                                                a.dcomment AS Remark,
                                                a.deleted ,
                                                a.drec ,
                                                a.dnamepy ,
                                                a.parrec ,
                                                a.ROWINDEX ,
                                                a.updatetag ,
                                                a.isStop
                                        FROM    dbo.Department a 
                                        WHERE   a.deleted=0 ) B
                                        --WHERE B.ROWID>(@PageNo-1)*@PageSize
                                        --AND B.ROWID<=@PageNo*@PageSize
                                    )
                        SELECT * FROM Result";
            return this.Db.ExecuteSQL(cmdText);
        }


        public override DataTable GetData(List<string> ids)
        {
            if (ids == null || ids.Count == 0) return null;
            var list = new List<string>();
            for (var i = 0; i < ids.Count; i++)
            {
                if (string.IsNullOrWhiteSpace(ids[i])) continue;
                list.Add("@dtypeids" + i);
                this.Db.AddParameter("@dtypeids" + i, ids[i]);
            }
            if (list.Count == 0) return null;
            // The IN filter targets dtypeid, the column that GetList reports as ErpID, so ids
            // taken from a GetList row can be passed back here.
            var where = string.Format(" AND a.dtypeid IN ({0})", string.Join(",", list));
            var cmdText = string.Format(@";
                        WITH Result AS ( SELECT * FROM ( SELECT COUNT(1) AS [RowCount] FROM dbo.Department ) A
                            CROSS JOIN ( SELECT ROW_NUMBER() OVER (ORDER BY dtypeid) AS [ROWID],
                                                a.dtypeid AS ErpID,
                                                a.parid ,
                                                a.leveal ,
                                                a.dsonnum ,
                                                a.soncount ,
                                                a.dusercode AS DeptCode ,
                                                a.dname ,
                                                a.dfullname AS DeptName,
                                                a.dcomment AS Remark,
                                                a.deleted ,
                                                a.drec ,
                                                a.dnamepy ,
                                                a.parrec ,
                                                a.ROWINDEX ,
                                                a.updatetag ,
                                                a.isStop
                                        FROM    dbo.Department a 
                                        WHERE   a.deleted=0 {0}) B
                                    )
                        SELECT * FROM Result", where);
            // The bound @dtypeids parameters must be on Db before this call, since the text names
            // them inside the IN clause.
            return this.Db.ExecuteSQL(cmdText);
        }

        public override bool Exists(string deptErpId)
        {
            if (string.IsNullOrWhiteSpace(deptErpId)) return false;
            // The test matches dtypeid, the column used as ErpID; deleted rows are not excluded,
            // and a blank id never reaches this query.
            var cmdText = @"IF EXISTS(SELECT 1 FROM dbo.Department WHERE dtypeid=@deptErpId) SELECT 1 ELSE SELECT 0;";
            this.Db.AddParameter("@deptErpId", deptErpId);
            var iRetVal = this.Db.ExecuteIntSQL(cmdText);
            return 1 == iRetVal;
        }
    }

    #region 机构的DAL层

    /// <summary>
    /// Registered under the CaiMao key. Its queries match the CaiMaoNet edition and are keyed on
    /// rec.
    /// </summary>
    [PluggableAttribute("CaiMao")]
    public class CaiMaoDeptSyncDAL : DeptSyncDAL
    {
        /// <summary>
        /// The class holds no state of its own; all database work goes through the inherited Db.
        /// </summary>
        public CaiMaoDeptSyncDAL()
        {

        }

        /// <summary>
        /// Returns live departments numbered by rec, with the full raw column set. RowCount is the
        /// unfiltered table total repeated on every row.
        /// </summary>
        public override DataTable GetList()
        {
            string sql = @";
                        WITH Result AS ( SELECT * FROM ( SELECT COUNT(1) AS [RowCount] FROM dbo.Department ) A
                            CROSS JOIN ( SELECT ROW_NUMBER() OVER (ORDER BY rec) AS [ROWID],
                                                a.typeid,
                                                a.parid ,
                                                a.leveal ,
                                                a.sonnum ,
                                                a.soncount ,
                                                a.usercode AS DeptCode ,
                                                a.FullName AS DeptName,
                                                a.Comment AS Remark,
                                                a.deleted ,
                                                a.rec AS ErpID,
                                                a.namepy ,
                                                a.parrec ,
                                                a.OrderNo,
                                                a.deptype,
                                                a.Costtype,
                                                a.Atypeid,
                                                a.UpdateTag ,
                                                a.EtypeID
                                        FROM    dbo.Department a 
                                        WHERE   a.deleted=0 ) B
                                        --WHERE B.ROWID>(@PageNo-1)*@PageSize
                                        --AND B.ROWID<=@PageNo*@PageSize
                                    )
                        SELECT * FROM Result";

            return Db.ExecuteSQL(sql);
        }

        public override DataTable GetData(List<string> ids)
        {
            // Only a null or empty list is turned away here; the loop below skips blank entries
            // one at a time.
            if (ids == null || ids.Count == 0) return null;
            List<string> tmpNos = new List<string>();
            //参数化查询
            for (int i = 0; i < ids.Count; i++)
            {
                if (!string.IsNullOrWhiteSpace(ids[i]))
                {
                    // The placeholder name and the bound parameter are added together, so every
                    // name in the IN list has a value on Db.
                    tmpNos.Add("@dtypeids" + i);
                    Db.AddParameter("@dtypeids" + i, ids[i]);
                }
            }
            // The names are comma-joined into one IN clause, which is spliced into the inner WHERE
            // through {0}.
            var str = string.Format(" AND a.rec IN ({0})", string.Join(",", tmpNos));

            // As in GetList, ROWID restarts at 1 for the selected rows, while RowCount still
            // counts every row in the table, deleted or not.
            string sql = string.Format(@";
                        WITH Result AS ( SELECT * FROM ( SELECT COUNT(1) AS [RowCount] FROM dbo.Department ) A
                            CROSS JOIN ( SELECT ROW_NUMBER() OVER (ORDER BY rec) AS [ROWID],
                                                a.typeid,
                                                a.parid ,
                                                a.leveal ,
                                                a.sonnum ,
                                                a.soncount ,
                                                a.usercode AS DeptCode ,
                                                a.FullName AS DeptName,
                                                a.Comment AS Remark,
                                                a.deleted ,
                                                a.rec AS ErpID,
                                                a.namepy ,
                                                a.parrec ,
                                                a.OrderNo,
                                                a.deptype,
                                                a.Costtype,
                                                a.Atypeid,
                                                a.UpdateTag ,
                                                a.EtypeID
                                        FROM    dbo.Department a 
                                        WHERE   a.deleted=0 {0}) B
                                    )
                        SELECT * FROM Result", str);

            return Db.ExecuteSQL(sql);
        }

        /// <summary>
        /// 机构ERPID 存在
        /// </summary>
        /// <param name="deptErpId"></param>
        /// <returns></returns>
        public override bool Exists(string deptErpId)
        {
            // Blank input is answered with false and no database call.
            if (string.IsNullOrWhiteSpace(deptErpId))
            {
                return false;
            }

            //机构ERPId是否存在
            #region Sql脚本

            var sql = @"IF EXISTS(SELECT 1 FROM dbo.Department WHERE rec=@deptErpId) SELECT 1 ELSE SELECT 0;";

            #endregion
            
            // The parameter name must match @deptErpId in the text above. ExecuteIntSQL then reads
            // the single 1 or 0 that the batch selects.
            Db.AddParameter("@deptErpId", deptErpId);
            var result = Db.ExecuteIntSQL(sql);
            // A deleted department with this rec still yields true, because the query has no
            // deleted filter.
            return result == 1;
        }
    }

    /// <summary>
    /// "LorveVia" edition. Here the department key is dtypeid, not rec, and rows are ordered by it.
    /// </summary>
    [PluggableAttribute("LorveVia")]
    public class LorveViaDeptSyncDAL : DeptSyncDAL
    {
        public LorveViaDeptSyncDAL()
        {

        }

        /// <summary>
        /// Returns live rows keyed and numbered by dtypeid, with extra raw columns such as drec,
        /// ROWINDEX and isStop under their own names.
        /// </summary>
        public override DataTable GetList()
        {
            // Every row carries the same RowCount, the count of all rows in dbo.Department
            // regardless of deleted; ROWID follows dtypeid order.
            string sql = @";
                        WITH Result AS ( SELECT * FROM ( SELECT COUNT(1) AS [RowCount] FROM dbo.Department ) A
                            CROSS JOIN ( SELECT ROW_NUMBER() OVER (ORDER BY dtypeid) AS [ROWID],
                                                a.dtypeid AS ErpID,
                                                a.parid ,
                                                a.leveal ,
                                                a.dsonnum ,
                                                a.soncount ,
                                                a.dusercode AS DeptCode ,
                                                a.dname ,
                                                a.dfullname AS DeptName,
                                                a.dcomment AS Remark,
                                                a.deleted ,
                                                a.drec ,
                                                a.dnamepy ,
                                                a.parrec ,
                                                a.ROWINDEX ,
                                                a.updatetag ,
                                                a.isStop
                                        FROM    dbo.Department a 
                                        WHERE   a.deleted=0 ) B
                                        --WHERE B.ROWID>(@PageNo-1)*@PageSize
                                        --AND B.ROWID<=@PageNo*@PageSize
                                    )
                        SELECT * FROM Result";

            return Db.ExecuteSQL(sql);
        }

        public override DataTable GetData(List<string> ids)
        {
            if (ids == null || ids.Count == 0) return null;
            List<string> tmpNos = new List<string>();
            //参数化查询
            for (int i = 0; i < ids.Count; i++)
            {
                if (!string.IsNullOrWhiteSpace(ids[i]))
                {
                    tmpNos.Add("@dtypeids" + i);
                    Db.AddParameter("@dtypeids" + i, ids[i]);
                }
            }
            // dtypeid is the key used here and in Exists, and it is the column this class reports
            // as ErpID.
            var str = string.Format(" AND a.dtypeid IN ({0})", string.Join(",", tmpNos));

            // The {0} clause sits inside B, so ROWID numbers only the matched live rows, while
            // RowCount counts the whole table.
            string sql = string.Format(@";
                        WITH Result AS ( SELECT * FROM ( SELECT COUNT(1) AS [RowCount] FROM dbo.Department ) A
                            CROSS JOIN ( SELECT ROW_NUMBER() OVER (ORDER BY dtypeid) AS [ROWID],
                                                a.dtypeid AS ErpID,
                                                a.parid ,
                                                a.leveal ,
                                                a.dsonnum ,
                                                a.soncount ,
                                                a.dusercode AS DeptCode ,
                                                a.dname ,
                                                a.dfullname AS DeptName,
                                                a.dcomment AS Remark,
                                                a.deleted ,
                                                a.drec ,
                                                a.dnamepy ,
                                                a.parrec ,
                                                a.ROWINDEX ,
                                                a.updatetag ,
                                                a.isStop
                                        FROM    dbo.Department a 
                                        WHERE   a.deleted=0 {0}) B
                                    )
                        SELECT * FROM Result", str);

            // Runs with the parameters bound in the loop; the text names them only inside the IN
            // list.
            return Db.ExecuteSQL(sql);
        }

        /// <summary>
        /// 机构ERPID 存在
        /// </summary>
        /// <param name="deptErpId"></param>
        /// <returns></returns>
        public override bool Exists(string deptErpId)
        {
            if (string.IsNullOrWhiteSpace(deptErpId))
            {
                return false;
            }

            //机构ERPId是否存在
            #region Sql脚本

            var sql = @"IF EXISTS(SELECT 1 FROM dbo.Department WHERE dtypeid=@deptErpId) SELECT 1 ELSE SELECT 0;";

            #endregion

            // Binds the id that the dtypeid comparison above reads. The method returns true only
            // when the batch selects 1, and deleted rows are not excluded.
            Db.AddParameter("@deptErpId", deptErpId);
            var result = Db.ExecuteIntSQL(sql);
            return result == 1;
        }
    }
    /// <summary>
    /// Keyed on Rec. Besides the shared aliases, it returns raw columns such as Name, PYZJM and
    /// WBZJM under their own names.
    /// </summary>
    [PluggableAttribute("QianFang")]
    public class QianFangDeptSyncDAL : DeptSyncDAL
    {
        public QianFangDeptSyncDAL()
        {

        }

        /// <summary>
        /// Numbers live rows by Rec and reports Rec as ErpID, with TypeID also returned as a
        /// separate raw column.
        /// </summary>
        public override DataTable GetList()
        {
            // The count side has no filter, so RowCount includes rows with deleted set, while the
            // numbered side keeps only deleted=0.
            string sql = @";
                        WITH Result AS ( SELECT * FROM ( SELECT COUNT(1) AS [RowCount] FROM dbo.Department ) A
                            CROSS JOIN ( SELECT ROW_NUMBER() OVER (ORDER BY a.Rec) AS [ROWID],
                                                a.Rec AS ErpID,
                                                a.TypeID,
                                                a.ParID ,
                                                a.Leveal ,
                                                a.Sonnum ,
                                                a.SonCount ,
                                                a.usercode AS DeptCode ,
                                                a.Fullname AS DeptName,
                                                a.Name ,
                                                a.PYZJM,
                                                a.WBZJM,
                                                a.Comment AS Remark,
                                                a.deleted ,
                                                a.updatetag ,
                                                a.RowIndex 
                                        FROM    dbo.Department a 
                                        WHERE   a.deleted=0 ) B
                                        --WHERE B.ROWID>(@PageNo-1)*@PageSize
                                        --AND B.ROWID<=@PageNo*@PageSize
                                    )
                        SELECT * FROM Result";

            return Db.ExecuteSQL(sql);
        }

        public override DataTable GetData(List<string> ids)
        {
            if (ids == null || ids.Count == 0) return null;
            List<string> tmpNos = new List<string>();
            //参数化查询
            for (int i = 0; i < ids.Count; i++)
            {
                if (!string.IsNullOrWhiteSpace(ids[i]))
                {
                    // Example: ids "", "12" bind only @ErpId1, and the clause becomes AND a.Rec IN
                    // (@ErpId1).
                    tmpNos.Add("@ErpId" + i);
                    Db.AddParameter("@ErpId" + i, ids[i]);
                }
            }
            // Spliced into the inner WHERE after deleted=0, so only live matching rows are
            // numbered and returned.
            var str = string.Format(" AND a.Rec IN ({0})", string.Join(",", tmpNos));

            // Same columns as GetList. ROWID follows Rec order among the matched rows and starts
            // again at 1.
            string sql = string.Format(@";
                        WITH Result AS ( SELECT * FROM ( SELECT COUNT(1) AS [RowCount] FROM dbo.Department ) A
                            CROSS JOIN ( SELECT ROW_NUMBER() OVER (ORDER BY a.Rec) AS [ROWID],
                                                a.Rec AS ErpID,
                                                a.TypeID,
                                                a.ParID ,
                                                a.Leveal ,
                                                a.Sonnum ,
                                                a.SonCount ,
                                                a.usercode AS DeptCode ,
                                                a.Fullname AS DeptName,
                                                a.Name ,
                                                a.PYZJM,
                                                a.WBZJM,
                                                a.Comment AS Remark,
                                                a.deleted ,
                                                a.updatetag ,
                                                a.RowIndex 
                                        FROM    dbo.Department a 
                                        WHERE   a.deleted=0 {0}) B
                                    )
                        SELECT * FROM Result", str);

            return Db.ExecuteSQL(sql);
        }
        /// <summary>
        /// 机构ERPID 存在
        /// </summary>
        /// <param name="deptErpId"></param>
        /// <returns></returns>
        public override bool Exists(string deptErpId)
        {
            // Null or whitespace-only ids stop here with false.
            if (string.IsNullOrWhiteSpace(deptErpId))
            {
                return false;
            }

            //机构ERPId是否存在
            #region Sql脚本

            var sql = @"IF EXISTS(SELECT 1 FROM dbo.Department WHERE Rec=@deptErpId) SELECT 1 ELSE SELECT 0;";

            #endregion

            // Rec is matched without a deleted filter; only a selected 1 gives true.
            Db.AddParameter("@deptErpId", deptErpId);
            var result = Db.ExecuteIntSQL(sql);
            return result == 1;
        }
    }

    #endregion
}
