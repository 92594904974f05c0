/*
 * Reads and updates customer/supplier (btype) rows for data sync, with concrete subclasses of the
 * abstract BtypeDAL registered under different StructureMap plugin keys, so the caller picks one
 * by key. Each class maps its own btype columns onto shared aliases such as btypecode, btypename,
 * erpid and upflag. Each class offers three operations: list rows filtered by sync state and a
 * text search, fetch rows for a given set of ids, and set the sync flag on a set of rows. Filters
 * are built as SQL fragments that begin with AND, and their values are first registered on Db with
 * AddParameter so that the same helper can then execute the text. BTypeSyncDAL also builds list
 * queries that left-join Plu_WMSBTypeInfo to get a sync flag for each account.
 */
using SellaTix.Model.Base.BType;
using SellaTix.Model.Entity.BType;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using Carpa.Web.Script;
using StructureMap;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace SellaTix.DAL.Base.BType
{
    /// <summary>
    /// PluginFamily makes this abstract type the lookup point in StructureMap, and each Pluggable
    /// key below names one concrete implementation.
    /// </summary>
    [PluginFamily]
    public abstract class BtypeDAL : DALParent
    {

        /// <summary>
        /// Returns the btype rows whose ERP id is in objList; isErpMsg is not read by any
        /// implementation here.
        /// </summary>
        public abstract DataTable GetBTypeData<T>(List<T> objList, bool isErpMsg);
        /// <summary>
        /// Sets the sync flag column to v on every row whose id matches an ErpID in the list.
        /// </summary>
        public abstract void UpdateBTypeData(List<BTypeInfo> list, int v);
        /// <summary>
        /// Lists rows for the sync screen, filtered through the class's own CreateWhereSql.
        /// </summary>
        public abstract DataTable GetBtypeList(BTypeSyncModel model);
    }

    /// <summary>
    /// 业务往来
    /// </summary>
    [PluggableAttribute("LorveVia")]
    public class BTypeSyncDAL : BtypeDAL
    {
        public BTypeSyncDAL()
        {
        }

        public override DataTable GetBtypeList(BTypeSyncModel model)
        {
            // Mult is always 0 in the result, and the fixed conditions leave out id 00000, rows
            // with an empty code, deleted rows and rows whose bsonnum is not 0.
            string sql = @"select  0 Mult,  busercode as btypecode,bfullname as btypename,bcomment as remark ,isStop as isvalid,btypeid as erpid,upflag,Person,TelAndAddress,Area from btype where   btypeid <> '00000' and busercode<>'' and deleted=0 and bsonnum = 0 ";
            // The fragment can be appended directly because every clause it produces starts with
            // AND, and an empty fragment leaves the base query unchanged.
            sql += CreateWhereSql(model);
            return Db.ExecuteSQL(sql);
        }

        public string CreateWhereSql(BTypeSyncModel model)
        {
            StringBuilder sb = new StringBuilder();
            
            // IsSync 1 keeps rows with upflag 1 and IsSync 2 keeps rows with upflag 0; any other
            // value adds no flag filter.
            if (model.IsSync == 1)
            {
                sb.Append(" AND upflag=1");
            }
            else if (model.IsSync == 2)
            {
                sb.Append(" AND upflag=0");
            }
            // Whitespace-only search text adds no parameter and no clause, so such a search
            // returns everything the flag filter allows.
            if (!string.IsNullOrWhiteSpace(model.Value))
            {
                // The value is wrapped for a contains-match, so "abc" becomes "%abc%"; the
                // parameter is added even when ColumnName is outside 0..5, which adds no clause.
                Db.AddParameter("@LikeValue", "%" + model.Value + "%");
                // ColumnName picks the searched column: 0 code, 1 full name, 2 person, 3
                // TelAndAddress, 4 Area, 5 comment.
                if (model.ColumnName == 0)
                {
                    sb.Append("  AND busercode like @LikeValue");
                }
                if (model.ColumnName == 1)
                {
                    sb.Append("  AND bfullname like @LikeValue");
                }
                if (model.ColumnName == 2)
                {
                    sb.Append("  AND Person like @LikeValue");
                }
                if (model.ColumnName == 3)
                {
                    sb.Append("  AND TelAndAddress like @LikeValue");
                }
                if (model.ColumnName == 4)
                {
                    sb.Append("  AND Area like @LikeValue");
                }
                if (model.ColumnName == 5)
                {
                    sb.Append("  AND bcomment like @LikeValue");
                }
            }
            return sb.ToString();
           
        }
        /// <summary>
        /// 客商档案数据
        /// </summary>
        /// <param name="objList"></param>
        /// <returns></returns>
        public override DataTable GetBTypeData<T>(List<T> objList, bool isErpMsg)
        {
            // The {0} placeholder receives the id filter, which begins with AND.
            string sql = @" select busercode as btypecode,bfullname as btypename,bcomment as remark ,isStop as isvalid,btypeid as erpid, upflag, Person, TelAndAddress, Area, DefInput defemperpid from btype 
            Where btypeid <> '00000' and busercode<>'' and deleted=0 and bsonnum = 0  {0} ";

            string strWhere = string.Empty;
            //参数化查询
            var tmpNos = new StringBuilder();
            var i = 0;
            // Requires T to be string, because the as-cast yields null for any other list type and
            // the loop then throws.
            foreach (string item in (objList as List<string>))
            {
                i++;
                // Parameters are numbered from 1, so for ["A","B"] the filter becomes " AND
                // btypeid IN (@BtypeCode1,@BtypeCode2) ".
                Db.AddParameter(string.Format("@BtypeCode{0}", i), item);
                tmpNos.AppendFormat(string.Format("@BtypeCode{0},", i));
            }
            // An empty list gives " AND 1=0 ", so the query runs and returns an empty table
            // instead of failing on "IN ()".
            strWhere += i == 0 ? " AND 1=0 " : string.Format(" AND btypeid IN (" + tmpNos.ToString().TrimEnd(',') + ") ");

            return Db.ExecuteSQL(string.Format(sql, strWhere));
        }

        //修改同步标识
        public override void UpdateBTypeData(List<BTypeInfo> listBTypeModel, int tag)
        {
            // {1} takes the integer tag as literal text, while the ids are bound as parameters.
            string sql = @" UPDATE dbo.btype SET UpFlag = {1} WHERE  {0} ";

            string strWhere = string.Empty;
            //参数化查询
            var tmpNos = new StringBuilder();
            var i = 0;
            foreach (BTypeInfo item in listBTypeModel)
            {
                i++;
                // Each row is matched by its ErpID; with two items and tag 1 the statement reads
                // "UPDATE dbo.btype SET UpFlag = 1 WHERE btypeid IN (@BtypeCode1,@BtypeCode2)".
                Db.AddParameter(string.Format("@BtypeCode{0}", i), item.ErpID);
                tmpNos.AppendFormat(string.Format("@BtypeCode{0},", i));
            }

            strWhere += string.Format("  btypeid IN ({0}) ", tmpNos.ToString().TrimEnd(','));

            Db.ExecuteNonQuerySQL(string.Format(sql, strWhere, tag));
        }


        //重构客户往来单位列表查询
        public DataTable QueryListData(BTypeSyncModel queryParams, string userId, DbHelper db, int accountId = 0)
        {
            string sql = string.Empty;
            // The SQL template carries a {0} slot, which the condition from DoWhere fills.
            sql = GetWmsSql(userId, accountId);
            // DoWhere registers its parameters on this.Db as it builds the condition, so it must
            // run before the query executes.
            string condition = DoWhere(queryParams);
            this.Db.AddParameter("@Oper", userId);
            return db.ExecuteSQL(string.Format(sql, condition));
        }

        public string GetWmsSql(string userId, int accountId)
        {
            // ISNULL turns a missing Plu_WMSBTypeInfo match into UpFlag 0, which matches DoWhere
            // treating UpFlag 0 as "0 or no row".
            return @"SELECT 0 AS Mult,b.isStop,ISNULL(WG.UpFlag,0) UpFlag,b.btypeid,b.bfullname,b.bname,b.busercode,b.bcomment,b.bnamepy,
            area,telandaddress,person,isnull(rfullname,'') rfullname 
            FROM BType b 
            left join AreaType areatype on b.AreaTypeID = areatype.rtypeid 
            LEFT JOIN Plu_WMSBTypeInfo WG ON WG.BTypeERPID=CAST(b.BTYPEID AS VARCHAR)  " + (accountId == 0 ? string.Empty : string.Format(" AND WG.WMSAccountID={0}", accountId)) + @"
            WHERE BTYPEID <> '00000' AND b.bsonnum = 0 and b.deleted = 0 and b.busercode <> '' {0} ";

        }

        public string DoWhere(BTypeSyncModel queryParams)
        {
            // Every filter value is bound through Db, so without the helper no condition can be
            // built.
            if (this.Db == null)
            {
                throw new Exception("查询失败，原因：DbHelper不可用！");
            }

            var condition = string.Empty;
            if (!string.IsNullOrEmpty(queryParams.BTypeCode))
            {
                // Codes are comma-separated and empty entries are dropped, so "A01,,B02" binds
                // @BTypeCode0 and @BTypeCode1 and yields "b.busercode IN
                // (@BTypeCode0,@BTypeCode1)".
                string[] strs = queryParams.BTypeCode.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                List<string> tmpNos = new List<string>();
                for (int i = 0; i < strs.Length; i++)
                {
                    string request = strs[i];
                    tmpNos.Add("@BTypeCode" + i);
                    this.Db.AddParameter("@BTypeCode" + i, request);
                }
                condition += " AND  b.busercode IN (" + string.Join(",", tmpNos) + ") ";
            }

            if (!string.IsNullOrEmpty(queryParams.BTypeID))
            {
                // Ids are bound the same way under a separate @BTypeID prefix, so their names do
                // not collide with the code parameters when both filters are used.
                string[] strs = queryParams.BTypeID.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                List<string> tmpNos = new List<string>();
                for (int i = 0; i < strs.Length; i++)
                {
                    string request = strs[i];
                    tmpNos.Add("@BTypeID" + i);
                    this.Db.AddParameter("@BTypeID" + i, request);
                }
                condition += " AND  b.btypeid IN (" + string.Join(",", tmpNos) + ") ";
            }

            // A value of -1 or lower means no flag filter.
            if (queryParams.UpFlag > -1)
            {
                // Flag 0 also matches rows with no Plu_WMSBTypeInfo match, whose WG.UPFLAG is
                // NULL; any other value requires an exact match.
                if (queryParams.UpFlag == 0)
                {
                    condition += " AND (WG.UPFLAG=@flag OR WG.UPFLAG IS NULL) ";
                }
                else
                {
                    condition += " AND WG.UPFLAG=@flag ";
                }

                this.Db.AddParameter("@flag", queryParams.UpFlag);
            }
            // Only a FindType defined in BTypeQueryColumns is used, and its EnumCaption supplies
            // the column name that is written into the SQL text.
            if (Enum.IsDefined(typeof(BTypeQueryColumns), queryParams.FindType))
            {
                string fieldName = EnumDescription.GetField(queryParams.FindType)?.EnumCaption;
                // Both a caption and search text are needed; otherwise no LIKE clause and no
                // @FindText parameter are added.
                if (!string.IsNullOrEmpty(fieldName) && !string.IsNullOrEmpty(queryParams.FindText))
                {
                    condition += "AND (" + fieldName + " LIKE @FindText) ";
                    Db.AddParameter("@FindText", "%" + queryParams.FindText + "%");
                }
            }

            return condition;
        }

        public DataTable QueryListDataAgain(BTypeSyncModel queryParams, DbHelper db, int accountId = 0)
        {
            string condition1 = DoWhere(queryParams);
            // The flag filter comes from DoWhere, which leaves it out when UpFlag is -1. The
            // account join always applies, even with accountId 0.
            string sql1 = @"WITH bdata AS(
                            SELECT 0 AS Mult,b.isStop,b.UpFlag,b.btypeid,b.bfullname,b.bname,b.busercode,b.bcomment,b.bnamepy  ,
                            area,telandaddress,person,isnull(rfullname,'') rfullname 
                            FROM BType b   
                            left join AreaType areatype on b.AreaTypeID = areatype.rtypeid  
                           " + string.Format("LEFT JOIN Plu_WMSBTypeInfo WG ON CAST(b.btypeid AS VARCHAR) = WG.BTypeERPID AND WG.WMSAccountID={0}", accountId) + @"
                           WHERE b.bsonnum = 0 AND b.deleted = 0 AND b.busercode <> ''   " + condition1 + @"
                           ) 
                           SELECT b.* FROM bdata b   ";

            // The result takes UpFlag from BType itself, while the filter from DoWhere tests
            // WG.UPFLAG from the joined table.
            return db.ExecuteSQL(sql1);
        }
    }

    /// <summary>
    /// "HHOnline" reuses the LorveVia queries unchanged.
    /// </summary>
    [PluggableAttribute("HHOnline")]
    public class BTypeSyncHHOLDAL : BTypeSyncDAL
    {
        /// <summary>
        /// The constructor and all queries come from BTypeSyncDAL.
        /// </summary>
        public BTypeSyncHHOLDAL()
        {
        }
    }

    /// <summary>
    /// 财贸的客商档案
    /// </summary>
    [PluggableAttribute("CaiMao")]
    public class CMBtypeSyncDAL : BtypeDAL
    {
        public CMBtypeSyncDAL()
        {
        }

        public override DataTable GetBtypeList(BTypeSyncModel model)
        {
            // Rows are first copied into #tempB, so the later WHERE works on the output aliases
            // (btypecode, btypename, remark, UpFlag) rather than on the btype columns.
            string sql = @"
            SELECT b.UpFlag, b.UserCode btypecode, b.FullName btypename, b.Person, b.TelAndAddress Area, b.Area TelAndAddress, b.Comment remark, b.Rec erpid 
            INTO #tempB
            FROM btype as b  left join  Areatype as a on b.areatypeid = a.typeid
            LEFT JOIN btype AS b1 ON b.SettleBtypeId = b1.typeId
            WHERE b.isclient = 1 AND b.sonnum = 0 AND b.typeid <> '00000' 
            SELECT 0 Mult, * FROM #tempB where 1=1 {0} ORDER BY btypecode
            Drop Table #tempB";
            string strWhere = CreateWhereSql(model);
            sql = string.Format(sql, strWhere);
            return Db.ExecuteSQL(sql);
        }

        /// <summary>
        /// Works like the BTypeSyncDAL version, but the clauses name #tempB aliases such as
        /// btypecode and remark, because they run against the temp table.
        /// </summary>
        public string CreateWhereSql(BTypeSyncModel model)
        {
            StringBuilder sb = new StringBuilder();
            // IsSync 1 filters on UpFlag 1 and 2 filters on UpFlag 0; any other value adds no
            // filter.
            if (model.IsSync == 1)
            {
                sb.Append(" AND UpFlag = 1 ");
            }
            else if (model.IsSync == 2)               
            {
                sb.Append(" AND UpFlag = 0 ");
            }
            if (!string.IsNullOrWhiteSpace(model.Value))
            {
                // The value is bound as a contains-match, and a ColumnName outside 0..5 adds no
                // clause.
                Db.AddParameter("@LikeValue", "%" + model.Value + "%");
                if (model.ColumnName == 0)
                {
                    sb.Append("  AND btypecode like @LikeValue");
                }
                if (model.ColumnName == 1)
                {
                    sb.Append("  AND btypename like @LikeValue");
                }
                if (model.ColumnName == 2)
                {
                    sb.Append("  AND Person like @LikeValue");
                }
                if (model.ColumnName == 3)
                {
                    sb.Append("  AND TelAndAddress like @LikeValue");
                }
                if (model.ColumnName == 4)
                {
                    sb.Append("  AND Area like @LikeValue");
                }
                if (model.ColumnName == 5)
                {
                    sb.Append("  AND remark like @LikeValue");
                }
            }
            return sb.ToString();
        }

        public override DataTable GetBTypeData<T>(List<T> objList, bool isErpMsg)
        {
            // Here isvalid is taken from b.deleted, whereas the LorveVia edition uses isStop.
            // defemperpid is the Rec of the employee joined by etypeid.
            string sql = @"
            SELECT b.UpFlag, b.UserCode btypecode, b.FullName btypename, b.Person, b.TelAndAddress Area, b.Area TelAndAddress, b.Comment remark, b.deleted isvalid, b.Rec erpid, e.Rec AS defemperpid 
            INTO #tempB
            FROM btype as b left join  Areatype as a on b.areatypeid = a.typeid
            LEFT JOIN btype AS b1 ON b.SettleBtypeId = b1.typeId
            LEFT JOIN Employee e ON b.etypeid = e.typeid
            WHERE b.isclient = 1 AND b.sonnum = 0 AND b.typeid <> '00000'
            SELECT * FROM #tempB where 1=1 {0} ORDER BY btypecode
            Drop Table #tempB";
            string strWhere = string.Empty;
            //参数化查询
            var tmpNos = new StringBuilder();
            var i = 0;
            
            // Unlike BTypeSyncDAL, the items are bound as values of type T, so any element type is
            // accepted.
            foreach (T item in objList)
            {
                i++;
                Db.AddParameter(string.Format("@BtypeCode{0}", i), item);
                tmpNos.AppendFormat(string.Format("@BtypeCode{0},", i));
            }
            // Ids are matched against erpid, which is b.Rec in the temp table.
            strWhere += string.Format(" AND erpid IN (" + tmpNos.ToString().TrimEnd(',') + ") ");

            return Db.ExecuteSQL(string.Format(sql, strWhere));
        }

        //修改同步标识
        public override void UpdateBTypeData(List<BTypeInfo> listBTypeModel, int tag)
        {
            string sql = @" UPDATE dbo.Btype SET UpFlag = {1} WHERE  {0} ";
            string strWhere = string.Empty;
            //参数化查询
            var tmpNos = new StringBuilder();
            var i = 0;
            foreach (BTypeInfo item in listBTypeModel)
            {
                i++;
                Db.AddParameter(string.Format("@BtypeCode{0}", i), item.ErpID);
                tmpNos.AppendFormat(string.Format("@BtypeCode{0},", i));
            }

            // This edition identifies rows by Rec instead of btypeid, and the update sets the
            // UpFlag column.
            strWhere += string.Format("  Rec IN ({0}) ", tmpNos.ToString().TrimEnd(','));

            Db.ExecuteNonQuerySQL(string.Format(sql, strWhere, tag));
        }
    }

    /// <summary>
    /// 财贸网络版本的客商档案
    /// </summary>
    [PluggableAttribute("CaiMaoNet")]
    public class CMNetBtypeSyncDAL : CMBtypeSyncDAL
    {
        /// <summary>
        /// Inherits every query from CMBtypeSyncDAL unchanged.
        /// </summary>
        public CMNetBtypeSyncDAL()
        {
        }

    }

    /// <summary>
    /// 分销的客商档案
    /// </summary>
    [PluggableAttribute("FenXiao")]
    public class FenXiaoBTypeSyncDAL : BtypeDAL
    {
        public FenXiaoBTypeSyncDAL()
        {
        }

        public override DataTable GetBtypeList(BTypeSyncModel model)
        {
            // The sync flag of this edition is WdSyncFlag, exposed as upflag, and the row id is
            // bid, exposed as erpid.
            string sql = @"select 0 Mult, usercode as btypecode,fullname as btypename,comment as remark ,bid as erpid,LinkMan1 Person, Tel1 TelAndAddress,telandaddress Area,WdSyncFlag as upflag,deleted as isvalid from btype where typeid <> '00000' and usercode<> '' and deleted = 0 and sonnum = 0 ";
            // The batch reads the btypeall setting from Userconfig: '1' returns all matching rows,
            // and any other value also requires typeId to begin with 00001.
            string strTmpSql = @"
DECLARE @cfg varchar(50)
SELECT @cfg = Value FROM dbo.Userconfig WHERE ConfigName='btypeall'
IF @cfg = '1'
BEGIN
 {0} {1}
END
ELSE
BEGIN
 {0} and typeId like '00001%' {1}
END";
            // {0} receives the base query and {1} the filter, so the filter follows the typeId
            // restriction in the second branch.
            strTmpSql = string.Format(strTmpSql, sql, CreateWhereSql(model));
            return Db.ExecuteSQL(strTmpSql);
        }

        public string CreateWhereSql(BTypeSyncModel model)
        {
            StringBuilder sb = new StringBuilder();
            // The IsSync values 1 and 2 map to WdSyncFlag 1 and 0 here.
            if (model.IsSync == 1)
            {
                sb.Append(" AND WdSyncFlag=1");
            }
            else if (model.IsSync == 2)
            {
                sb.Append(" AND WdSyncFlag=0");
            }
            // Search columns here are usercode, fullname, LinkMan1, Tel1, telandaddress and
            // comment, in that order for ColumnName 0..5.
            if (!string.IsNullOrWhiteSpace(model.Value))
            {
                Db.AddParameter("@LikeValue", "%" + model.Value + "%");
                if (model.ColumnName == 0)
                {
                    sb.Append("  AND usercode like @LikeValue");
                }
                if (model.ColumnName == 1)
                {
                    sb.Append("  AND fullname like @LikeValue");
                }
                if (model.ColumnName == 2)
                {
                    sb.Append("  AND LinkMan1 like @LikeValue");
                }
                if (model.ColumnName == 3)
                {
                    sb.Append("  AND Tel1 like @LikeValue");
                }
                if (model.ColumnName == 4)
                {
                    sb.Append("  AND telandaddress like @LikeValue");
                }
                if (model.ColumnName == 5)
                {
                    sb.Append("  AND comment like @LikeValue");
                }
            }
            return sb.ToString();
        }

        public override DataTable GetBTypeData<T>(List<T> objList, bool isErpMsg)
        {
            // The ids arrive as one comma-joined parameter, which dbo.f_split breaks up so the
            // inner join on bid keeps only the listed rows.
            string sql = @"select  b.usercode as btypecode,b.fullname as btypename,b.comment as remark ,b.bid as erpid,b.LinkMan1 Person, b.Tel1 TelAndAddress,b.telandaddress Area,b.WdSyncFlag as upflag,b.deleted as isvalid, e.Eid defemperpid 
            from btype b
            INNER JOIN dbo.f_split(@TypeID, ',') f ON b.bid = f.a
            LEFT JOIN employee e ON b.etypeid = e.typeId
            where b.typeid <> '00000' and b.usercode <> '' and b.deleted = 0 and b.sonnum = 0 ";
            string strTmpSql = @"
DECLARE @cfg varchar(50)
SELECT @cfg = Value FROM dbo.Userconfig WHERE ConfigName='btypeall'
IF @cfg = '1'
BEGIN
{0}
END
ELSE
BEGIN
{0} and b.typeId like '00001%'
END";

            // An empty list returns an empty table without querying; otherwise [12,15] is bound as
            // "12,15".
            if (objList.Count == 0) return new DataTable();
            Db.AddParameter("@TypeID", string.Join(",", objList));
            // Both branches of the btypeall check reuse the same query, and the second one also
            // limits typeId to the prefix 00001.
            return Db.ExecuteSQL(string.Format(strTmpSql, sql));
        }

        //修改同步标识
        public override void UpdateBTypeData(List<BTypeInfo> listBTypeModel, int tag)
        {
            // Rows are matched by bid, and the update sets WdSyncFlag to the integer tag.
            string sql = @" UPDATE dbo.btype SET WdSyncFlag = {1} WHERE  {0} ";

            string strWhere = string.Empty;
            //参数化查询
            var tmpNos = new StringBuilder();
            var i = 0;
            foreach (BTypeInfo item in listBTypeModel)
            {
                i++;
                Db.AddParameter(string.Format("@BtypeCode{0}", i), item.ErpID);
                tmpNos.AppendFormat(string.Format("@BtypeCode{0},", i));
            }

            strWhere += string.Format(" bid IN ({0}) ", tmpNos.ToString().TrimEnd(','));

            Db.ExecuteNonQuerySQL(string.Format(sql, strWhere, tag));
        }

        //最大单号
        public DataTable GetMaxNumberList(long number, DbHelper db)
        {
            // Returns bid and xiwamaxnumber for rows whose value is above the given number, and
            // uses the db argument rather than Db for both binding and running the query.
            string sql = @"select bid, xiwamaxnumber from btype where typeid <> '00000' and usercode<> '' and deleted = 0 and sonnum = 0 AND xiwamaxnumber > @number ";

            db.AddParameter("@number", number);

            // The btypeall check decides whether the typeId prefix 00001 is required, and both
            // branches order the rows by XiWaMaxNumber, highest first.
            string strTmpSql = @"
DECLARE @cfg varchar(50)
SELECT @cfg = Value FROM dbo.Userconfig WHERE ConfigName='btypeall'
IF @cfg = '1'
BEGIN
 {0}  ORDER BY XiWaMaxNumber desc 
END
ELSE
BEGIN
 {0} and typeId like '00001%'  ORDER BY XiWaMaxNumber desc 
END";

            strTmpSql = string.Format(strTmpSql, sql);

            return db.ExecuteSQL(strTmpSql);
        }
    }
}
