using StructureMap;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SellaTix.DAL.Base.Dept
{
    #region 机构的DAL层

    /// <summary>
    /// Registered with StructureMap under the "CaiMao" name, so the edition key selects this class
    /// when a DeptSyncDAL is requested. In this schema the department key is the rec column, and it
    /// is exposed as ErpID.
    /// </summary>
    [PluggableAttribute("CaiMao")]
    public class CaiMaoDeptSyncDAL : DeptSyncDAL
    {
        public CaiMaoDeptSyncDAL()
        {

        }

        /// <summary>
        /// Lists every department not flagged deleted, numbered by ROWID in rec order. The paging
        /// conditions sit in SQL comments, so the whole set is always returned.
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

            // Every column in the result carries RowCount. It counts all rows in dbo.Department,
            // deleted ones included, while the listed rows are only those with deleted=0. The two
            // can therefore differ.
            return Db.ExecuteSQL(sql);
        }

        public override DataTable GetData(List<string> ids)
        {
            // A null or empty list returns null rather than an empty table, so callers must check
            // for null.
            if (ids == null || ids.Count == 0) return null;
            List<string> tmpNos = new List<string>();
            //参数化查询
            for (int i = 0; i < ids.Count; i++)
            {
                // Blank ids are skipped, but the loop index still advances, so parameter names can
                // have gaps. For ids ["a"," ","b"] the names are @dtypeids0 and @dtypeids2.
                if (!string.IsNullOrWhiteSpace(ids[i]))
                {
                    tmpNos.Add("@dtypeids" + i);
                    // The parameter is added to the shared Db helper before the SQL runs, so the
                    // names in the IN list and the added parameters must stay in step.
                    Db.AddParameter("@dtypeids" + i, ids[i]);
                }
            }
            // Only parameter names go into the SQL text. The id values themselves travel as
            // parameters.
            var str = string.Format(" AND a.rec IN ({0})", string.Join(",", tmpNos));

            // Same shape as GetList, with the IN filter inserted after deleted=0. RowCount still
            // counts the whole table, not the matched ids. ROWID is numbered within the matched
            // subset only.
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
            // Null, empty or whitespace ids short-circuit to false without touching the database.
            if (string.IsNullOrWhiteSpace(deptErpId))
            {
                return false;
            }

            //机构ERPId是否存在
            #region Sql脚本

            var sql = @"IF EXISTS(SELECT 1 FROM dbo.Department WHERE rec=@deptErpId) SELECT 1 ELSE SELECT 0;";

            #endregion
            
            Db.AddParameter("@deptErpId", deptErpId);
            var result = Db.ExecuteIntSQL(sql);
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
        /// Column set differs from the CaiMao edition: dname, drec, dnamepy, ROWINDEX and isStop
        /// appear. Consumers reading by column name must handle each edition's set.
        /// </summary>
        public override DataTable GetList()
        {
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

        /// <summary>
        /// Null or empty input returns null. Blank entries are skipped while keeping their index in
        /// the parameter name.
        /// </summary>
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
            // Filters on dtypeid, matching the ErpID alias in this edition.
            var str = string.Format(" AND a.dtypeid IN ({0})", string.Join(",", tmpNos));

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

            Db.AddParameter("@deptErpId", deptErpId);
            var result = Db.ExecuteIntSQL(sql);
            return result == 1;
        }
    }
    /// <summary>
    /// "QianFang" edition. The key is Rec, written with a capital letter and qualified as a.Rec in
    /// the ordering.
    /// </summary>
    [PluggableAttribute("QianFang")]
    public class QianFangDeptSyncDAL : DeptSyncDAL
    {
        public QianFangDeptSyncDAL()
        {

        }

        public override DataTable GetList()
        {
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
                    tmpNos.Add("@ErpId" + i);
                    Db.AddParameter("@ErpId" + i, ids[i]);
                }
            }
            // The filter column must be the one aliased as ErpID, so ids returned by GetList can
            // be fed back here.
            var str = string.Format(" AND a.Rec IN ({0})", string.Join(",", tmpNos));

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
            if (string.IsNullOrWhiteSpace(deptErpId))
            {
                return false;
            }

            //机构ERPId是否存在
            #region Sql脚本

            var sql = @"IF EXISTS(SELECT 1 FROM dbo.Department WHERE Rec=@deptErpId) SELECT 1 ELSE SELECT 0;";

            #endregion

            Db.AddParameter("@deptErpId", deptErpId);
            var result = Db.ExecuteIntSQL(sql);
            return result == 1;
        }
    }

    /// <summary>
    /// 机构的DAL 基类
    /// </summary>
    [PluginFamily]
    public abstract class DeptSyncDAL : DALParent
    {
        /// <summary>
        /// Each edition returns its own column set. Only ErpID, DeptCode, DeptName, Remark, ROWID
        /// and RowCount are aliased consistently across editions.
        /// </summary>
        public abstract DataTable GetList();

        /// <summary>
        /// Implementations return null for a null or empty id list.
        /// </summary>
        public abstract DataTable GetData(List<string> etypeids);

        /// <summary>
        /// 机构ERPID 存在
        /// </summary>
        /// <param name="deptErpId"></param>
        /// <returns></returns>
        public abstract bool Exists(string deptErpId);

    }

    #endregion

}
