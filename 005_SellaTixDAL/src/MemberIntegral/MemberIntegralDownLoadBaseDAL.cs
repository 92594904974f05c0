/*
 * Manages the points log of downloaded members. It searches log entries joined with their member
 * rows by shop, card, phone, sync flag and time range. Downloaded entries are inserted with
 * de-duplication on member and creation time, unsynced entries are fetched by LogID, and entries
 * are flagged as synced. Card lookup, pushing points to the card system and member resolution are
 * left abstract for the plugins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using StructureMap;
using SellaTix.Model.MemberIntegral;
using SellaTix.Model.Entity;
using SellaTix.Model.Entity.Customer;
using SellaTix.Utils;
using Carpa.Web.Script;

namespace SellaTix.DAL.MemberIntegral
{
    [PluginFamily]
    public abstract class MemberIntegralDownLoadBaseDAL:DALParent
    {
        public MemberIntegralDownLoadBaseDAL() { }


        /// 实例化会员积分下载Dao
        /// 数据库链接字符串
        public MemberIntegralDownLoadBaseDAL(string connectionString) : base(connectionString)
        {
            this.Db = new DbHelper(connectionString);
        }

        public MemberIntegralDownLoadBaseDAL(DbHelper dbHelper)
            : base(dbHelper)
        {
            // Db is assigned to the given helper again after the base constructor has run.
            this.Db = dbHelper;
        }

        /// 动态创建条件语句
        string CreateWhereSql(MemberIntegralDownLoadModel model)
        {
            // Adds @CardNumber and @MTel to Db as it goes, so the caller must run its query after
            // this call and on the same Db.
            var sb = new StringBuilder();
            if (model.EShopID != null && model.EShopID.Length != 0)
            {
                var sbSHop = new StringBuilder();
                // Shop ids are ints and are written straight into the SQL: [3,7] becomes " AND
                // B.EShopID IN (3,7)" once TrimEnd has removed the last comma.
                foreach (int i in model.EShopID)
                {
                    sbSHop.AppendFormat("{0},", i);
                }
                sb.AppendFormat("  AND B.EShopID IN ({0})", sbSHop.ToString().TrimEnd(','));
            }

            if (!string.IsNullOrEmpty(model.CardNumber))
            {
                Db.AddParameter("@CardNumber", "%" + model.CardNumber + "%");
                sb.Append(" AND B.[CardNumber] like @CardNumber");
            }
            
            if (!string.IsNullOrEmpty(model.Tel))
            {
                Db.AddParameter("@MTel", "%" + model.Tel + "%");
                sb.Append(" AND B.[MTel] like @MTel");
            }
            // IsSync 2 means no filter; any other value is written into the SQL as an equality
            // test on A.IsSync.
            if (model.IsSync!=2)
            {
                sb.AppendFormat(" AND A.IsSync={0} ", model.IsSync);
            }

            return sb.ToString();
        }

        /// 查询积分下载记录
        public DataTable QueryListData(MemberIntegralDownLoadModel model)
        {
            // Zero-amount entries are excluded and both ends of the time range are inclusive.
            // Positive amounts get a '+' prefix, so 15 shows as "+15" and -5 as "-5".
            var sql = @"SELECT 0 Mult,A.LogID,A.[IsSync],b.[CardNumber],b.[ShowName],b.[CardHolder] ,b.[MTel],b.[CreateTime],  (CASE WHEN Amount>0 THEN '+'+CAST(Amount AS varchar(10)) ELSE CAST(Amount AS varchar(10)) END) AS Amount,a.[Description],a.[CreatedTime] FROM plu_membershippointslog A INNER JOIN plu_membership B on A.[MemberShipID] = b.[MemberShipID] where Amount!= 0 and A.[CreatedTime]>=@CreatedTime AND A.[CreatedTime]<=@StopTime {0} ";
            Db.AddParameter("@CreatedTime", model.StartTime);
            Db.AddParameter("@StopTime", model.StopTime);
            var str = CreateWhereSql(model);

            return Db.ExecuteSQL(string.Format(sql, str));
        }

        public IHashObjectList QueryEShopList()
        {
            var sql = @"select eshopid,eshopname,EshopType from dbo.Plu_SS_BillCreateCfg ";

            // Lists every row of the bill-configuration table, with no filter.
            return Db.Select(sql);
        }
        public List<MemberShipPointsLogModel> GetPoints(List<CustomerAddLogParam> param)
        {
            // Each parameter is cast to EShopCustomerPointsModel to read its LogID; an element of
            // any other runtime type makes the cast throw.
            var list = param.Select(a => ((SellaTix.Model.Response.Customer.EShopCustomerPointsModel)a).LogID);
            if (list == null||!list.Any())
                return new List<MemberShipPointsLogModel>();
            var paramNameList = new List<string>();
            var i = 0;
            foreach(var value in list)
            {
                var valueName = "@LogID" + i.ToString();
                this.Db.AddParameter(valueName, value);
                paramNameList.Add(valueName);
                i++;
            }
            // Only entries still having IsSync=0 come back, so ids that are already synced are
            // silently left out of the result.
            var sql = @"SELECT Amount,LogID,MemberShipID FROM dbo.Plu_MemberShipPointsLog WHERE IsSync=0 AND LogID IN (" + string.Join(",", paramNameList) + ") ";
            var listResult = ConvertUtils.DataTableToList<MemberShipPointsLogModel>(this.Db.ExecuteSQL(sql));
            return listResult;
        }

        public void UpdateState(IEnumerable<int> ids)
        {
            // A null or empty id set returns without running a query.
            if (ids == null || !ids.Any())
                return;
            var paramNameList = new List<string>();
            var i = 0;
            foreach (var value in ids)
            {
                var valueName = "@LogID" + i.ToString();
                this.Db.AddParameter(valueName, value);
                paramNameList.Add(valueName);
                i++;
            }
            var sql = @" UPDATE Plu_MemberShipPointsLog SET IsSync=1 WHERE LogID IN (" + string.Join(",", paramNameList) + ") ";
            this.Db.ExecuteNonQuerySQL(sql);
        }

        /// <summary>
        /// Inserts each downloaded entry for one member in its own transaction and returns how many
        /// were inserted. A memberShipId of 0 returns 0 without touching anything.
        /// </summary>
        public int SaveDownResult(int memberShipId,List<SellaTix.Model.Response.Customer.EShopCustomerPointsModel> pointLogs)
        {
            if (memberShipId == 0)
                return 0;
            var r = 0;
            if (pointLogs!=null&&pointLogs.Count>0)
                foreach(var item in pointLogs)
                {
                    this.Db.BeginTransaction();
                    try
                    {
                        // An entry counts as a duplicate when the member already has a log row
                        // with the same CreatedTime; it is skipped and not counted.
                        var sql = "IF EXISTS(SELECT 1 FROM Plu_MemberShipPointsLog WITH(NOLOCK) WHERE MemberShipID=@MemberShipID AND CreatedTime=@CreatedTime) SELECT 1 ELSE SELECT 0";
                        this.Db.AddParameter("@MemberShipID", memberShipId);
                        this.Db.AddParameter("@CreatedTime", item.CreatedTime);
                        if (this.Db.ExecuteIntSQL(sql)==1)
                        {
                            this.Db.RollbackTransaction();
                            continue;
                        }
                        // SELECT SCOPE_IDENTITY() returns the new LogID from the same batch as the
                        // insert.
                        sql = "INSERT INTO dbo.Plu_MemberShipPointsLog(MemberShipID ,Amount ,Total ,Description ,CreatedTime ,IsSync) VALUES  (@MemberShipID,@Amount,@Total,@Description,@CreatedTime,@IsSync) SELECT SCOPE_IDENTITY()";
                        this.Db.AddParameter("@MemberShipID", memberShipId);
                        this.Db.AddParameter("@Amount", item.Amount);
                        this.Db.AddParameter("@Total", item.Total);
                        this.Db.AddParameter("@Description", item.Description);
                        this.Db.AddParameter("@CreatedTime", item.CreatedTime);
                        this.Db.AddParameter("@IsSync", 0);
                        var logID =  this.Db.ExecuteIntSQL(sql);
                        // Race check: if another writer inserted the same member and time with a
                        // lower LogID, this insert is rolled back, so the earlier row is kept.
                        sql = "IF EXISTS(SELECT 1 FROM Plu_MemberShipPointsLog WITH(NOLOCK) WHERE MemberShipID=@MemberShipID AND CreatedTime=@CreatedTime AND LogID < @LogID) SELECT 1 ELSE SELECT 0";
                        this.Db.AddParameter("@MemberShipID", memberShipId);
                        this.Db.AddParameter("@CreatedTime", item.CreatedTime);
                        this.Db.AddParameter("@LogID", logID);
                        if (this.Db.ExecuteIntSQL(sql) == 1)
                        {
                            this.Db.RollbackTransaction();
                            continue;
                        }
                        this.Db.CommitTransaction();
                        // The new LogID is written back onto the caller's item only after commit;
                        // skipped items keep whatever LogID they had.
                        item.LogID = logID;
                        r++;
                    }
                    catch (Exception ex)
                    {
                        // Any error rolls back the current entry and is rethrown, which stops the
                        // remaining entries; entries committed earlier stay.
                        if (this.Db.HasBegunTransaction)
                            this.Db.RollbackTransaction();
                        throw ex;
                    }
                }
            return r;
        }

        public abstract string GetCards(int memberShipID);

        public abstract void PointsRecordLog(List<Model.Entity.Customer.CustomerAddLogEntity> list, string userId, string userName);

        public abstract List<MemberShipModel> GetMembers(IEnumerable<int> memberIds);


    }
}
