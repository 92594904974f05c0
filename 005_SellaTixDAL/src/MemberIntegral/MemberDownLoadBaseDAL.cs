/*
 * Keeps a per-shop table of downloaded members (Plu_MemberShip) and its points log. Downloaded
 * members are upserted one per transaction, keyed by phone or card number. Rows can be listed,
 * filtered and fetched by id, and their IsSave/ErrMsg status is recorded after a save pass. Card
 * lookups and member saving are left abstract or virtual for the plugin implementations. Every
 * query is built by first calling Db.AddParameter for each placeholder and then running the SQL
 * through the shared Db helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using SellaTix.Model.MemberIntegral;
using SellaTix.Model.Entity;
using Carpa.Web.Script;
using SellaTix.Model.Response.Customer;
using SellaTix.Utils;

namespace SellaTix.DAL.MemberIntegral
{
    /// <summary>
    /// StructureMap plugin family; concrete subclasses marked [Pluggable] with a plugin name are
    /// the implementations it can resolve.
    /// </summary>
    [StructureMap.PluginFamily]
    public abstract class MemberDownLoadBaseDAL:DALParent
    {

        /// <summary>
        /// The abstract members are the card-system operations that each plugin implements;
        /// MemberDownLoadDAL runs them against the VipCards table.
        /// </summary>
        public abstract bool CheckEixts(int cardId);

        public abstract string GetBranchId(string shopId);

        public abstract int SaveMember(SaveVipCardEntity entity, string userId);

        public abstract DataRow GetOldVipCard(string mTel);

        public abstract bool CheckMTelExists(string mTel);

        /// <summary>
        /// Turns a numeric result code, such as the value returned by SaveMember, into a message;
        /// in MemberDownLoadDAL, 0 and unknown codes give an empty string.
        /// </summary>
        public abstract string GetErrorMsg(int r);

        public abstract void UpdateCardNo(string oldVipCard, string newVipCard);

        public abstract void UpdateCardID(int memberShipID, string newVipCard);



        /// 会员展示信息下载
        /// 软帐云会员积分模块添加会员下载功能
        public MemberDownLoadBaseDAL()
        {

        }


        /// 实例化会员展示信息下载DAL类
        /// 软帐云会员积分模块添加会员下载功能
        /// 数据库链接字符串
        public MemberDownLoadBaseDAL(string connectionString):base(connectionString)
        {
            // Assigns Db from the connection string after the base constructor has run.
            this.Db = new DbHelper(connectionString);
        }


        /// 实例化会员展示信息下载DAL类
        /// 软帐云会员积分模块添加会员下载功能
        /// 数据库处理实例
        public MemberDownLoadBaseDAL(DbHelper dbHelper) : base(dbHelper) { }


        /// 根据ID删除会员展示上传表中的数据
        /// 软帐云会员积分模块添加会员下载功能
        /// ID
        public void Delete(int memberShipID)
        {
            // The points log rows for the member are deleted before the member row, in one batch
            // that shares this single parameter.
            this.Db.AddParameter("@memberShipID", memberShipID);
            string sql = @" DELETE FROM Plu_MemberShipPointsLog WHERE MemberShipID=@memberShipID; 
                           DELETE FROM Plu_MemberShip WHERE MemberShipID = @memberShipID; ";
            this.Db.ExecuteNonQuerySQL(sql);
        }

        /// 根据参数获取会员展示表数据
        /// 软帐云会员积分模块添加会员下载功能
        /// ID
        public DataTable GetMemberShipList(int eShopId)
        {
            // Lists every row of the shop regardless of IsSave, ordered by MemberShipID.
            string sql = "SELECT MemberShipID, EShopID, CardNumber, ShowName, CardHolder, Gender, MTel, CreateTime, Points, BranchID, CardType, IsMember FROM Plu_MemberShip WHERE EShopID=@EShopID ORDER BY MemberShipID";
            this.Db.AddParameter("@EShopID", eShopId);
            return this.Db.ExecuteSQL(sql);
        }


        /// 根据参数获取会员展示表数据
        /// 软帐云会员积分模块添加会员下载功能
        /// ID
        public virtual DataTable GetMemberShipList(int eShopId, bool isSave)
        {

            // isSave is written into the SQL as the literal 1 or 0, so only @EShopID is a
            // parameter. Subclasses may override this to join card data.
            string sql = string.Format(@"SELECT MemberShipID, EShopID, CardNumber, ShowName, CardHolder, Gender, MTel, CreateTime, Points, BranchID, CardType ,IsMember
                            FROM Plu_MemberShip
                            WHERE EShopID=@EShopID AND IsSave={0}
                            ORDER BY MemberShipID;",(isSave?1:0));
            this.Db.AddParameter("@EShopID", eShopId);
            return this.Db.ExecuteSQL(sql);
        }

        /// 保存下载的会员到临时表
        /// 会员积分模块会员下载
        /// 门店Id
        /// 会员列表
        public int SaveDownload(int eshopId, List<EShopCustomerModel> models)
        {
            // r counts the models that were committed, whether updated or newly inserted; skipped
            // duplicates are not counted.
            var r = 0;
            if (models != null&&models.Count>0)
                foreach (var model in models)
                {
                    // Each model gets its own transaction, so one member's failure or skip does
                    // not undo the members already committed.
                    this.Db.BeginTransaction();
                    try
                    {
                     // The match key is MTel when the model has a phone and CardNumber otherwise.
                     // For example, MTel "" with CardID "A01" checks CardNumber=A01, while MTel
                     // "138..." ignores the card number.
                     var sql = "IF EXISTS(SELECT 1 FROM Plu_MemberShip WITH(NOLOCK) WHERE EShopID=@EShopID AND " + ((string.IsNullOrEmpty(model.MTel)) ? " CardNumber=@CardNumber " : " MTel=@MTel ") + ") SELECT 1 ELSE SELECT 0";
                    this.Db.AddParameter("@EShopID", eshopId);
                    this.Db.AddParameter("@CardNumber", model.CardID);
                    this.Db.AddParameter("@MTel", model.MTel);
                    // A null Name becomes empty so that the byte conversion below cannot receive
                    // null.
                    model.Name = model.Name ?? string.Empty;
                    if (this.Db.ExecuteIntSQL(sql) == 1)
                    {
                        // CardHolder is limited to 100 bytes in the default encoding: the name is
                        // encoded, at most the first 100 bytes are taken, and these are decoded
                        // back. A 130-byte name keeps bytes 0–99.
                        var name = Encoding.Default.GetBytes(model.Name);
                        var entity = new MemberDownLoadModel
                        {
                            EShopID = eshopId,
                            CardNumber = model.CardID,
                            ShowName = model.ShowName,
                            CardHolder = Encoding.Default.GetString(name,0,name.Length>100?100:name.Length),
                            Gender = model.Gender,
                            MTel = model.MTel,
                            IsMember = Convert.ToInt32(model.IsMember),
                            Birthday = string.IsNullOrEmpty(model.Birthday) ? "1970-01-01 00:00:00" : model.Birthday,
                            Province = model.Province,
                            City = model.City,
                            Remark = StringHelper.SubString(model.Remark ?? string.Empty, 256),
                            Address = model?.Address ?? string.Empty
                        };
                        // The WHERE key columns mirror the match key chosen for the existence
                        // check above, so the update hits the row that was found.
                        var where = new string[] { };
                        // Only these nine columns are overwritten on an existing row; Points,
                        // CreateTime, BranchID, CardType, IsSave and ErrMsg keep their stored
                        // values.
                        var updateFields = new string[] {
                                                    "ShowName",
                                                    "Birthday",
                                                    "Address",
                                                    "CardHolder",
                                                    "Gender",
                                                    "City",
                                                    "Province",
                                                    "Remark",
                                                    "IsMember"
                                                    };
                        if (string.IsNullOrEmpty(model.MTel))
                            where = new string[] { "EShopID", "CardNumber" };
                        else
                            where = new string[] { "EShopID", "MTel" };
                        // DBUtils.UpdateAppoint gets this DAL, the table name, the entity, the
                        // field list and the key columns, and the transaction is committed right
                        // after it.
                        DBUtils.UpdateAppoint(this, "Plu_MemberShip", entity, updateFields, where);
                        this.Db.CommitTransaction();
                        r++;
                    }
                    else
                    {
                            // New rows take BranchID and CardType from the shop's first
                            // configuration row, the one with the lowest CfgID.
                            var sql1 = "SELECT TOP 1 CfgID,EShopID,BranchID,CardType FROM dbo.Plu_MemberShipCfg WHERE EShopID=@EShopID ORDER BY CfgID";
                            this.Db.AddParameter("@EShopID", eshopId);
                            var row = this.Db.ExecuteSingleRowSQL(sql1);
                            var name = Encoding.Default.GetBytes(model.Name);
                            // A new row starts with IsSave false and an empty ErrMsg, so it
                            // appears among the unsaved rows until ModifyStatus marks it.
                            var entity = new MemberDownLoadModel
                        {
                            EShopID = eshopId,
                            CardNumber=model.CardID,
                            ShowName=model.ShowName,
                            CardHolder = Encoding.Default.GetString(name, 0, name.Length>100?100:name.Length),
                            Gender=model.Gender,
                            MTel = model.MTel,
                            CreateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                            Points = model.Points,
                            Birthday = string.IsNullOrEmpty(model.Birthday) ? "1970-01-01 00:00:00" : model.Birthday,
                            Province = model.Province,
                            City = model.City,
                                IsMember = Convert.ToInt32(model.IsMember),
                            District=string.Empty,
                            Remark = StringHelper.SubString(model.Remark ?? string.Empty, 256),
                            Address = model?.Address ?? string.Empty, 
                                BranchID = row["BranchID"]?.ToString()??string.Empty,
                                CardType=row["CardType"]?.ToString()??string.Empty,
                            IsSave = false,
                            ErrMsg=string.Empty
                        };
                        // The returned id is the new MemberShipID and is used in the race check
                        // below. The four names passed last are left out of the insert.
                        var id = DBUtils.InsertReturn(this,"Plu_MemberShip",entity,new string[] { "ZTID", "IsReporting", "DoQuery", "IsMTel"});
                        // After inserting, the same match key is checked again for an older row (a
                        // lower MemberShipID). If two downloads insert the same phone as ids 50
                        // and 51, the insert that got 51 finds 50, rolls back and is not counted,
                        // so the earlier row is kept.
                        sql = "IF EXISTS(SELECT 1 FROM Plu_MemberShip WITH(NOLOCK) WHERE EShopID=@EShopID AND " + ((string.IsNullOrEmpty(model.MTel)) ? " CardNumber=@CardNumber " : " MTel=@MTel ") + " AND MemberShipID < @MemberShipID) SELECT 1 ELSE SELECT 0";
                            this.Db.AddParameter("@EShopID", eshopId);
                            this.Db.AddParameter("@CardNumber", model.CardID);
                            this.Db.AddParameter("@MTel", model.MTel);
                            this.Db.AddParameter("@MemberShipID", id);
                            if (this.Db.ExecuteIntSQL(sql) == 1)
                        {
                                this.Db.RollbackTransaction();
                                continue;
                        }
                        this.Db.CommitTransaction();
                        r++;
                    }
                }
                catch (Exception ex)
                {
                        // Any error rolls back the open transaction, is logged with the card id
                        // and show name, and is rethrown. Later models are then not processed, but
                        // members committed earlier stay in the table.
                        if (this.Db.HasBegunTransaction)
                            this.Db.RollbackTransaction();
                        LogUtils.ErrorFormat("保存会员下载临时数据失败，事务已回滚，会员卡ID：{0}，展示姓名：{1}。{2}", model.CardID, model.ShowName, ex.ToString());
                        throw ex;
                }
                }
            return r;
        }

        public List<MemberShipModel> GetMembers(List<string> param)
        {
            var paramNameList = new List<string>();
            var i = 0;
            foreach(var value in param)
            {
                var valueName = "@MemberShipID" + i.ToString();
                this.Db.AddParameter(valueName, value);
                paramNameList.Add(valueName);
                i++;
            }
            var sql = "SELECT MemberShipID, EShopID, CardNumber, ShowName, CardHolder, Gender, MTel, CreateTime, Points, Birthday, Province, City, District, Address, BranchID, CardType, IsSave, ErrMsg,CardID, Remark FROM Plu_MemberShip WHERE MemberShipID IN ({0}) ";
            var listResult = ConvertUtils.DataTableToList<MemberShipModel>(this.Db.ExecuteSQL(string.Format(sql, string.Join(",", paramNameList))));
            return listResult;
        }

        /// <summary>
        /// param holds the ids that saved successfully and errors holds the failures with their
        /// messages; both sets are written in a single batch.
        /// </summary>
        public void ModifyStatus(List<string> param,List<SaveVipCardErrorEntity> errors)
        {
            var paramNameList = new List<string>();
            var paramNameList1 = new List<string>();
            // One counter runs across both loops, so the error parameters continue the numbering
            // after the ids and the names never collide.
            var i = 0;
            foreach (var value in param)
            {
                var valueName = "@MemberShipID" + i.ToString();
                this.Db.AddParameter(valueName, value);
                paramNameList.Add(valueName);
                i++;
            }
            foreach(var value in errors)
            {
                var valueName = "@MemberShipID" + i.ToString();
                this.Db.AddParameter(valueName, value.MemberShipID);
                var valueName1 = "@ErrMsg" + i.ToString();
                this.Db.AddParameter(valueName1, value.Message);
                // Each error becomes one VALUES tuple, "(CAST(@ErrMsg2 AS VARCHAR(200)),@MemberShipID2)";
                // the join below puts "),(" between the tuples.
                paramNameList1.Add("CAST(" + valueName1 + " AS VARCHAR(200))," + valueName);
                i++;
            }
            var sql = string.Empty;
            // Successful rows are marked IsSave=1 and any old error message is cleared.
            if (paramNameList!=null&&paramNameList.Any())
                sql += string.Format("UPDATE Plu_MemberShip SET IsSave=1,ErrMsg='' WHERE MemberShipID IN ({0})",string.Join(",",paramNameList));
            if (paramNameList1 != null && paramNameList1.Any())
            {
                // The failures are loaded into a table variable with one VALUES tuple per error,
                // then joined back to Plu_MemberShip so that only ErrMsg is set; their IsSave is
                // left as it was.
                sql += string.Format(" DECLARE @TEMP TABLE(ErrMsg VARCHAR(200),MemberShipID INT) INSERT INTO @TEMP VALUES({0}) ",string.Join("),(",paramNameList1));
                sql += "UPDATE A SET A.ErrMsg=B.ErrMsg FROM Plu_MemberShip A,@TEMP B WHERE A.MemberShipID = B.MemberShipID ";
            }
            // When both lists are empty nothing is run.
            if (string.IsNullOrEmpty(sql))
                return;
            this.Db.ExecuteNonQuerySQL(sql);
        }

        /// 获取会员展示表数据
        /// 软帐云会员积分模块添加会员下载功能
        public DataTable GetBtypeList(MemberDownLoadModel model)
        {
            // Each filter is added only when its field is set. Text filters are substring LIKE
            // matches, so CardNumber "12" matches "A123".
            var strWhere = string.Empty;
            if (model.EShopID > 0)
            {
                this.Db.AddParameter("@EShopID", model.EShopID);
                strWhere += " AND EShopID = @EShopID ";
            }
            if (!string.IsNullOrEmpty(model.CardNumber))
            {
                this.Db.AddParameter("@CardNumber", "%" + model.CardNumber + "%");
                strWhere += " AND CardNumber LIKE @CardNumber ";
            }
            if (!string.IsNullOrEmpty(model.CardHolder))
            {
                this.Db.AddParameter("@CardHolder", "%" + model.CardHolder + "%");
                strWhere += " AND CardHolder LIKE @CardHolder ";
            }
            if (!string.IsNullOrEmpty(model.MTel))
            {
                this.Db.AddParameter("@MTel", "%" + model.MTel + "%");
                strWhere += " AND MTel LIKE @MTel ";
            }
            // -1 means no filter on IsMember; any other value filters on its integer value.
            if (model.IsMember != -1)
            {
                this.Db.AddParameter("@IsMember", Convert.ToInt32(model.IsMember));
                strWhere += " AND IsMember = @IsMember ";
            }
            // IsMTel -1 means no phone filter, 1 keeps rows that have a non-empty phone, and any
            // other value keeps rows whose phone is null or empty.
            if (model.IsMTel != -1)
                if (model.IsMTel == 1)
                    strWhere += " AND NOT (MTel IS NULL OR MTel='') ";
                else
                    strWhere += " AND (MTel IS NULL OR MTel='') ";
            // Gender 1 and 2 are shown as text and any other value as empty, IsMember 1 is shown
            // as yes and everything else as no, and a constant Mult column of 0 is added. The
            // newest rows come first.
            var sql = string.Format(@"SELECT 0 AS Mult,MemberShipID, EShopID, CardNumber, ShowName, CardHolder, (CASE Gender WHEN 1 THEN  '男' WHEN 2 THEN '女' ELSE '' END) AS Gender , MTel, CreateTime, Points, Birthday, Province, City, District, Address, BranchID, CardType,IsSave ,ErrMsg ,IsMember ,(CASE IsMember WHEN 1 THEN '是' ELSE '否' END) AS IsMemberStr FROM Plu_MemberShip WHERE 1=1 {0} ORDER BY MemberShipID DESC",strWhere);
            return this.Db.ExecuteSQL(sql);
        }

        /// <summary>
        /// The base version returns null; implementations may override it.
        /// </summary>
        public virtual DataRow GetCardType(string cardNum)
        {
            return null;
        }

        /// 根据会员卡号，获取会员卡对象
        public virtual DataRow GetCard(string cardNo)
        {
            // The base version returns null; MemberDownLoadDAL overrides it with a VipCards
            // lookup.
            return null;
        }

        public bool IsSaved(int memberShipID)
        {
            // The result is true only when the row exists and has IsSave=1; a missing row gives a
            // null scalar and therefore false.
            this.Db.AddParameter("@MemberShipID", memberShipID);
            var sql = "SELECT 1 FROM Plu_MemberShip WHERE MemberShipID=@MemberShipID AND IsSave=1; ";
            var r = this.Db.ExecuteScalerSQL(sql);
            if (r == null)
                return false;
            return r.ToInt() > 0;
        }
    }
}
