/*
 * Turns online-shop orders in Plu_EShopOrderBill and its detail tables into ERP vouchers and sales
 * orders, then tracks them through posting and delivery, entirely by composing T-SQL batches and
 * running them on Db. The path is: SaveBillIndex or SaveOrderIndex writes a draft header and links
 * the orders in Plu_EShopBillRelation, SaveBillDetail fills the detail lines for that header's
 * VchCode, and PostBill or PostWMSBill posts it. GetDeliveryBills, GetDeliveryInfo and
 * UpdateOrderDeliveryStatus then read and advance the order state. Order status moves from 0 (not
 * linked) to 1 (voucher created) to 2 (posted or delivered) to 3 (set by
 * UpdateOrderDeliveryStatus), and the relation table is the state the methods share. VersionNo is
 * read once from sysdata and switches extra columns on for newer data, and SysConfig must be set
 * before SaveBillDetail runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Carpa.Web.Script;
using Newtonsoft.Json;
using System.Data.SqlTypes;
using SellaTix.Model;
using SellaTix.Utils;

using SellaTix.Interface;
using StructureMap;
using Carpa;
using SellaTix.Model.SysSet;
using SellaTix.Model.Enumeration;

namespace SellaTix.DAL.Order
{
    public class HHCreateBillDAL : DALParent
    {
        //创建销售单
        public SysSetModel SysConfig;
        public HHCreateBillDAL() : base()
        {

        }

        public HHCreateBillDAL(DbHelper db) : base(db)
        {

        }
        /// <summary>
        /// Lazily reads the VersionNo row of sysdata on first use and caches it in the static
        /// field, so all instances in the process share one value and a later change in the
        /// database is not seen until restart. Callers parse the four characters that start seven
        /// from the end: a value ending in 1310abc yields 1310. A value shorter than seven
        /// characters, or with non-digits there, makes that parse throw.
        /// </summary>
        private string VersionNo
        {
            get
            {
                // An empty string counts as unset, so the query repeats until a non-empty value
                // has been cached.
                if (string.IsNullOrEmpty(versionNo))
                {
                    versionNo = Db.ExecuteFirstRowSQL("SELECT SubValue FROM dbo.sysdata WHERE SubName='VersionNo'")[0].ToString();
                }
                return versionNo;
            }
        }
        private static string versionNo = null;
        /// <summary>
        /// Maps negative return codes of the posting procedure to error texts. PostBill writes the
        /// matched text into ErrMsg of the linked orders, while PostWMSBill only logs it; a code
        /// not in the map gets a generic text carrying the raw number.
        /// </summary>
        private static Dictionary<int, string> PostError = new Dictionary<int, string>()
            {
                {-1,"过账后会产生负库存"},
                {-3,"录入的商品基本单位数量为0"},
                {-5,"成本单价为0"},
                {-6,"明细码数量合计和数量不等"},
                {-11,"期初建账没有完成"},
                {-12,"单据日期在本月开始日期之前"},
                {-13,"单据日期不在本年内"},
                {-105,"虚拟库存数量为负"},
                {-139,"开启多级审核，不能过账"},
                {-301,"有商品是严格序列号管理。序列号数量与数量不等"},
            };

        /// <summary>
        ///     存入草稿[汇总生成]
        /// </summary>
        /// <param name="billIDs">网店订单ID列表</param>
        /// <param name="billType">单据类型</param>
        /// <param name="operatorID">操作员ID</param>
        /// <param name="createSummarys">合并要素</param>
        /// <returns>单据VchCode</returns>
        public long SaveBillIndex(List<long> billIDs, int billType, string operatorID, List<BillCreateSummary> createSummarys)
        {
            // Supplies the function name written to BR_ACTIONLOG for the voucher type. Any other
            // type is logged under the fallback name bound at @BillName.
            var dicType = new Dictionary<int, string>() { { 11, "销售单" }, { 36, "一般费用单" }, { 45, "销售退货单" } };
            var sqlOther = string.Empty;//汇总生成的单据编码，摘要，单据日期，业务员ID，门店ID所需的sql语句
            var summary = string.Empty;
            var deptSql = string.Empty;
            // With several orders, every header field comes from the first order, because only
            // billIDs[0] is bound to @billID. The bill number is freshly allocated, the total is
            // summed over all orders, the summary keeps its DECLARE default and createSummarys is
            // ignored. An empty list reaches the single-order branch and then throws at
            // billIDs[0].
            if (billIDs.Count > 1)//多张网店订单汇总生成
            {
                // The appended SQL overwrites @BillCode with a number from p_hh_GetVchNumber and
                // f_getbillnumber for @billType and @BillDate, so it has to run after the SELECT
                // that fills @BillDate. @Total becomes the sum of Total plus BuyFreight: orders of
                // 100+10 and 50+0 give 160.
                sqlOther = string.Format(@"DECLARE @vchNumber INT=0
                                    EXEC dbo.p_hh_GetVchNumber 2,0,0,@billType, @BillDate,'',@vchNumber OUT,''
                                    SELECT @BillCode = dbo.f_getbillnumber(@billType, @BillDate, @vchNumber, '')
                                    SELECT @Total=SUM(Total)+SUM(BuyFreight) FROM Plu_EShopOrderBill WHERE BillID IN({0})", string.Join(",", billIDs));
            }
            else//按规则拼接
            {
                // For a single order, the voucher keeps the order's own OrderCode. The summary
                // concatenates the chosen columns in the order they appear in createSummarys,
                // separated by ';'.
                var way = new List<string>();
                var needJoin = false;
                // For example, [PlateTradeNo, ReceiveName] fills way with EShopBillCode and
                // Receiver, which gives @Summary=EShopBillCode+';'+Receiver. Because Receiver
                // needs the buyer-info join, needJoin is set. Values not matched by any branch add
                // nothing.
                foreach (var item in createSummarys)
                {
                    if (item == BillCreateSummary.BuyerMsg)
                        way.Add("BuyerMessage");
                    else if (item == BillCreateSummary.ContactWay)
                    {
                        way.Add("MTel");
                        needJoin = true;
                    }
                    else if (item == BillCreateSummary.EShopBillSummary)
                        way.Add("Remark");
                    else if (item == BillCreateSummary.PlateTradeNo)
                        way.Add("EShopBillCode");
                    else if (item == BillCreateSummary.ReceiveAddress)
                    {
                        way.Add("Province+City+District+Address");
                        needJoin = true;
                    }
                    else if (item == BillCreateSummary.ReceiveName)
                    {
                        way.Add("Receiver");
                        needJoin = true;
                    }
                    else if (item == BillCreateSummary.LogisticNo)
                    {
                        way.Add("LogisticsCode");
                        needJoin = true;
                    }
                    else if (item == BillCreateSummary.LogisticCompany)
                    {
                        way.Add("LogisticsName");
                        needJoin = true;
                    }
                    else if (item == BillCreateSummary.DingDingTMSDeliverNo)
                    {
                        way.Add("DDTMSDeliveryCode");
                        needJoin = true;
                    }
                    // needJoin is never reset, so once any field from the buyer-info table is
                    // chosen the join stays in place; the join is LEFT, so an order with no
                    // Plu_EShopOrderBuyInfo row still selects its header and those fields read as
                    // NULL.
                    if (needJoin)
                        deptSql = " LEFT JOIN Plu_EShopOrderBuyInfo bi ON b.BillID=bi.BillID ";
                }
                // The fragment is spliced directly after the SELECT list below, hence its leading
                // comma. With no chosen fields the summary becomes an empty string rather than the
                // default text. It lands in a VARCHAR(256) variable, so longer text is cut at 256
                // characters.
                summary = string.Format(",@Total=Total+BuyFreight,@Summary={0}", way.Count == 0 ? "''" : string.Join("+';'+", way));
            }
            // When the VersionNo digits are at or above 1310, an fctotal column is added and
            // filled with the same @Total. The column list and the VALUES list each get their
            // addition from this flag, so both must change together.
            bool doubleMoney = Convert.ToInt32(VersionNo.Substring(VersionNo.Length - 7, 4)) >= 1310;
            // One batch does the following in turn. It reads the header fields from the bound
            // order and falls back to the shop's configured BTypeID when the order's is empty. It
            // takes the department from the salesman's employee row and the gathering unit from
            // the btype row, using BTypeID itself when that is empty. It then inserts the header
            // with draft=1, logs it, and selects the new identity as the only result.
            var saveSql = @"DECLARE @BillCode VARCHAR(100)='',@Summary VARCHAR(256)='网店订单汇总生成',@BillDate VARCHAR(20)='',@BTypeID VARCHAR(50)='',@EShopID INT=0,
                           @ElyID VARCHAR(50)='',@WhsID VARCHAR(50)='',@Total DECIMAL(20,2)=0,@VchCode BIGINT=0,@DeptID VARCHAR(50)='',@GatherBtypeId VARCHAR(50)=''
                           SELECT @BillCode=OrderCode,@BillDate=BillDate,@EShopID=EShopID,@BTypeID=BTypeID,@ElyID=ElyID,@WhsID=WhsID" + summary + @" FROM dbo.Plu_EShopOrderBill b" + deptSql + @" WHERE b.BillID=@billID
                           IF @BTypeID=''
                                SELECT @BTypeID=BTypeID FROM Plu_SS_BillCreateCfg WHERE EShopID=@EShopID
                            " + sqlOther + @"
                            SELECT @DeptID=Department FROM dbo.employee WHERE etypeid=@ElyID
                            SELECT @GatherBtypeId=GatherBtypeId FROM  dbo.btype WHERE btypeid=@BTypeID
                            IF @GatherBtypeId=''
                                SET @GatherBtypeId=@BTypeID
                            INSERT INTO dbo.Dlyndx( Date , Number ,VchType ,summary ,btypeid ,etypeid ,ktypeid ,draft ,Total" + (doubleMoney ? ",fctotal" : string.Empty) + @",DeptID,lsRetail,GatherBtypeId,GatheringDate,InputNo,PostNo,ifcheck,VchtypeState,period)
                            VALUES  ( @BillDate,@BillCode,@billType,@Summary,@BTypeID,@ElyID,@WhsID,1,@Total" + (doubleMoney ? ",@Total" : string.Empty) + @",@DeptID,10,@GatherBtypeId,@BillDate,@OperatorID,@OperatorID,'',2,0)
                            SELECT @VchCode=SCOPE_IDENTITY()
                            IF @VchCode>0
                                INSERT INTO dbo.BR_ACTIONLOG( FUNNAME ,ACTNAME ,ACTDATE ,ACTORIP ,ACTOPER ,COMNAME ,COMMENT ,Vchcode)
                                VALUES( @BillName ,'存入草稿' ,CONVERT(varchar(100), GETDATE(), 120) ,'' ,@OperatorID ,'' ,'单据号：'+@BillCode ,@Vchcode)
                            SELECT @VchCode";
            // @BillType serves as the inserted VchType, as the type passed to number allocation in
            // the merged case, and as the key for the log's function name.
            Db.AddParameter("@BillType", billType);
            Db.AddParameter("@billID", billIDs[0]);
            Db.AddParameter("@OperatorID", operatorID);
            Db.AddParameter("@BillName", dicType.ContainsKey(billType) ? dicType[billType] : "其他单据");
            // SCOPE_IDENTITY returns the identity created by this batch's own insert, not one
            // created by a trigger, so vchCode is the new voucher's Vchcode. The linking batch
            // runs only when it is positive.
            var vchCode = Convert.ToInt64(Db.ExecuteFirstRowSQL(saveSql)[0]);
            if (vchCode > 0)
            {
                // Builds one row per order from the joined IDs: billIDs [5,9] yields INSERT INTO
                // @billIDList VALUES(5),(9). Each order then gets a relation row holding the
                // Vchcode, the bill number read back from Dlyndx, and the type. It is also set to
                // OrderStatus=1 with ErrMsg cleared and given a log line. GetDeliveryBills later
                // uses that stored number to re-link.
                saveSql = string.Format(@"DECLARE @billIDList TABLE(billID BIGINT) INSERT INTO @billIDList VALUES({0})
                                     INSERT INTO dbo.Plu_EShopBillRelation( BillID ,LCBillNO,LCBillCode,LCBillType)
                                     SELECT billID,@VchCode,(SELECT Number FROM dbo.Dlyndx WHERE Vchcode=@VchCode),@billType FROM @billIDList
                                     UPDATE e SET OrderStatus=1,ErrMsg='' FROM Plu_EShopOrderBill e INNER JOIN @billIDList l ON e.billID=l.billID 
                                     INSERT INTO dbo.Plu_EShopOrderLog( BillID, LogTime, Content )
                                     SELECT billID,@OperateTime,'生成单据' FROM @billIDList
                                    ", string.Join("),(", billIDs));
                // The linking batch binds @VchCode, @BillType and @OperateTime itself;
                // @OperateTime comes from the application server's clock, not the database's.
                Db.AddParameter("@VchCode", vchCode);
                Db.AddParameter("@BillType", billType);
                Db.AddParameter("@OperateTime", DateTime.Now);
                Db.ExecuteNonQuerySQL(saveSql);
            }
            // A result of 0 means no header was created, and then no order was linked or changed.
            return vchCode;
        }

        /// <summary>
        ///     存入草稿[汇总生成]独有
        /// </summary>
        /// <param name="billIDs">网店订单ID列表</param>
        /// <param name="billType">单据类型</param>
        /// <param name="operatorID">操作员ID</param>
        /// <param name="createSummarys">合并要素</param>
        /// <returns>单据VchCode</returns>
        public long SaveOrderIndex(List<long> billIDs, int billType, string operatorID, List<BillCreateSummary> createSummarys)
        {
            // Follows the same flow as SaveBillIndex but writes the header to DlyndxOrder. The
            // type map adds type 8 for the log's function name.
            var dicType = new Dictionary<int, string>() { { 8, "销售订单" }, { 11, "销售单" }, { 36, "一般费用单" }, { 45, "销售退货单" } };
            var sqlOther = string.Empty;//汇总生成的单据编码，摘要，单据日期，业务员ID，门店ID所需的sql语句
            var summary = string.Empty;
            var deptSql = string.Empty;
            if (billIDs.Count > 1)//多张网店订单汇总生成
            {
                // In the merged case, the number is always allocated from the series of type 8,
                // whatever billType is. The VchType column below still receives @billType.
                sqlOther = string.Format(@"DECLARE @vchNumber INT=0
                                    EXEC dbo.p_hh_GetVchNumber 2,0,0,8, @BillDate,'',@vchNumber OUT,''
                                    SELECT @BillCode = dbo.f_getbillnumber(8, @BillDate, @vchNumber, '')
                                    SELECT @Total=SUM(Total)+SUM(BuyFreight) FROM Plu_EShopOrderBill WHERE BillID IN({0})", string.Join(",", billIDs));
            }
            else//按规则拼接
            {
                var way = new List<string>();
                var needJoin = false;
                foreach (var item in createSummarys)
                {
                    if (item == BillCreateSummary.BuyerMsg)
                        way.Add("BuyerMessage");
                    else if (item == BillCreateSummary.ContactWay)
                    {
                        way.Add("MTel");
                        needJoin = true;
                    }
                    else if (item == BillCreateSummary.EShopBillSummary)
                        way.Add("Remark");
                    else if (item == BillCreateSummary.PlateTradeNo)
                        way.Add("EShopBillCode");
                    else if (item == BillCreateSummary.ReceiveAddress)
                    {
                        way.Add("Province+City+District+Address");
                        needJoin = true;
                    }
                    else if (item == BillCreateSummary.ReceiveName)
                    {
                        way.Add("Receiver");
                        needJoin = true;
                    }
                    else if (item == BillCreateSummary.LogisticNo)
                    {
                        way.Add("LogisticsCode");
                        needJoin = true;
                    }
                    else if (item == BillCreateSummary.LogisticCompany)
                    {
                        way.Add("LogisticsName");
                        needJoin = true;
                    }
                    else if (item == BillCreateSummary.DingDingTMSDeliverNo)
                    {
                        way.Add("DDTMSDeliveryCode");
                        needJoin = true;
                    }
                    if (needJoin)
                        deptSql = " LEFT JOIN Plu_EShopOrderBuyInfo bi ON b.BillID=bi.BillID ";
                }
                summary = string.Format(",@Total=Total+BuyFreight,@Summary={0}", way.Count == 0 ? "''" : string.Join("+';'+", way));
            }
            bool doubleMoney = Convert.ToInt32(VersionNo.Substring(VersionNo.Length - 7, 4)) >= 1310;
            // Compared with the voucher header, this one also sets ToDate to the bill date, uses
            // draft 0 instead of 1, and writes no PostNo, lsRetail or gathering columns.
            var saveSql = @"DECLARE @BillCode VARCHAR(100)='',@Summary VARCHAR(256)='网店订单汇总生成',@BillDate VARCHAR(20)='',@BTypeID VARCHAR(50)='',@EShopID INT=0,
                           @ElyID VARCHAR(50)='',@WhsID VARCHAR(50)='',@Total DECIMAL(20,2)=0,@VchCode BIGINT=0,@DeptID VARCHAR(50)='',@GatherBtypeId VARCHAR(50)=''
                           SELECT @BillCode=OrderCode,@BillDate=BillDate,@EShopID=EShopID,@BTypeID=BTypeID,@ElyID=ElyID,@WhsID=WhsID" + summary + @" FROM dbo.Plu_EShopOrderBill b" + deptSql + @" WHERE b.BillID=@billID
                           IF @BTypeID=''
                                SELECT @BTypeID=BTypeID FROM Plu_SS_BillCreateCfg WHERE EShopID=@EShopID
                            " + sqlOther + @"
                            SELECT @DeptID=Department FROM dbo.employee WHERE etypeid=@ElyID
                            SELECT @GatherBtypeId=GatherBtypeId FROM  dbo.btype WHERE btypeid=@BTypeID
                            IF @GatherBtypeId=''
                                SET @GatherBtypeId=@BTypeID
                            INSERT INTO dbo.DlyndxOrder( Date ,ToDate, Number ,VchType ,summary ,btypeid ,etypeid ,ktypeid ,draft ,Total" + (doubleMoney ? ",fctotal" : string.Empty) + @" ,DeptID,InputNo,ifcheck,VchtypeState,period)
                            VALUES  ( @BillDate,@BillDate,@BillCode,@billType,@Summary,@BTypeID,@ElyID,@WhsID,0,@Total" + (doubleMoney ? ",@Total" : string.Empty) + @",@DeptID,@OperatorID,'',2,0)
                            SELECT @VchCode=SCOPE_IDENTITY()
                            IF @VchCode>0
                                INSERT INTO dbo.BR_ACTIONLOG( FUNNAME ,ACTNAME ,ACTDATE ,ACTORIP ,ACTOPER ,COMNAME ,COMMENT ,Vchcode)
                                VALUES( @BillName ,'存入草稿' ,CONVERT(varchar(100), GETDATE(), 120) ,'' ,@OperatorID ,'' ,'单据号：'+@BillCode ,@Vchcode)
                            SELECT @VchCode";
            Db.AddParameter("@BillType", billType);
            Db.AddParameter("@billID", billIDs[0]);
            Db.AddParameter("@OperatorID", operatorID);
            Db.AddParameter("@BillName", dicType.ContainsKey(billType) ? dicType[billType] : "其他单据");
            var vchCode = Convert.ToInt64(Db.ExecuteFirstRowSQL(saveSql)[0]);
            if (vchCode > 0)
            {
                // The bill number stored on each relation row is read back from DlyndxOrder, the
                // table the header went to. GetDeliveryBills uses it to re-link type-8 links.
                saveSql = string.Format(@"DECLARE @billIDList TABLE(billID BIGINT) INSERT INTO @billIDList VALUES({0})
                                     INSERT INTO dbo.Plu_EShopBillRelation( BillID ,LCBillNO,LCBillCode,LCBillType)
                                     SELECT billID,@VchCode,(SELECT Number FROM dbo.DlyndxOrder WHERE Vchcode=@VchCode),@billType FROM @billIDList
                                     UPDATE e SET OrderStatus=1,ErrMsg='' FROM Plu_EShopOrderBill e INNER JOIN @billIDList l ON e.billID=l.billID 
                                     INSERT INTO dbo.Plu_EShopOrderLog( BillID, LogTime, Content )
                                     SELECT billID,@OperateTime,'生成单据' FROM @billIDList
                                    ", string.Join("),(", billIDs));
                Db.AddParameter("@VchCode", vchCode);
                Db.AddParameter("@BillType", billType);
                Db.AddParameter("@OperateTime", DateTime.Now);
                Db.ExecuteNonQuerySQL(saveSql);
            }
            return vchCode;
        }

        /// <summary>
        ///     存入草稿[单据生成规则]
        /// </summary>
        /// <param name="billID">网店订单ID</param>
        /// <param name="operatorID">操作员ID</param>
        /// <returns>单据VchCode</returns>
        public long CreateExpenseBill(long billID, string operatorID)
        {
            // This fctotal switch also requires the ShangGuan product setting, unlike the one in
            // the header methods.
            bool doubleMoney = Convert.ToInt32(VersionNo.Substring(VersionNo.Length - 7, 4)) >= 1310 &&
                DefaultSetting.Product == ERPProduct.ShangGuan;
            // Creates one voucher of type 125 in Dlyndx for a single order. The header has total
            // Total+BuyFreight, a summary naming the order's code, an empty warehouse, and the
            // shop's FinanceID from Plu_SS_BillCreateCfg. If no identity comes back, the batch
            // returns before selecting anything. Otherwise it links and logs the order, sets
            // OrderStatus=1, and writes +@Total on FinanceID. It then adds either -Total for each
            // Plu_EShopMulAccounts row of the order, or, when there are none, a single -@Total
            // line on a fixed account: accounts of 60 and 40 on a 100 order give +100, -60 and
            // -40.
            var sql = @"DECLARE @VchCode BIGINT=0,@Summary VARCHAR(256)='',@BillCode VARCHAR(50)='',@BillDate VARCHAR(20)='',@FinanceID VARCHAR(50)='',@EShopID INT=0
                        ,@Total DECIMAL(20,2)=0,@ElyID VARCHAR(50)='',@BTypeID VARCHAR(50)=''
                        SELECT @BillCode=OrderCode,@BillDate=BillDate,@EShopID=EShopID,@Total=Total+BuyFreight,@ElyID=ElyID,@BTypeID=BTypeID FROM dbo.Plu_EShopOrderBill WHERE BillID=@billID
                        SET @Summary='由订单['+@BillCode+']生成的会计凭证'
                        IF @BTypeID=''
                            SELECT @BTypeID=BTypeID FROM Plu_SS_BillCreateCfg WHERE EShopID=@EShopID
                        SELECT @FinanceID=FinanceID FROM dbo.Plu_SS_BillCreateCfg WHERE EShopID=@EShopID
                        INSERT INTO dbo.Dlyndx( Date , Number ,VchType ,summary,btypeid,etypeid,ktypeid ,draft ,Total,lsRetail,InputNo,PostNo,ifcheck,VchtypeState,period)
                            VALUES( @BillDate,@BillCode,125,@Summary,@BTypeID,@ElyID,'',1,@Total,10,@OperatorID,@OperatorID,'',2,0)
                        SELECT @VchCode=SCOPE_IDENTITY()
                        IF ISNULL(@VchCode,0)=0 RETURN
                        INSERT INTO dbo.Plu_EShopBillRelation(BillID, LCBillNO, LCBillType)VALUES(@billID, @VchCode,125)
                        INSERT INTO dbo.Plu_EShopOrderLog( BillID, LogTime, Content )VALUES(@billID, @OperateTime,'生成单据')
                        UPDATE e SET OrderStatus = 1 FROM Plu_EShopOrderBill e WHERE BillID=@BillID 
                        INSERT INTO dbo.BakDly( Vchcode ,date,atypeid,btypeid ,total" + (doubleMoney ? ",fctotal" : string.Empty) + @",usedtype ,Vchtype,unit)
	                            VALUES(@Vchcode,@BillDate,@FinanceID,@btypeid,@Total" + (doubleMoney ? ",@Total" : string.Empty) + @",1,125,0)
                        
                        IF EXISTS(SELECT 1 FROM Plu_EShopMulAccounts WHERE billID=@BillID)
                            INSERT INTO dbo.BakDly( Vchcode,date ,atypeid,btypeid ,total" + (doubleMoney ? ",fctotal" : string.Empty) + @",usedtype ,Vchtype,unit )
	                        SELECT @Vchcode,@BillDate,AccountID,@btypeid,-Total" + (doubleMoney ? ",-Total" : string.Empty) + @",1,125,0
	                        FROM dbo.Plu_EShopMulAccounts WHERE billID =@BillID 
                        ELSE 
                            INSERT INTO dbo.BakDly( Vchcode ,date,atypeid,btypeid ,total" + (doubleMoney ? ",fctotal" : string.Empty) + @",usedtype ,Vchtype,unit)
                            VALUES(@Vchcode,@BillDate,'0000100005',@btypeid,-@Total" + (doubleMoney ? ",-@Total" : string.Empty) + @",1,125,0)
                        SELECT @VchCode";
            // The relation row written in this batch has no LCBillCode, so the number-based
            // re-link in GetDeliveryBills never matches it.
            Db.AddParameter("@billID", billID);
            Db.AddParameter("@OperatorID", operatorID);
            Db.AddParameter("@OperateTime", DateTime.Now);
            // Returns the Vchcode produced by the batch's final SELECT.
            return Convert.ToInt64(Db.ExecuteFirstRowSQL(sql)[0]);
        }

        /// <summary>
        /// Writes a placeholder sales order dated today: type 8, number STOCKPUSH, draft 0,
        /// AuditState 1, with a fixed do-not-touch warning in summary and comment. It then adds one
        /// BakDlyOrder line per stock entry holding that entry's locked quantity. No e-shop order
        /// is linked or changed.
        /// </summary>
        public long CreateSaleOrder(List<Model.Api.Callara.Stock> stocks)
        { 
            var sql = @"INSERT INTO dbo.DlyNdxOrder( Date , Number ,VchType ,summary ,Comment ,draft , OrderOver ,VchtypeState ,AuditState)
                        VALUES(@BillDate,'STOCKPUSH',8,'虚拟库存占用订单，勿调用，勿操作','虚拟库存占用订单，勿调用，勿操作',0,0,2,1)
                        SELECT SCOPE_IDENTITY()";
            Db.AddParameter("@OperatorID", "00000");
            Db.AddParameter("@OperateTime", DateTime.Now);
            // The bill date is the server's local date formatted as yyyy-MM-dd.
            Db.AddParameter("@BillDate", DateTime.Today.ToString("yyyy-MM-dd"));
            var vckCode = Convert.ToInt64(Db.ExecuteFirstRowSQL(sql)[0]);
            if (vckCode > 0)
            {
                foreach (var stock in stocks)
                {
                    // Entries with a null or empty SKUID add no line, so a list made only of those
                    // leaves a header without lines.
                    if (!string.IsNullOrEmpty(stock.SKUID))
                    {
                        // SKUID is split on '_'. The first part is the product ID, and the third
                        // part becomes kwtypeid only when there are exactly three parts. P1_A_7
                        // gives P1 and 7, while P1_A or P1_A_7_8 give P1 and an empty kwtypeid.
                        var idArr = stock.SKUID.Split('_');
                        var ptid = idArr[0];
                        var pstutas = idArr.Length == 3 ? idArr[2] : string.Empty;
                        Db.AddParameter("@VchCode", vckCode);
                        Db.AddParameter("@PtypeId", ptid);
                        // WhsID is formatted through {0}, so a null WhsID becomes an empty string.
                        Db.AddParameter("@KtypeId", string.Format("{0}", stock.WhsID));
                        Db.AddParameter("@KwtypeId", pstutas);
                        // LockQty goes into both Qty and AssQty with unit 0. Each line binds the
                        // same parameter names again before its own insert.
                        Db.AddParameter("@Qty", stock.LockQty);
                        Db.ExecuteNonQuerySQL("INSERT INTO BakDlyOrder(Vchcode,Vchtype,atypeid,PtypeId,ktypeid,kwtypeid,Qty,Unit,AssQty)VALUES(@VchCode,8,'0000100001',@PtypeId,@KtypeId,@KwtypeId,@Qty,0,@Qty)");
                    }
                }
            }
            return vckCode;
        }

        /// <summary>
        ///  获取已完成发货单据列表
        /// </summary>
        /// <param name="isOrder">是否销售订单</param>
        /// <returns></returns>
        public List<long> GetDeliveryBills(bool isOrder)
        {
            var bills = new List<long>();
            // This sales-order part is appended only when isOrder is true, and does three things.
            // It repoints status-1 type-8 links whose Vchcode no longer exists to the DlyndxOrder
            // row carrying the stored number. It drops orders at status 1 or 2 back to 0 when
            // their linked sales order no longer exists with that type. It raises orders below 2
            // to 2 once any line of the linked sales order is referenced by a DlySale row through
            // orderCode and OrderDlyCode.
            var orderSql = @"UPDATE r SET r.LCBillNO=d.Vchcode
                FROM dbo.Plu_EShopBillRelation r
                INNER JOIN Plu_EShopOrderBill b ON r.BillID=b.BillID
                INNER JOIN DlyndxOrder d ON d.Number=r.LCBillCode
                WHERE OrderStatus=1 AND LCBillType=8 AND NOT EXISTS(SELECT 1 FROM dbo.DlyndxOrder WHERE Vchcode=r.LCBillNO)

                UPDATE b SET OrderStatus=0,ErrMsg=''
                FROM dbo.Plu_EShopOrderBill b
                INNER JOIN dbo.Plu_EShopBillRelation r ON r.BillID = b.BillID
                WHERE LCBillType=8 AND b.OrderStatus<3 AND OrderStatus>0 AND NOT EXISTS(SELECT 1 FROM dbo.DlyndxOrder WHERE Vchcode=r.LCBillNO AND VchType=r.LCBillType)

                UPDATE b SET OrderStatus=2,ErrMsg=''
                FROM dbo.Plu_EShopOrderBill b
                INNER JOIN dbo.Plu_EShopBillRelation r ON r.BillID = b.BillID
                INNER JOIN dbo.DlyndxOrder bi ON r.LCBillNO = bi.VchCode AND r.LCBillType = bi.VchType
                WHERE b.OrderStatus < 2 AND EXISTS(SELECT 1 FROM dbo.BakDlyOrder b 
                    INNER JOIN dbo.DlySale sb ON sb.orderCode = b.VchCode AND sb.OrderDlyCode = b.DlyOrder WHERE b.Vchcode=bi.Vchcode)";
            // One batch runs in this order. It repoints status-1 links of types other than 8 to
            // the Dlyndx row carrying the stored bill number, when the stored Vchcode no longer
            // matches a row whose draft is not 3. It moves status-1 orders to 2 when their voucher
            // has draft=2, then runs the sales-order part. It deletes every link of an order at
            // status 0, and finally lists the orders at status 2. Because the delete comes after
            // the resets, orders reset to 0 in this same call lose their links immediately.
            var normalSql = @"UPDATE r SET r.LCBillNO=d.Vchcode
                FROM dbo.Plu_EShopBillRelation r
                INNER JOIN Plu_EShopOrderBill b ON r.BillID=b.BillID
                INNER JOIN Dlyndx d ON d.Number=r.LCBillCode
                WHERE OrderStatus=1 AND LCBillType<>8 AND draft<>3 AND
                    NOT EXISTS(SELECT 1 FROM dbo.Dlyndx WHERE Vchcode=r.LCBillNO AND draft<>3)

                UPDATE b SET OrderStatus=2
                FROM dbo.Plu_EShopBillRelation r
                INNER JOIN Plu_EShopOrderBill b ON r.BillID=b.BillID
                INNER JOIN Dlyndx d ON d.Vchcode=r.LCBillNO
                WHERE OrderStatus=1 AND draft=2

                " + (isOrder ? orderSql : string.Empty) + @"

                DELETE r FROM dbo.Plu_EShopBillRelation r
                INNER JOIN dbo.Plu_EShopOrderBill b ON r.BillID = b.BillID
                WHERE b.OrderStatus=0

                SELECT BillID FROM Plu_EShopOrderBill WITH(NOLOCK) WHERE OrderStatus=2";
            // The final SELECT is the batch's only result set. It lists every order at status 2,
            // not just the ones changed by this call, and NOLOCK lets it read uncommitted rows.
            foreach (DataRow item in Db.ExecuteSQL(normalSql).Rows)
            {
                bills.Add(Convert.ToInt64(item[0]));
            }
            return bills;
        }

        /// <summary>
        ///     更新订单状态
        /// </summary>
        /// <param name="successBillIDs">发货成功的网店订单ID列表</param>
        public void UpdateOrderDeliveryStatus(List<long> successBillIDs)
        {
            // Moves the given orders to OrderStatus 3 and logs each one. The IDs are spliced in as
            // VALUES(1),(2), so an empty list produces VALUES(), which SQL Server rejects.
            var sql = @"DECLARE @billIDList TABLE(billID BIGINT) INSERT INTO @billIDList VALUES({0})
                            UPDATE e SET OrderStatus=3 FROM Plu_EShopOrderBill e INNER JOIN @billIDList l ON e.billID=l.billID 
                            INSERT INTO dbo.Plu_EShopOrderLog( BillID, LogTime, Content )
                            SELECT billID,@OperateTime,'业务同步中心订单结存' FROM @billIDList";
            Db.AddParameter("@OrderStatus", 3);
            Db.AddParameter("@OperateTime", DateTime.Now);
            Db.ExecuteNonQuerySQL(string.Format(sql, string.Join("),(", successBillIDs)));
        }

        /// <summary>
        ///     获取发货信息
        /// </summary>
        /// <param name="bills"></param>
        /// <param name="type">0单号，1单据ID</param>
        /// <param name="isOrder">是否销售订单</param>
        /// <returns></returns>
        public DataTable GetDeliveryInfo(List<long> bills, int type, bool isOrder)
        {
            // With isOrder, the lookup covers both Dlyndx and DlyndxOrder through a UNION ALL
            // derived table. The join also matches VchType, which keeps rows that share a Vchcode
            // across the two tables apart.
            var tableName = "dbo.Dlyndx";
            if (isOrder)
            {
                tableName = "(SELECT Number,VchType,VchCode FROM Dlyndx UNION ALL SELECT Number,VchType,VchCode FROM DlyndxOrder )";
            }
            // Returns the ERP bill number, BillID, the order's OrderCode, and 'normal' for
            // OrderType 1 or 'aftersale' for any other value. Only orders at status 2 are
            // returned.
            var sql = @"SELECT ndx.Number ErpOrderCode,e.BillID,e.OrderCode,CASE WHEN e.OrderType=1 THEN 'normal' ELSE 'aftersale' END OrderType FROM {1} ndx 
                        INNER JOIN dbo.Plu_EShopBillRelation r ON ndx.VchType=r.LCBillType AND ndx.Vchcode=r.LCBillNO
                        INNER JOIN dbo.Plu_EShopOrderBill e ON e.BillID=r.BillID  WHERE OrderStatus=2 AND {0}";
            // Type 0 filters on e.BillID and any other value filters on ndx.VchCode. For example,
            // type 0 with bills [3,4] and isOrder false gives FROM dbo.Dlyndx ndx ... AND e.BillID
            // IN (3,4). An empty list gives IN (), which fails.
            return Db.ExecuteSQL(string.Format(sql, string.Format("{0} IN ({1})", type == 0 ? "e.BillID" : "ndx.VchCode", string.Join(",", bills)), tableName));
        }

        /// <summary>
        ///     将单据从网店至单据的数据写入到ERP数据库 
        /// </summary>
        /// <param name="billIDs"></param>
        /// <param name="vchCode"></param>
        /// <param name="billType">单据类型</param>
        public void SaveBillDetail(List<long> billIDs, long vchCode, int billType)
        {
            // Type 8 sends every insert and update to the sales-order tables, and any other type
            // uses the voucher tables.
            var isOrder = billType == 8;
            var orderTable = isOrder ? "dbo.BakDlyOrder" : "dbo.BakDly";
            var orderTableFC = isOrder ? "dbo.FcBakDlyOrder" : "dbo.FcBakDly";
            var orderNdxTable = isOrder ? "dbo.DlyNdxOrder" : "dbo.DlyNdx";
            // wmsSn adds storage-location columns. Detail inserts carry WhsPtID into sltypeid, and
            // the preamble takes the first non-deleted SlType of the warehouse for the freight
            // line.
            bool wmsSn = DefaultSetting.Product == ERPProduct.ShangGuan;
            bool doubleMoney = Convert.ToInt32(VersionNo.Substring(VersionNo.Length - 7, 4)) >= 1310;
            // zksale needs both VersionNo 1310 or above and ShangGuan. It adds fctotal mirrors to
            // the inserts and the final copy into the Fc detail table.
            bool zksale = doubleMoney && DefaultSetting.Product == ERPProduct.ShangGuan;
            var strBills = string.Join(",", billIDs);
            // The preamble reads date, shop and warehouse from the first order only, and the
            // freight goods and price type from the shop's config. It reads btype, salesman and
            // department from the header already written for @VchCode, so that header must exist
            // first. This piece is formatted at once; the rest keeps {0} placeholders that the
            // final Format fills with the IDs, so any other brace added later breaks that call.
            var sqlSaveDetail = string.Format(@"DECLARE @Date VARCHAR(10)='', @FPTypeID VARCHAR(50)='',@PRiceTypeID VARCHAR(20)='',@EShopID INT=0,@WhsID VARCHAR(50),@BTypeID VARCHAR(50)=''
                           ,@SLTypeID VARCHAR(50)='',@ETypeID VARCHAR(50)='' ,@DeptID VARCHAR(50)=''
                        SELECT @DATE=BillDate,@EShopID=EShopID,@WhsID=WhsID FROM Plu_EShopOrderBill WHERE BillID=@billID
                        SELECT @FPTypeID=GoodsID,@PRiceTypeID=PRTypeID FROM Plu_SS_BillCreateCfg WHERE EShopID=@EShopID
                        SELECT @BTypeID=btypeid,@ETypeID=ETypeID,@DeptID=DeptID FROM {1} WHERE Vchcode=@VchCode
                        {0}
                        ", wmsSn ? "SELECT TOP 1 @SLTypeID=SLTypeID FROM SlType WHERE kTypeID=@WhsID AND deleted=0" : string.Empty, orderNdxTable);
            // A single order keeps one detail line per warehouse-split row, and a detail with no
            // split row gets a NULL quantity. OUTPUT maps each source DID to its new DlyOrder, so
            // serial numbers can follow; these are written only for non-order types and numbered
            // 1, 2, 3 per source line by DSerialID.
            if (billIDs.Count == 1)//单张单对应一张单据的时候的从订单拉取单据
            {
                // Price type 0000 keeps the order's prices and splits each line total by the split
                // quantity: Total 100 over Qty 3, split 1 and 2, gives 33.33 and 66.67. Otherwise
                // the price comes from xw_P_PtypePrice for that unit and price type, divided by
                // the unit rate. A price of 24 at URate 12 gives 2 per base unit, so split
                // quantity 36 gives total 72 and AssQty 3. A missing unit counts as rate 1 and a
                // missing price as 0.
                sqlSaveDetail += @"DECLARE @DetailRelation TABLE(DID BIGINT,LCDID BIGINT)
                        IF @PRiceTypeID='0000'
                            INSERT INTO " + orderTable + @"( Vchcode,date ,atypeid,btypeid,etypeid ,DeptID,ktypeid,PtypeId ,Qty ,discount ,DiscountPrice ,price ,total" + (zksale ? ",fctotal" : string.Empty) + @"  ,TaxPrice ,usedtype,Erpdlyorder,kwtypeid,YearPeriod,Period 
			                ,tax_total ,tax ,discounttotal ,Vchtype ,AssQty ,AssPrice ,AssDiscountPrice ,AssTaxPrice ,UnitRate,unit,comment,PStutas" + (wmsSn ? ",sltypeid" : string.Empty) + (isOrder ? ",JhDate" : string.Empty) + @")	
                             OUTPUT INSERTED.Erpdlyorder,INSERTED.DlyOrder INTO @DetailRelation(DID,LCDID)		
			                SELECT @Vchcode,@Date,'0000100001',@BTypeID,@etypeid ,@DeptID ,@WhsID,GoodsID,dw.Qty,1,Price,Price,ROUND(Total*dw.Qty/d.Qty,2)" + (zksale ? ",ROUND(Total*dw.Qty/d.Qty,2)" : string.Empty) + @",Price,1,d.DID,ItemID,0,0
			                ,ROUND(Total*dw.Qty/d.Qty,2),0,ROUND(Total*dw.Qty/d.Qty,2),@BillType,dw.Qty/ISNULL(u.URate,1),ROUND(Price*ISNULL(u.URate,1),8),ROUND(Price*ISNULL(u.URate,1),8),ROUND(Price*ISNULL(u.URate,1),8),ISNULL(u.URate,1),ISNULL(Ordid,'0'),Remark,IsGift" + (wmsSn ? ",WhsPtID" : string.Empty) + (isOrder ? ",@Date" : string.Empty) + @" 
                            FROM dbo.Plu_EShopOrderDetail d LEFT JOIN xw_PtypeUnit u ON u.PTypeID=d.GoodsID AND u.Ordid=d.UnitID  LEFT JOIN Plu_EShopOrderDetail_WhsPt dw ON dw.DID=d.DID WHERE BillID=@billID
                        ELSE
                            INSERT INTO " + orderTable + @"( Vchcode,date ,atypeid,btypeid,etypeid ,DeptID,ktypeid,PtypeId ,Qty ,discount ,DiscountPrice ,price ,total" + (zksale ? ",fctotal" : string.Empty) + @" ,TaxPrice ,usedtype 
			                ,kwtypeid,YearPeriod,Period,Erpdlyorder,tax_total ,tax ,discounttotal ,Vchtype ,AssQty ,AssPrice ,AssDiscountPrice ,AssTaxPrice ,UnitRate,unit,comment,PStutas" + (wmsSn ? ",sltypeid" : string.Empty) + (isOrder ? ",JhDate" : string.Empty) + @")	
                            OUTPUT INSERTED.Erpdlyorder,INSERTED.DlyOrder INTO @DetailRelation(DID,LCDID)			
			                SELECT @Vchcode,@Date,'0000100001',@BTypeID,@etypeid ,@DeptID,@WhsID,GoodsID,dw.Qty,1,ROUND(ISNULL(p.Price,0)/ISNULL(u.URate,1),8),ROUND(ISNULL(p.Price,0)/ISNULL(u.URate,1),8),ROUND(ISNULL(p.Price,0)/ISNULL(u.URate,1)*dw.Qty,2)" + (zksale ? ",ROUND(ISNULL(p.Price,0)/ISNULL(u.URate,1)*dw.Qty,2)" : string.Empty) + @",ROUND(ISNULL(p.Price,0)/ISNULL(u.URate,1),8),1 
                            ,ItemID,0,0,d.DID,ROUND(ISNULL(p.Price,0)/ISNULL(u.URate,1)*dw.Qty,2),0,ROUND(ISNULL(p.Price,0)/ISNULL(u.URate,1)*dw.Qty,2),@BillType,dw.Qty/ISNULL(u.URate,1),ISNULL(p.Price,0),ISNULL(p.Price,0),ISNULL(p.Price,0),ISNULL(u.URate,1),ISNULL(Ordid,'0'),Remark,IsGift" + (wmsSn ? ",WhsPtID" : string.Empty) + (isOrder ? ",@Date" : string.Empty) + @" 
                            FROM Plu_EShopOrderDetail d LEFT JOIN xw_PtypeUnit u ON u.PTypeID=d.GoodsID AND u.Ordid=d.UnitID  LEFT JOIN Plu_EShopOrderDetail_WhsPt dw ON dw.DID=d.DID 
                            LEFT JOIN xw_P_PtypePrice p ON p.UnitID = d.UnitID AND p.PTypeId=d.GoodsID AND p.PRTypeId=@PRiceTypeID WHERE BillID=@billID
                        
                        IF @IsOrder=0
                        INSERT INTO dbo.Sn_bakdly( vchcode , dlyorder ,ptypeid ,ktypeid ,dlydate ,snNo ,SnOrderId" + (wmsSn ? ",sltypeid" : string.Empty) + @" )
                        SELECT @vchCode,r.LCDID, d.PtypeId,d.ktypeid,d.date,s.Serial,RANK()OVER(PARTITION BY s.DID ORDER BY s.DSerialID)" + (wmsSn ? ",WhsPtID" : string.Empty) + @" 
                        FROM dbo.Plu_EShopOrderDetail_Serial s  INNER JOIN @DetailRelation r ON r.DID = s.DID
                        INNER JOIN " + orderTable + @" d ON d.DlyOrder=r.LCDID
                        ";
            }
            else
            {
                // For several orders, lines sharing goods, ItemID, unit, price, remark, gift flag
                // and unit rate (plus WhsPtID under wmsSn) merge into one line with summed
                // quantity and summed split totals. OUTPUT records each new line with those keys,
                // storing PStutas as IsGift and comment as Remark, exactly as the insert filled
                // them. The serial insert joins back on those keys to find the source details,
                // numbering serials per new line. In the price-list branch, price is not part of
                // that join.
                sqlSaveDetail += @"DECLARE @DetailRelation TABLE(LCDID INT,GoodsID VARCHAR(50),UnitID INT,Remark VARCHAR(200),IsGift BIT,Price DECIMAL(20,8))
                        IF @PRiceTypeID='0000'
                        BEGIN
                            INSERT INTO " + orderTable + @"( Vchcode,date ,atypeid,btypeid,etypeid ,DeptID,ktypeid,PtypeId ,Qty ,discount ,DiscountPrice ,price ,total" + (zksale ? ",fctotal" : string.Empty) + @" ,TaxPrice ,usedtype,comment,PStutas,kwtypeid,YearPeriod,Period
			                ,tax_total ,tax ,discounttotal ,Vchtype ,AssQty ,AssPrice ,AssDiscountPrice ,AssTaxPrice 
                            ,UnitRate,unit " + (wmsSn ? ",sltypeid" : string.Empty) + @" " + (isOrder ? ",JhDate" : string.Empty) + @")			
			                OUTPUT INSERTED.DlyOrder,INSERTED.PtypeId,Inserted.unit,Inserted.PStutas,Inserted.comment,Inserted.price INTO @DetailRelation(LCDID,goodsID,UnitID,IsGift,Remark,Price)		
                            SELECT @Vchcode,@Date,'0000100001',@BTypeID,@etypeid ,@DeptID,@WhsID,GoodsID,SUM(dw.Qty),1,Price,Price,Sum(ROUND(Total*dw.Qty/d.Qty,2))" + (zksale ? ",Sum(ROUND(Total*dw.Qty/d.Qty,2))" : string.Empty) + @",Price,1 ,Remark,IsGift,ItemID,0,0
			                ,Sum(ROUND(Total*dw.Qty/d.Qty,2)),0,Sum(ROUND(Total*dw.Qty/d.Qty,2)),@BillType,SUM(dw.Qty/ISNULL(u.URate,1)),ROUND(Price*ISNULL(u.URate,1),8),ROUND(Price*ISNULL(u.URate,1),8),ROUND(Price*ISNULL(u.URate,1),8)
                            ,ISNULL(u.URate,1),ISNULL(Ordid,'0') " + (wmsSn ? ",WhsPtID" : string.Empty) + @" " + (isOrder ? ",@Date" : string.Empty) + @"
                            FROM dbo.Plu_EShopOrderDetail d LEFT JOIN xw_PtypeUnit u ON u.PTypeID=d.GoodsID AND u.Ordid=d.UnitID  LEFT JOIN Plu_EShopOrderDetail_WhsPt dw ON dw.DID=d.DID 
                            WHERE BillID IN({0}) GROUP BY GoodsID,ItemID,Ordid,Price,Remark,IsGift,URate" + (wmsSn ? ",WhsPtID" : string.Empty) + @" 

                            IF @IsOrder=0
                            INSERT INTO dbo.Sn_bakdly( vchcode , dlyorder ,ptypeid ,ktypeid ,dlydate ,snNo ,SnOrderId " + (wmsSn ? ",sltypeid" : string.Empty) + @" )              
                            SELECT @vchcode,r.LCDID, d.GoodsID,@WhsID,@Date,s.Serial,RANK()OVER(PARTITION BY R.LCDID ORDER BY s.DSerialID)" + (wmsSn ? ",WhsPtID" : string.Empty) + @" 
                            FROM @DetailRelation r
                            INNER JOIN Plu_EShopOrderDetail d ON d.GoodsID = r.GoodsID AND d.UnitID = r.UnitID AND d.IsGift = r.IsGift AND d.Remark = r.Remark AND d.Price = r.Price
                            INNER JOIN  dbo.Plu_EShopOrderDetail_Serial s ON s.DID = d.DID
                            INNER JOIN " + orderTable + @" ld ON ld.DlyOrder = r.LCDID AND ld.kwtypeid = d.ItemID" + (wmsSn ? " AND ld.sltypeid = WhsPtID" : string.Empty) + @"  WHERE d.BillID IN({0}) 
                        END
                        ELSE
                        BEGIN
                            INSERT INTO " + orderTable + @"( Vchcode,date ,atypeid,btypeid,etypeid ,DeptID,ktypeid,PtypeId ,Qty ,discount ,DiscountPrice ,price ,total" + (zksale ? ",fctotal" : string.Empty) + @" ,TaxPrice ,usedtype,comment,PStutas
			                ,tax_total ,tax ,discounttotal ,Vchtype ,AssQty ,AssPrice ,AssDiscountPrice ,AssTaxPrice 
                            ,UnitRate,unit,kwtypeid" + (wmsSn ? ",sltypeid" : string.Empty) + (isOrder ? ",JhDate" : string.Empty) + @",YearPeriod,Period )		
			                OUTPUT INSERTED.DlyOrder,INSERTED.PtypeId,Inserted.unit,Inserted.PStutas,Inserted.comment INTO @DetailRelation(LCDID,goodsID,UnitID,IsGift,Remark)		
                            SELECT @Vchcode,@Date,'0000100001',@BTypeID,@etypeid ,@DeptID,@WhsID,GoodsID,SUM(dw.Qty),1,ROUND(ISNULL(p.Price,0)/ISNULL(u.URate,1),8),ROUND(ISNULL(p.Price,0)/ISNULL(u.URate,1),8),ROUND(ISNULL(p.Price,0)/ISNULL(u.URate,1)*SUM(dw.Qty),2)" + (zksale ? ",ROUND(ISNULL(p.Price,0)/ISNULL(u.URate,1)*SUM(dw.Qty),2)" : string.Empty) + @",ROUND(ISNULL(p.Price,0)/ISNULL(u.URate,1),8),1 ,Remark,IsGift
                            ,ROUND(ISNULL(p.Price,0)/ISNULL(u.URate,1)*SUM(dw.Qty),2),0,ROUND(ISNULL(p.Price,0)/ISNULL(u.URate,1)*SUM(dw.Qty),2),@BillType,SUM(dw.Qty/ISNULL(u.URate,1)),ISNULL(p.Price,0),ISNULL(p.Price,0),ISNULL(p.Price,0)
                            ,ISNULL(u.URate,1),ISNULL(Ordid,'0'),d.ItemID  " + (wmsSn ? ",WhsPtID" : string.Empty) + (isOrder ? ",@Date" : string.Empty) + ",0,0 " + @"
                            FROM dbo.Plu_EShopOrderDetail d LEFT JOIN xw_PtypeUnit u ON u.PTypeID=d.GoodsID AND u.Ordid=d.UnitID  LEFT JOIN Plu_EShopOrderDetail_WhsPt dw ON dw.DID=d.DID 
                            LEFT JOIN xw_P_PtypePrice p ON p.UnitID = d.UnitID AND p.PTypeId=d.GoodsID AND p.PRTypeId=@PRiceTypeID 
                            WHERE BillID IN({0}) GROUP BY GoodsID,ItemID,Ordid,URate,Remark,IsGift,p.Price " + (wmsSn ? ",WhsPtID" : string.Empty) + @" 
                        
                            IF @IsOrder=0
                            INSERT INTO dbo.Sn_bakdly( vchcode , dlyorder ,ptypeid ,ktypeid ,dlydate ,snNo ,SnOrderId " + (wmsSn ? ",sltypeid" : string.Empty) + @"  )              
                            SELECT @vchcode,r.LCDID, d.GoodsID,@WhsID,@Date,s.Serial,RANK()OVER(PARTITION BY R.LCDID ORDER BY s.DSerialID)" + (wmsSn ? ",WhsPtID" : string.Empty) + @" 
                            FROM @DetailRelation r
                            INNER JOIN Plu_EShopOrderDetail d ON d.GoodsID = r.GoodsID AND d.UnitID = r.UnitID AND d.IsGift = r.IsGift AND d.Remark = r.Remark
                            INNER JOIN  dbo.Plu_EShopOrderDetail_Serial s ON s.DID = d.DID
                            INNER JOIN " + orderTable + @" ld ON ld.DlyOrder = r.LCDID AND ld.kwtypeid = d.ItemID" + (wmsSn ? " AND ld.sltypeid = WhsPtID" : string.Empty) + @"  WHERE d.BillID IN({0})
                        END 
                        ";
            }
            // Only types 11 and 45 get these lines, summed over all orders. Non-zero freight adds
            // a line on the configured goods with quantity 1 at the freight amount. Non-zero
            // Privilege adds, for non-order vouchers, a usedtype-2 line on a fixed account,
            // carrying the summed Privilege under price type 0000 and zero otherwise.
            if (billType == 11 || billType == 45)
            {
                sqlSaveDetail += @"DECLARE @FreightTotal DECIMAL(20,2)=0,@Privilege DECIMAL(20,2)=0
                            SELECT @FreightTotal=SUM(BuyFreight),@Privilege=SUM(Privilege)  FROM dbo.Plu_EShopOrderBill WHERE BillID IN({0})
                            IF @FreightTotal<>0 
                            BEGIN
	                            INSERT INTO " + orderTable + @"( Vchcode,date ,atypeid,btypeid,etypeid ,DeptID,ktypeid,PtypeId ,Qty ,discount ,DiscountPrice ,price ,total" + (zksale ? ",fctotal" : string.Empty) + @" ,TaxPrice ,comment ,YearPeriod,Period
			                            ,usedtype ,tax_total ,tax ,discounttotal ,Vchtype ,AssQty ,AssPrice ,AssDiscountPrice ,AssTaxPrice ,UnitRate,unit  " + (wmsSn ? ",sltypeid" : string.Empty) + @")
	                            VALUES(@Vchcode,@Date,'0000100001',@BTypeID,@etypeid ,@DeptID,@WhsID,@FPTypeID,1,1,@FreightTotal,@FreightTotal,@FreightTotal" + (zksale ? ",@FreightTotal" : string.Empty) + @",@FreightTotal,'运费',0,0
		                            ,1,@FreightTotal,0,@FreightTotal,@BillType,1,@FreightTotal,@FreightTotal,@FreightTotal,1,0 " + (wmsSn ? ",@sltypeid" : string.Empty) + @")
                            END
                            IF @Privilege<>0 AND @IsOrder=0
	                            INSERT INTO " + orderTable + @"( Vchcode ,date,atypeid,btypeid,etypeid ,DeptID,ktypeid ,total" + (zksale ? ",fctotal" : string.Empty) + @",usedtype ,Vchtype,unit,YearPeriod,Period)
	                            VALUES(@Vchcode,@Date,'000040000390000',@BTypeID,@etypeid ,@DeptID,@WhsID,CASE WHEN @PRiceTypeID='0000' THEN @Privilege ELSE 0 END" + (zksale ? ",CASE WHEN @PRiceTypeID='0000' THEN @Privilege ELSE 0 END" : string.Empty) + @",2,@BillType,0,0,0)
                            ";
            }
            //整单折扣折问题数据 自动拆分
           bool splitbill = Convert.ToInt32(VersionNo.Substring(VersionNo.Length - 7, 4)) >= 1300;
            // The tail runs in order. From VersionNo 1300, lines whose product has a
            // SplitSaleDetail row switch to the split product with Qty/Rate and prices
            // total/Qty*Rate, computed from the old row values: Qty 10, total 50, Rate 2 gives Qty
            // 5 and price 10. Each line then copies costmode from ptype. Under price type 0000,
            // one usedtype-2 line per payment account is summed from Plu_EShopMulAccounts and, for
            // orders, mirrored into DlyA with a balancing row equal to their sum. Otherwise the
            // header Total is reset to the sum of the usedtype-1 lines.
            sqlSaveDetail += @"
                    " + (splitbill ? @"IF EXISTS(SELECT 1 FROM " + orderTable + @" d INNER JOIN SplitSaleDetail sd ON sd.ptypeid = d.PtypeId WHERE Vchcode=@vchCode)
                    BEGIN
	                    UPDATE d SET PtypeId=sd.SplitTypeid,Qty=ROUND(Qty/sd.Rate,4),price=ROUND(total/Qty*sd.Rate,4),DiscountPrice=ROUND(total/Qty*sd.Rate,4),TaxPrice=ROUND(total/Qty*sd.Rate,4)
                                    ,AssQty=ROUND(Qty/sd.Rate,4),AssPrice=ROUND(total/Qty*sd.Rate,4),AssDiscountPrice=ROUND(total/Qty*sd.Rate,4),AssTaxPrice=ROUND(total/Qty*sd.Rate,4)
	                    FROM " + orderTable + @" d INNER JOIN SplitSaleDetail sd ON sd.ptypeid = d.PtypeId WHERE Vchcode=@vchCode
                    END" : string.Empty) + @"
                    UPDATE d SET costmode=p.costmode FROM " + orderTable + @" d  INNER JOIN dbo.ptype p ON d.PtypeId = p.ptypeid   WHERE Vchcode=@vchCode
                    IF @PRiceTypeID='0000'
                    BEGIN
                        INSERT INTO " + orderTable + @"( Vchcode,date ,atypeid,btypeid,etypeid ,DeptID,ktypeid ,total" + (zksale ? ",fctotal" : string.Empty) + @" ,usedtype ,Vchtype,unit,YearPeriod,Period )
	                    SELECT @Vchcode,@Date,AccountID,@BTypeID,@etypeid ,@DeptID,@WhsID,SUM(Total)" + (zksale ? ",SUM(Total)" : string.Empty) + @",2,@BillType,0,0,0
	                    FROM dbo.Plu_EShopMulAccounts WHERE billID IN({0}) GROUP BY AccountID
                        IF @IsOrder=1 AND EXISTS(SELECT 1 FROM " + orderTable + @" WHERE usedtype=2 AND VchCode=@VchCode)
                        BEGIN
                            INSERT INTO dbo.DlyA( vchcode,atypeid, btypeid , etypeid ,DeptID ,total " + (zksale ? ",fctotal" : string.Empty) + @",date ,vchtype ,usedtype)
                            SELECT vchcode,atypeid, btypeid , etypeid ,DeptID ,total " + (zksale ? ",total" : string.Empty) + @",date ,vchtype ,usedtype FROM " + orderTable + @" WHERE usedtype=2 AND VchCode=@VchCode
                            INSERT INTO dbo.DlyA( vchcode,atypeid, btypeid , etypeid ,DeptID ,total " + (zksale ? ",fctotal" : string.Empty) + @",date ,vchtype ,usedtype)
                            VALUES(@vchcode,'0000200005', @btypeid , @etypeid ,@DeptID ,(SELECT SUM(Total) FROM DlyA WHERE usedtype=2 AND VchCode=@VchCode)" + (zksale ? ",(SELECT SUM(Total) FROM DlyA WHERE usedtype=2 AND VchCode=@VchCode)" : string.Empty) + @" ,@Date ,@BillType ,2)
                        END
                     END
                     ELSE
                        UPDATE " + orderNdxTable + @" SET Total=(SELECT SUM(Total)FROM " + orderTable + @"  WHERE usedtype=1  AND Vchcode=@vchcode)" + (zksale ? ",fctotal=(SELECT SUM(fctotal)FROM " + orderTable + @"  WHERE usedtype=1  AND Vchcode=@vchcode)" : string.Empty) + " WHERE Vchcode=@vchcode";
            // Rule 0 picks, for each detail line, the stock batch in that warehouse with positive
            // quantity and the lowest GoodsOrder; rule 1 first prefers the largest quantity. RANK
            // gives the chosen row 1, only that row feeds the update, and its price is stored as
            // costprice. Products whose costmode matches neither filter keep their batch fields
            // unchanged.
            if (SysConfig.AutoReadRule == 0 || SysConfig.AutoReadRule == 1)//商管自动读取可用批次
            {
                // When the VersionNo digits are 1310 or above, products with costmode other than 0
                // take batches from GoodsStocks into goodsorderID, and costmode-0 products take
                // them through PJobGoodsStocks. Below 1310, only costmode-3 products are filled,
                // and the batch goes into goodsno.
                if (doubleMoney)
                {
                    // Placeholders {0} and {1} add the quantity-first ordering for rule 1, and {2}
                    // and {3} add the storage-location joins for the second and first query. {4}
                    // lets lines without sltypeid pass and requires a matching GoodsStocksSL row
                    // otherwise, and {5} names the detail table.
                    sqlSaveDetail += string.Format(@"
                    UPDATE d SET BlockNo=ISNULL(JobNumber,''),goodsorderID=ISNULL(GoodsOrder,0),ProDate=ISNULL(a.OutFactoryDate,''),UsefulEndDate=ISNULL(a.UsefulEndDate,''),GoodsBatchID=ISNULL(a.GoodsBatchID,''),costprice=ISNULL(a.costprice,0)
                    FROM {5} d INNER JOIN
                    (
                    SELECT dlyorder,JobNumber,GoodsOrder,g.UsefulEndDate,g.GoodsBatchID,g.OutFactoryDate,g.Price costprice,RANK()OVER(PARTITION BY d.dlyorder ORDER BY {0}GoodsOrder)RID
                    FROM {5} d
                    INNER JOIN dbo.ptype p ON d.PtypeId = p.ptypeid 
                    LEFT JOIN GoodsStocks g ON d.PtypeID=g.PTypeID AND d.KTypeID=g.KtypeID
                    {3}
                    WHERE Vchcode=@vchCode AND p.costmode<>0 AND g.Qty>0 {4}
                    )a ON d.dlyorder=a.dlyorder AND Rid=1

                    UPDATE d SET BlockNo=ISNULL(JobNumber,''),goodsorderID=ISNULL(PJGOODSORDERID,0),ProDate=ISNULL(a.OutFactoryDate,''),UsefulEndDate=ISNULL(a.UsefulEndDate,''),GoodsBatchID=ISNULL(a.GoodsBatchID,''),costprice=ISNULL(a.costprice,0)
                    FROM {5} d INNER JOIN
                    (
                    SELECT dlyorder,job.JobNumber,job.PJGOODSORDERID,job.UsefulEndDate,job.GoodsBatchID,job.OutFactoryDate,g.Price costprice,RANK()OVER(PARTITION BY d.dlyorder ORDER BY {1}PJGOODSORDERID)RID
                    FROM {5} d
                    INNER JOIN dbo.ptype p ON d.PtypeId = p.ptypeid 
                    LEFT JOIN GoodsStocks g ON d.PtypeID=g.PTypeID AND d.KTypeID=g.KtypeID
                    LEFT JOIN dbo.PJobGoodsStocks job ON job.GOODSORDERID = g.GOODSORDERID
                    {2}
                    WHERE Vchcode=@vchCode AND p.costmode=0 AND g.Qty>0 {4}
                    )a ON d.dlyorder=a.dlyorder AND Rid=1", SysConfig.AutoReadRule == 1 ? "g.Qty DESC," : string.Empty, SysConfig.AutoReadRule == 1 ? "job.Qty DESC," : string.Empty, wmsSn ? "LEFT JOIN dbo.GoodsStocksSL sl ON sl.SLtypeid=d.Sltypeid AND sl.GOODSORDERID =ISNULL(job.PJGOODSORDERID,g.GOODSORDERID)" : string.Empty, wmsSn ? "LEFT JOIN dbo.GoodsStocksSL sl ON sl.SLtypeid=d.Sltypeid AND sl.GOODSORDERID =g.GOODSORDERID" : string.Empty, wmsSn ? "AND (ISNULL(d.Sltypeid,'')='' OR sl.SLtypeid IS NOT NULL)" : string.Empty, orderTable);
                }
                else
                    sqlSaveDetail += string.Format(@"
                    UPDATE d SET BlockNo=ISNULL(JobNumber,''),goodsno=ISNULL(GoodsOrder,0),ProDate=ISNULL(a.OutFactoryDate,''),UsefulEndDate=ISNULL(a.UsefulEndDate,''),GoodsBatchID=ISNULL(a.GoodsBatchID,''),costprice=ISNULL(a.costprice,0)
                    FROM {3} d INNER JOIN
                    (
                    SELECT dlyorder,JobNumber,GoodsOrder,g.UsefulEndDate,g.GoodsBatchID,g.OutFactoryDate,g.Price costprice,RANK()OVER(PARTITION BY d.dlyorder ORDER BY {0}GoodsOrder)RID
                    FROM {3} d
                    INNER JOIN dbo.ptype p ON d.PtypeId = p.ptypeid 
                    LEFT JOIN GoodsStocks g ON d.PtypeID=g.PTypeID AND d.KTypeID=g.KtypeID
                    {1}
                    WHERE Vchcode=@vchCode AND p.costmode=3 AND g.Qty>0 {2}
                    )a ON d.dlyorder=a.dlyorder AND Rid=1", SysConfig.AutoReadRule == 1 ? "g.Qty DESC," : string.Empty, wmsSn ? "LEFT JOIN dbo.GoodsStocksSL sl ON sl.SLtypeid=d.Sltypeid AND sl.GOODSORDERID =g.GOODSORDERID" : string.Empty, wmsSn ? "AND (ISNULL(d.Sltypeid,'')='' OR sl.SLtypeid IS NOT NULL)" : string.Empty, orderTable);
            }
            // Copies every usedtype-1 line of this voucher, with its currency fields, into the
            // matching Fc detail table.
            if (zksale)
            {
                sqlSaveDetail += @"
                        INSERT INTO " + orderTableFC + @"( vchcode,atypeid,ptypeid,qty,price,total,discountprice,discounttotal,vchtype,date,usedtype
	                        ,taxprice,taxtotal,tax_total,tax,assprice,assdiscountprice,asstaxprice,fctypeid ,fcrate ,dlyorder)
                        SELECT vchcode,atypeid,ptypeid,qty,price,total,discountprice,discounttotal,vchtype,date,usedtype
	                        ,taxprice,taxtotal,tax_total,tax,assprice,assdiscountprice,asstaxprice,fctypeid ,fcrate ,dlyorder
                        FROM " + orderTable + @" WHERE Vchcode=@vchCode AND usedtype=1";//外币处理
            }
            // @IsOrder drives the IF @IsOrder checks inside the batch, and @billID binds the first
            // order for the preamble. The whole text runs as one batch after the final Format
            // replaces {0} with the IDs, for example 5,9.
            Db.AddParameter("@IsOrder", isOrder);
            Db.AddParameter("@billID", billIDs[0]);
            Db.AddParameter("@VchCode", vchCode);
            Db.AddParameter("@BillType", billType);
            Db.ExecuteNonQuerySQL(string.Format(sqlSaveDetail, strBills));
        }

        /// <summary>
        ///     过账
        /// </summary>
        /// <param name="draftID">单据VchCode</param>
        /// <returns>是否过账成功</returns>
        public bool PostBill(long draftID)
        {
            // The extra @atotal argument to the gathering procedures is passed only with VersionNo
            // 1310 or above and ShangGuan.
            bool doubleMoney = Convert.ToInt32(VersionNo.Substring(VersionNo.Length - 7, 4)) >= 1310 &&
                DefaultSetting.Product == ERPProduct.ShangGuan;
            // First, the batch refuses lines whose non-empty product or account is missing or
            // deleted: it writes ErrMsg to the linked orders of non-order types and returns
            // -10000. A voucher already at draft 2 returns 0 at once. For the listed types,
            // usedtype-2 lines are summed into @atotal, leaving out the fixed discount account
            // unless BalanceMode is 2. The sum is negated for types other than 11, 6, 26 and 89,
            // so a type-45 voucher with 80 in account lines gives -80.
            var sqlGatCost = @" DECLARE  @nRet int=-10000,@curBalanceMode  TINYINT=0,@atotal DECIMAL(20,8)=0,@Btypeid VARCHAR(50)='',@Error VARCHAR(500)='',@vchtype INT=0,@Draft INT=1
                            IF EXISTS(SELECT 1 FROM dbo.BakDly d LEFT JOIN dbo.ptype p ON p.ptypeid = d.PtypeId WHERE Vchcode=@vchcode AND ( d.PtypeId<>'' AND(p.ptypeid IS NULL OR p.deleted=1)))
                            BEGIN
                                UPDATE dbo.Plu_EShopOrderBill SET ErrMsg='存在已删除或停用的商品' where BillID IN (SELECT BillID FROM Plu_EShopBillRelation WHERE LCBillNO=@vchcode AND LCBillType<>8)
                                SELECT @nRet
                                RETURN
                            END

                            IF EXISTS(SELECT 1 FROM dbo.BakDly d LEFT JOIN dbo.atype a ON a.atypeid = d.atypeid WHERE Vchcode=@vchcode AND (d.atypeid<>''AND (a.atypeid IS NULL  OR a.deleted=1)))
                            BEGIN
                                UPDATE dbo.Plu_EShopOrderBill SET ErrMsg='存在已删除或停用的账户' where BillID IN (SELECT BillID FROM Plu_EShopBillRelation WHERE LCBillNO=@vchcode AND LCBillType<>8)
                                SELECT @nRet
                                RETURN
                            END
                            SELECT @Btypeid =GatherBtypeId,@vchtype=vchtype,@Draft=draft FROM dbo.Dlyndx WHERE Vchcode=@vchcode
                            IF @Draft=2
                            BEGIN
                                SELECT 0
                                RETURN
                            END
                            if @vchtype in (11,6,45,89,73,26,28)
                            BEGIN
                                SELECT @curBalanceMode = cast(subvalue AS INT) FROM dbo.sysdata WHERE SubName = 'BalanceMode'
                                IF @curBalanceMode = 2 
	                                SELECT @atotal = sum(total) FROM bakdly WHERE vchcode = @VchCode and usedtype = 2	
                                ELSE 
	                                SELECT @atotal = sum(total) FROM bakdly WHERE vchcode = @VchCode and usedtype = 2 and atypeid <> '000040000390000'	
                                IF @atotal IS NULL
                                    set @atotal=0	
                                if @vchtype not in (11,6,26,89)
				                    set @atotal = -1 * @atotal
                            END
                            UPDATE dbo.Dlyndx SET draft=9 WHERE Vchcode =@VchCode
                            DECLARE @szPTypeIDo VARCHAR(50)='',@szBTypeIDo VARCHAR(50)='',@szATypeIDo VARCHAR(50)='',@szKTypeIDo VARCHAR(50)='',@szKWTypeIDo VARCHAR(50)=''
                            BEGIN TRY
                                EXEC @nRet= Z_createDly @VchCode,@VchCode,@szPTypeIDo out,@szBTypeIDo out,@szATypeIDo out,@szKTypeIDo out,@szKWTypeIDo out,0
							END TRY
							BEGIN CATCH
							    SELECT @Error=ERROR_MESSAGE()
                                IF @@TRANCOUNT>0 ROLLBACK TRANSACTION
                                IF EXISTS(SELECT 1 FROM Dlyndx WHERE  Vchcode =@VchCode AND draft=9) --过账失败
                                       SET @nRet=-99999 
							END CATCH
                            IF EXISTS(SELECT 1 FROM Dlyndx WHERE  Vchcode =@VchCode AND draft=9)
                                UPDATE dbo.Dlyndx SET draft=1 WHERE Vchcode =@VchCode
                            SELECT @Draft=draft FROM dbo.Dlyndx WHERE Vchcode=@vchcode
                            IF @nRet=0 OR @nRet=308
                            BEGIN
                                IF @vchtype in (11,6,45,89,73,26,28)
                                BEGIN
                                IF @curBalanceMode = 2 
	                                EXEC Lcb_SaveToGatheringPtypeDly @Btypeid,@VchCode,@VchCode,'现收现付',@atotal,0,1,0,0" + (doubleMoney ? ",@atotal" : string.Empty) + @"	
                                ELSE 	
	                                EXEC Lcb_SaveToGatheringDly @Btypeid,@VchCode,@VchCode,@atotal,1,0" + (doubleMoney ? ",@atotal" : string.Empty) + @"
                                END
                            END
                            IF @Draft=2
                            BEGIN
	                            UPDATE dbo.Plu_EShopOrderBill SET OrderStatus=2,ErrMsg='' where BillID IN (SELECT BillID FROM Plu_EShopBillRelation WHERE LCBillNO=@VchCode AND LCBillType<>8)
                                INSERT INTO dbo.Plu_EShopOrderLog( BillID, LogTime, Content ) SELECT billID,@OperateTime,'业务同步中心单据过账' FROM Plu_EShopBillRelation WHERE LCBillNO=@VchCode AND LCBillType<>8
                            END
                            ELSE
                            BEGIN
                                UPDATE dbo.Dlyndx SET draft=1 WHERE Vchcode =@VchCode 
                                IF @Error<>''
                                    UPDATE dbo.Plu_EShopOrderBill SET ErrMsg=@Error where BillID IN (SELECT BillID FROM Plu_EShopBillRelation WHERE LCBillNO=@vchcode AND LCBillType<>8)
                            END
                            IF @Error<>''
                                RAISERROR(@Error,16,1)
                            SELECT @nRet";
            // Inside the batch, draft is set to 9 before Z_createDly and back to 1 if it is still
            // 9 afterwards. An error in that call is caught, any open transaction is rolled back,
            // and the code becomes -99999 if the row was still at 9. On 0 or 308 the gathering
            // procedure that matches BalanceMode records @atotal. If the voucher ends at draft 2,
            // the linked orders go to status 2 with a log line. Otherwise the voucher returns to
            // draft 1, and any caught message goes into ErrMsg and is raised again.
            Db.AddParameter("@VchCode", draftID);
            Db.AddParameter("@OperateTime", DateTime.Now);
            var table = Db.ExecuteSQLEx(sqlGatCost);
            // Reads the first cell of the last result set, which holds either the batch's final
            // SELECT of @nRet or an early-exit value.
            var code = Convert.ToInt32(table[table.Length-1].Rows[0][0]);
            switch (code)
            {
                // 308 also ran the gathering step inside the batch, yet the method returns false
                // for it and writes no error.
                case 0:
                case 308:
                    break;
                default:
                    // -10000 is skipped because, for that code, the batch has already written its
                    // own ErrMsg.
                    if (code != -10000)
                    {
                        Db.AddParameter("@VchCode", draftID);
                        // Known codes become the prefixed PostError text, and others a generic
                        // text with the number: -7 becomes 其他过账错误：错误码-7. The text replaces ErrMsg
                        // on every linked order of a non-order type.
                        Db.AddParameter("@Error", PostError.ContainsKey(code) ? "过账错误：" + PostError[code] : string.Format("其他过账错误：错误码{0}", code));
                        Db.ExecuteNonQuerySQL(" UPDATE dbo.Plu_EShopOrderBill SET ErrMsg=@Error where BillID IN (SELECT BillID FROM Plu_EShopBillRelation WHERE LCBillNO=@VchCode AND LCBillType<>8)");
                    }
                    break;
            }
            return code == 0;
        }

        /// <summary>
        /// 过账【上管】
        /// </summary>
        /// <param name="draftID"></param>
        /// <returns></returns>
        public bool PostWMSBill(long draftID)
        {
            bool doubleMoney = Convert.ToInt32(VersionNo.Substring(VersionNo.Length - 7, 4)) >= 1310 &&
               DefaultSetting.Product == ERPProduct.ShangGuan;
            LogUtils.InfoFormat(string.Format("{0}过账", draftID));
            // Uses the same posting core as PostBill but without the product and account checks,
            // and it also stamps Savedate. The failure check treats draft 3 like draft 9, and the
            // gathering step runs only on code 0. No order status or ErrMsg changes here; the
            // outcome only goes to the log.
            var sqlGatCost = @" DECLARE  @nRet int=-10000,@curBalanceMode  TINYINT=0,@atotal DECIMAL(20,8)=0,@Btypeid VARCHAR(50)='',@Error VARCHAR(500)='',@Draft INT=1,@vchtype INT=0
                            SELECT @Btypeid =GatherBtypeId,@Draft=draft,@vchtype=vchtype FROM dbo.Dlyndx WHERE Vchcode=@vchcode
                            IF @Draft=2
                            BEGIN
                                SELECT 0
                                RETURN
                            END
                            IF @vchtype in (11,6,45,89,73,26,28)
                            BEGIN
                                SELECT @curBalanceMode = cast(subvalue AS INT) FROM dbo.sysdata WHERE SubName = 'BalanceMode'
                                IF @curBalanceMode = 2 
	                                SELECT @atotal = sum(total) FROM bakdly WHERE vchcode = @VchCode and usedtype = 2	
                                ELSE 
	                                SELECT @atotal = sum(total) FROM bakdly WHERE vchcode = @VchCode and usedtype = 2 and atypeid <> '000040000390000'	
                                IF @atotal IS NULL
                                    set @atotal=0	
                                IF @vchtype not in (11,6,26,89)
				                    set @atotal = -1 * @atotal
                            END
                            UPDATE dbo.Dlyndx SET draft=9,Savedate=@OperateTime WHERE Vchcode =@VchCode
                            DECLARE @szPTypeIDo VARCHAR(50)='',@szBTypeIDo VARCHAR(50)='',@szATypeIDo VARCHAR(50)='',@szKTypeIDo VARCHAR(50)='',@szKWTypeIDo VARCHAR(50)=''
                            BEGIN TRY
                                EXEC @nRet= Z_createDly @VchCode,@VchCode,@szPTypeIDo out,@szBTypeIDo out,@szATypeIDo out,@szKTypeIDo out,@szKWTypeIDo out,0
							END TRY
							BEGIN CATCH
							    SELECT @Error=ERROR_MESSAGE()
                                IF @@TRANCOUNT>0 ROLLBACK TRANSACTION
                                IF EXISTS(SELECT 1 FROM Dlyndx WHERE  Vchcode =@VchCode AND (draft=9 OR draft=3)) --过账失败
                                       SET @nRet=-99999            
							END CATCH
                            IF EXISTS(SELECT 1 FROM Dlyndx WHERE  Vchcode =@VchCode AND (draft=9 OR draft=3))
                                UPDATE dbo.Dlyndx SET draft=1 WHERE Vchcode =@VchCode
                            IF @nRet=0 AND @vchtype in (11,6,45,89,73,26,28)
                            BEGIN
                                IF @curBalanceMode = 2 
	                                EXEC Lcb_SaveToGatheringPtypeDly @Btypeid,@VchCode,@VchCode,'现收现付',@atotal,0,1,0,0" + (doubleMoney ? ",@atotal" : string.Empty) + @"		
                                ELSE 	
	                                EXEC Lcb_SaveToGatheringDly @Btypeid,@VchCode,@VchCode,@atotal,1,0" + (doubleMoney ? ",@atotal" : string.Empty) + @"	
                            END
                            IF @Error<>''
                                RAISERROR(@Error,16,1)
                            SELECT @nRet";
            Db.AddParameter("@VchCode", draftID);
            Db.AddParameter("@OperateTime", DateTime.Now);
            var code = Db.ExecuteIntSQL(sqlGatCost);
            // Any non-zero code is logged with its PostError text, or with the generic text when
            // the code is not in the map.
            if (code != 0)
                LogUtils.InfoFormat(string.Format("WMS回传过账失败：单据ID:{0};code:{1};错误原因：{2}", draftID, code,PostError.ContainsKey(code) ? PostError[code] : string.Format("其他过账错误：错误码{0}", code)));
            else
                LogUtils.InfoFormat(string.Format("{0}过账成功", draftID));
            return code == 0;
        }

        /// <summary>
        /// 更新错过账单据状态
        /// </summary>
        public void UpdateErrorDraftStatus()
        {
            // Resets every Dlyndx row left at draft 9 back to draft 1 across the whole table.
            // Draft 9 is the in-progress mark set by PostBill and PostWMSBill, so this covers a
            // post that ended before its own reset ran.
            Db.ExecuteNonQuerySQL("UPDATE dlyNdx SET Draft=1 WHERE  draft=9");
        }

    }
}
