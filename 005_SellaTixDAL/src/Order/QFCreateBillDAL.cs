/*
 * Turns imported online-store orders (Plu_EShopOrderBill and its detail tables) into draft sales
 * bills in BillIndex and SaleBill, then posts them, all through inline T-SQL run on the inherited
 * Db helper. A caller assigns SysConfig, calls SaveBillIndex to create the header and link the
 * orders, and feeds the returned bill id to SaveBillDetail and SaveAccount (or
 * SaveExpenseBillDetail). It then posts the draft through PostBill or PostWMSBill, both of which
 * call Gp_Auditing. Order progress is kept in OrderStatus: SaveBillIndex sets 1, posting sets 2,
 * UpdateOrderDeliveryStatus sets 3, and GetDeliveryBills moves orders between 0, 1 and 2 when
 * links and bills no longer agree. Each method adds its parameters immediately before the Execute
 * call that uses them.
 */
namespace SellaTix.DAL.Order
{
    using Carpa.Web.Script;
    using SellaTix.Model.SysSet;
    using SellaTix.Utils;
    using System;
    using System.Collections.Generic;
    using System.Data;

    /// <summary>
    /// Data access for creating and posting bills from store orders; every query goes through the
    /// DbHelper held by DALParent, so all methods on one instance share that connection helper and
    /// the cached HasJobID answer.
    /// </summary>
    public class QFCreateBillDAL : DALParent
    {
        /// <summary>
        /// Bill-creation settings that the caller must assign before SaveBillIndex (which reads
        /// BillCreateSummary) or SaveBillDetail (which reads AutoReadRule and AutoSplit); left
        /// null, either method throws NullReferenceException.
        /// </summary>
        public SysSetGridModel SysConfig;
        /// <summary>
        /// Cached text of the column count read by HasJobID; null or empty means the catalog has
        /// not been queried yet for this instance.
        /// </summary>
        private string hasJobID;
        private static Dictionary<int, string> PostError = new Dictionary<int, string>();

        public QFCreateBillDAL()
        {
        }

        /// <summary>
        /// Hands the given DbHelper to DALParent so every query here runs through it.
        /// </summary>
        public QFCreateBillDAL(DbHelper db) : base(db)
        {
        }

        /// <summary>
        /// Checks a draft bill and posts it through Gp_Auditing. Failed checks write ErrMsg on
        /// every order linked to the bill and end the batch without raising; a failed post writes
        /// ErrMsg and raises a severity-16 error; a successful post sets the linked orders to
        /// status 2 and logs it. The method returns true whenever the batch finishes without an
        /// error, so true alone does not prove the bill was posted.
        /// </summary>
        public bool PostBill(long draftID)
        {
            // @nRet starts at -10000, so any path that stops before Gp_Auditing reports failure.
            // @BID and @EID are INT, and comparing them with '' converts '' to 0, so those checks
            // mean "no record". Return bills (type 36) skip the warehouse check; types 11 and 45
            // also reject products that are missing, stopped or deleted. The CATCH rolls back any
            // transaction the procedure left open, and a nonzero result with no error text gets a
            // fixed message.
            string cmdText = " DECLARE @nRet int=-10000,@szPId VARCHAR(50)='',@Error VARCHAR(500)='',@OperatorID VarChar(50)='',@BillType INT=0\r\n                            ,@KID INT=0,@BID INT=0,@EID INT=0 \r\n                            SELECT @BillType=BillType,@KID=KRec,@BID=BRec,@EID=ERec FROM dbo.BillIndex b WHERE BillID=@BillNumberId\r\n                            IF @KID=0 AND @BillType<>36 SET @Error='仓库不存在'\r\n                            ELSE IF @BID='' SET @Error='往来单位不存在'\r\n                            ELSE IF @EID='' SET @Error='经手人不存在'\r\n                            IF @Error<>''\r\n                            BEGIN\r\n                                UPDATE dbo.Plu_EShopOrderBill SET ErrMsg=@Error where BillID IN (SELECT BillID FROM Plu_EShopBillRelation WHERE LCBillNO=@billNumberID)\r\n                                SELECT @nRet\r\n                                RETURN\r\n                            END\r\n                            IF (@BillType=11 OR @BillType=45) AND EXISTS(SELECT 1 FROM dbo.SaleBill d LEFT JOIN dbo.ptype p ON p.Rec = d.Prec WHERE BillID=@BillNumberId AND ( d.PRec=0 OR p.typeid IS NULL OR p.StopSale=1 OR p.deleted=1))                               \r\n                            BEGIN\r\n                                UPDATE dbo.Plu_EShopOrderBill SET ErrMsg='存在已删除或停用的商品' where BillID IN (SELECT BillID FROM Plu_EShopBillRelation WHERE LCBillNO=@billNumberID)\r\n                                SELECT @nRet\r\n                                RETURN\r\n                            END\r\n\r\n                            IF EXISTS(SELECT 1 FROM BillPayInfo d LEFT JOIN dbo.Atype a ON a.Rec = d.Arec WHERE BillID=@BillNumberId AND (d.ARec=0 OR a.Rec IS NULL  OR a.deleted=1))\r\n                            BEGIN\r\n                                UPDATE dbo.Plu_EShopOrderBill SET ErrMsg='存在已删除或停用的账户' where BillID IN (SELECT BillID FROM Plu_EShopBillRelation WHERE LCBillNO=@billNumberID)\r\n                                SELECT @nRet\r\n                                RETURN\r\n                            END\r\n\r\n                            BEGIN TRY\r\n                                 EXEC @nRet= Gp_Auditing @BillId=@billNumberID,@Audit=0,@szPId=@szPId output,@bReCreateBill=0\r\n\t\t\t\t\t\t\tEND TRY\r\n\t\t\t\t\t\t\tBEGIN CATCH\r\n\t\t\t\t\t\t\t    SELECT @Error=ERROR_MESSAGE()\r\n                                IF @@TRANCOUNT>0 ROLLBACK TRANSACTION\r\n\t\t\t\t\t\t\tEND CATCH\r\n                            IF @nRet=0\r\n                            BEGIN\r\n\t                            UPDATE dbo.Plu_EShopOrderBill SET OrderStatus=2,ErrMsg='' where BillID IN (SELECT BillID FROM Plu_EShopBillRelation WHERE LCBillNO=@billNumberID)\r\n                                INSERT INTO dbo.Plu_EShopOrderLog( BillID, LogTime, Content ) SELECT billID,@OperateTime,'业务同步中心单据过账' FROM Plu_EShopBillRelation WHERE LCBillNO=@billNumberID\r\n                            END\r\n                            IF @nRet<>0 AND @Error=''\r\n                                SET @Error='不满足过账条件'\r\n                            IF @Error<>''\r\n                            BEGIN\r\n                                UPDATE dbo.Plu_EShopOrderBill SET ErrMsg=@Error where BillID IN (SELECT BillID FROM Plu_EShopBillRelation WHERE LCBillNO=@billNumberID)\r\n                                RAISERROR(@Error,16,1)\r\n                            END";
            base.Db.AddParameter("@billNumberID", draftID);
            // Local server time of this process, used as LogTime for the posting log rows.
            base.Db.AddParameter("@OperateTime", DateTime.Now);
            // The value chosen by SELECT @nRet is not read here; validation failures can only be
            // seen afterwards through the orders' ErrMsg.
            base.Db.ExecuteNonQuerySQL(cmdText);
            return true;
        }

        /// <summary>
        /// Posts a bill without PostBill's data checks and returns true only when the script
        /// returns 0. A bill that is no longer a draft returns 0 without calling Gp_Auditing, so it
        /// counts as success. An error caught from the procedure is raised again, so it reaches the
        /// caller instead of a false return.
        /// </summary>
        public bool PostWMSBill(long draftID)
        {
            // @Draft defaults to 1, so if no BillIndex row matches the id the SELECT leaves it
            // unchanged and the script still calls Gp_Auditing. The final SELECT @nRet returns the
            // procedure's result code.
            string cmdText = " DECLARE @nRet int=-10000,@szPId VARCHAR(50)='',@Draft BIT=1,@Error VARCHAR(500)='',@OperatorID VarChar(50)='',@BillType INT=0         \r\n                            SELECT @OperatorID=Bill,@BillType=BillType,@Draft=Draft FROM dbo.BillIndex b WHERE BillID=@BillNumberId\r\n                            IF @Draft=0\r\n                            BEGIN\r\n                                SELECT 0\r\n                                RETURN\r\n                            END\r\n                            BEGIN TRY\r\n                                EXEC @nRet= Gp_Auditing @BillId=@billNumberID,@Audit=0,@szPId=@szPId output,@bReCreateBill=0\r\n                                IF @@TRANCOUNT>0 ROLLBACK TRANSACTION\r\n\t\t\t\t\t\t\tEND TRY\r\n\t\t\t\t\t\t\tBEGIN CATCH\r\n\t\t\t\t\t\t\t    SELECT @Error=ERROR_MESSAGE()\r\n\t\t\t\t\t\t\tEND CATCH\r\n                            IF @Error<>''\r\n                                RAISERROR(@Error,16,1)\r\n                            SELECT @nRet";
            base.Db.AddParameter("@billNumberID", draftID);
            // ExecuteIntSQL reads the integer the script selects: 0 for an already-posted bill,
            // otherwise the code Gp_Auditing returned.
            int num = base.Db.ExecuteIntSQL(cmdText);
            if (num != 0)
            {
                // Records the bill id and the nonzero code; in this branch the return value is
                // always false.
                LogUtils.InfoFormat($"自动过账失败：单据ID:{draftID};code:{num}", new object[0]);
                return (num == 0);
            }
            // Only reached when the code is 0.
            LogUtils.InfoFormat($"{draftID}过账成功", new object[0]);
            return (num == 0);
        }

        /// <summary>
        /// Writes payment accounts or recomputes totals for a new bill, depending on the first
        /// order's shop config. For type 36, or when the price type is 'EShopPrice' (also the value
        /// when no config row exists), order account amounts are summed per AccountID into
        /// BillPayInfo. For example, totalmoney 100, BenefitMoney 10 and accounts paying 60 and 30
        /// give totalinmoney 90 and JsYetotal 100-10-90=0. Otherwise totalmoney becomes the sum of
        /// SaleBill.total, BenefitMoney is cleared, and JsYetotal equals that sum.
        /// </summary>
        public void SaveAccount(List<long> billIDs, long billNumberID, int billType)
        {
            // The order ids are written into the IN list as text; ROW_NUMBER over AccountID gives
            // each summed account row an Ord starting at 1.
            string[] textArray1 = new string[] { 
                "DECLARE @PRiceTypeID VARCHAR(20)='EShopPrice',@Total DECIMAL(20,8)=0\r\n                        SELECT @PRiceTypeID=PRTypeID FROM Plu_SS_BillCreateCfg WHERE EShopID=(SELECT EShopID FROM Plu_EShopOrderBill WHERE BillID=@billID)\r\n                        IF @billType=36 OR @PRiceTypeID='EShopPrice'\r\n                        BEGIN\r\n                            INSERT INTO dbo.BillPayInfo( BillID ,Ord ,ARec,Total)\r\n\t                        SELECT @BillNumberID,ROW_NUMBER() OVER(ORDER BY AccountID),AccountID,SUM(Total)\r\n\t                        FROM dbo.Plu_EShopMulAccounts WHERE billID IN(", 
                string.Join<long>(",", billIDs), 
                ") GROUP BY AccountID\r\n                            SELECT @Total=SUM(Total) FROM dbo.BillPayInfo WHERE BillID=@BillNumberID\r\n                            IF @Total>0\r\n                            BEGIN\r\n                                UPDATE BillIndex SET totalinmoney=@Total,JsYetotal=totalmoney-BenefitMoney-@Total,MoneyDate=BillDate WHERE BillID=@BillNumberID                           \r\n                            END\r\n                        END\r\n                        ELSE\r\n                            UPDATE dbo.BillIndex SET totalmoney=a.total,BenefitMoney=0,JsYetotal=a.total FROM (SELECT SUM(total) total FROM SaleBill WHERE BillID=@BillNumberID)a WHERE BillIndex.BillID=@BillNumberID"
             };
            // The three pieces are joined with no separator, so the id list lands directly between
            // "IN(" and ")".
            string cmdText = string.Concat(textArray1);
            // Only the first order picks the shop config; an empty list throws
            // ArgumentOutOfRangeException here, before any SQL runs.
            base.Db.AddParameter("@BillID", billIDs[0]);
            base.Db.AddParameter("@BillNumberID", billNumberID);
            base.Db.AddParameter("@billType", billType);
            base.Db.ExecuteNonQuerySQL(cmdText);
        }

        /// <summary>
        /// Inserts one draft BillIndex header for one or more orders and returns its new BillID, or
        /// a value of 0 or less when no id came back. The header's date, shop, unit, handler and
        /// warehouse come from the first order. A single order gets a summary built from config and
        /// its own total; several orders get a generated bill code and summed totals. When the id
        /// is positive, every order is linked to it, set to status 1 and logged.
        /// </summary>
        public long SaveBillIndex(List<long> billIDs, int billType, string operatorID)
        {
            string str2;
            long num;
            // The three fragments are placed into the header script: str3 extends the SELECT list
            // ({0}), str runs after the lookups ({1}), and str4 adds a join ({2}); each stays
            // empty when its case does not apply.
            string str = string.Empty;
            string str3 = string.Empty;
            string str4 = string.Empty;
            // Reading the list here is where a null SysConfig first fails.
            List<BillCreateSummary> billCreateSummary = this.SysConfig.BillCreateSummary;
            // An empty list also takes this branch, but billIDs[0] below then throws before any
            // SQL runs.
            if (billIDs.Count <= 1)
            {
                List<string> list2 = new List<string>();
                bool flag = false;
                // Each chosen summary item adds one column expression, in config order, and they
                // are later joined with ';'. For example, PlateTradeNo then ReceiveName give
                // "EShopBillCode+';'+Receiver". Items not listed in the switch add nothing.
                foreach (BillCreateSummary summary in billCreateSummary)
                {
                    switch (summary)
                    {
                        case BillCreateSummary.BuyerMsg:
                            list2.Add("BuyerMessage");
                            break;

                        case BillCreateSummary.ContactWay:
                            list2.Add("MTel");
                            flag = true;
                            break;

                        case BillCreateSummary.EShopBillSummary:
                            list2.Add("Remark");
                            break;

                        case BillCreateSummary.PlateTradeNo:
                            list2.Add("EShopBillCode");
                            break;

                        case BillCreateSummary.ReceiveAddress:
                            // The four address parts are concatenated with no separator between
                            // them.
                            list2.Add("Province+City+District+Address");
                            flag = true;
                            break;

                        case BillCreateSummary.ReceiveName:
                            list2.Add("Receiver");
                            flag = true;
                            break;

                        case BillCreateSummary.LogisticNo:
                            list2.Add("LogisticsCode");
                            flag = true;
                            break;

                        case BillCreateSummary.LogisticCompany:
                            list2.Add("LogisticsName");
                            flag = true;
                            break;

                        case BillCreateSummary.DingDingTMSDeliverNo:
                            list2.Add("DDTMSDeliveryCode");
                            flag = true;
                            break;
                    }
                    // Fields such as receiver, phone, address and logistics live in the buyer-info
                    // table, so that table is joined only when one of them is chosen. The join is
                    // a LEFT JOIN, so an order without a buyer-info row still yields its header.
                    if (flag)
                    {
                        str4 = " LEFT JOIN Plu_EShopOrderBuyInfo bi ON b.BillID=bi.BillID ";
                    }
                }
                // With no summary items, @Summary becomes an empty string and replaces the
                // script's default text, so that default only survives in the multi-order case.
                string text1 = (list2.Count == 0) ? "''" : string.Join("+';'+", list2);
                // A single order's bill total includes freight: Total 100 and BuyFreight 8 give
                // @Total 108; with Privilege 5, JsYetotal is inserted as 108-5=103.
                str3 = string.Format(",@Total=Total+BuyFreight,@Privilege=Privilege,@Summary={0}", text1);
            }
            else
            {
                // Runs after the first order's header values are read, so it overwrites them:
                // totals are summed over all orders with freight included, the comment becomes a
                // fixed text, and the bill code is replaced by the one GP_CreateBillCode returns.
                // If that procedure returns an empty code, the first order's OrderCode stays as
                // the bill code.
                str = string.Format("DECLARE  @NewBillCode VARCHAR(200)=''\r\n                                    exec GP_CreateBillCode 0,@BillType,@NewBillCode output,0,@OperatorID,''\r\n                                    SELECT @Total=SUM(Total)+SUM(BuyFreight),@Privilege=SUM(Privilege) FROM Plu_EShopOrderBill WHERE BillID IN({0})\r\n                                    IF @NewBillCode<>'' SET @BillCode=@NewBillCode\r\n                                    SET @Explain='汇总生成单据'\r\n                                    SET @OrderCode=''", string.Join<long>(",", billIDs));
            }
            // The unit comes from the order's BTypeID and falls back to the shop config's BTypeID
            // when it is 0 or not found. @GBID takes the unit's JSBRec, or the unit itself when
            // that is 0, and goes into BRec while @BID goes into JSBRec. Return bills (type 36)
            // get KRec 0 and tax 0. The bill is inserted as a draft, GspId is the current maximum
            // plus 1, and SCOPE_IDENTITY returns the new key.
            str2 = "DECLARE @BillCode VARCHAR(200)='',@Summary VARCHAR(256)='网店订单汇总生成',@BillDate VARCHAR(20)='',@BTypeID VARCHAR(50)=''\r\n                           ,@EShopID INT=0,@cid INT=0,@Explain VARCHAR(256)='',@Total DECIMAL(20,2)=0,@DeptID INT=0,@GBID INT=0,@BillNumberId BIGINT=0\r\n                           ,@OrderCode VARCHAR(200)='',@Period INT=1,@Privilege DECIMAL(20,8)=0,@EID INT=0,@KID INT=0,@BID INT=0,@OperatorRec INT=0,@ChangeID INT\r\n                           SELECT @BillCode=OrderCode,@OrderCode=OrderCode,@BillDate=BillDate,@EShopID=EShopID,@BID=BTypeID,@EID=ElyID,@KID=WhsID{0} \r\n                           FROM dbo.Plu_EShopOrderBill b{2} WHERE b.BillID=@billID\r\n                           IF @BID<>0\r\n                           SELECT @BTypeID=typeid FROM BType WHERE Rec=@BID\r\n                           IF @BTypeID=''\r\n                                SELECT @BTypeID=BTypeID FROM Plu_SS_BillCreateCfg WHERE EShopID=@EShopID\r\n                            SELECT @DeptID=Department FROM dbo.employee WHERE Rec=@EID\r\n                            SELECT @GBID=JSBRec,@BID=Rec FROM  dbo.btype WHERE typeid=@BTypeID\r\n                            IF @GBID=0\r\n                                SET @GBID=@BID\t\t\r\n                            SET @ChangeID=dbo.fn_GetBtypeChangeID(@BID)\r\n                            SELECT @OperatorRec=Rec FROM employee where typeid=@OperatorID\r\n\t                        SET @Period = (SELECT SubValue  FROM sysdata WHERE SubName='period' )\r\n                            SET @Explain='网店单据【'+@BillCode+'】'\r\n                            {1}\r\n\r\n                            INSERT INTO\tBillIndex ( BillDate,BillCode,BillType,explain,Comment,BRec,JSBRec,ERec,KRec,ifchecked,checke,BillE\r\n\t\t                            ,totalmoney,draft,Department,MoneyDate,period,tax,BenefitMoney,KRec2,CanDelete,ChangeID\r\n                                    ,totalinmoney,totalqty,RedWord,OrderId,posid,area,JsYetotal,JsFlag,QualityStatus,GspId,PriceDiff,BillStatus\r\n                                    ,PrintTime,nSysFlag,OfficeId,OutStockLaw,SendWay,IsRedWordNew,BillDetailCount,invoice) \r\n                            VALUES (@BillDate,@BillCode,@BillType,@Explain,@Summary,@GBID,@BID,@EID,CASE WHEN @BillType=36 THEN 0 ELSE @KID END,0,0,@EID\r\n\t\t                           ,@Total,1,@DeptID,@BillDate,@period,CASE WHEN @BillType=36 THEN 0 ELSE -10 END,@Privilege,0,1,@ChangeID\r\n                                   ,0,0,0,0,0,0,@Total-@Privilege,'',0,ISNULL((SELECT MAX(GspID) FROM BillIndex),0)+1,0,0\r\n                                   ,0,0,0,'z','',0,1,'')\r\n                            SELECT @BillNumberId=SCOPE_IDENTITY()\r\n                            SELECT @BillNumberId";
            base.Db.AddParameter("@BillType", billType);
            base.Db.AddParameter("@billID", billIDs[0]);
            base.Db.AddParameter("@OperatorID", operatorID);
            // Placeholders map to str3 ({0}), str ({1}) and str4 ({2}); the first column of the
            // first row returned is the new BillID.
            num = Convert.ToInt64(base.Db.ExecuteFirstRowSQL(string.Format(str2, str3, str, str4))[0]);
            // Links, status changes and logs are written only when a positive id came back, so a
            // failed insert leaves the orders untouched.
            if (num > 0L)
            {
                // Joining with "),(" makes one row constructor per id; for ids 5 and 9 this gives
                // VALUES(5),(9). The table variable then feeds the relation insert, the status
                // update to 1 and the log insert.
                str2 = string.Format("DECLARE @billIDList TABLE(billID BIGINT) INSERT INTO @billIDList VALUES({0})\r\n                                     INSERT INTO dbo.Plu_EShopBillRelation( BillID ,LCBillNO ,LCBillType)\r\n                                     SELECT billID,@BillNumberID,@billType FROM @billIDList\r\n                                     UPDATE e SET OrderStatus=1,ErrMsg='' FROM Plu_EShopOrderBill e INNER JOIN @billIDList l ON e.billID=l.billID \r\n                                     INSERT INTO dbo.Plu_EShopOrderLog( BillID, LogTime, Content )\r\n                                     SELECT billID,@OperateTime,'生成单据' FROM @billIDList\r\n                                    ", string.Join<long>("),(", billIDs));
                base.Db.AddParameter("@BillNumberID", num);
                base.Db.AddParameter("@BillType", billType);
                base.Db.AddParameter("@OperateTime", DateTime.Now);
                base.Db.ExecuteNonQuerySQL(str2);
            }
            return num;
        }

        /// <summary>
        /// Fills SaleBill lines for a header that SaveBillIndex created, since the warehouse is
        /// read from that header's KRec. The script first clears the orders' serial IDs and matches
        /// serials again, then inserts goods lines, and for types 11 and 45 one freight line. It
        /// then recomputes totalqty and BillDetailCount. When AutoSplit is 1, SplitByBatch runs
        /// afterwards in a separate call.
        /// </summary>
        public void SaveBillDetail(List<long> billIDs, long billNumberID, int billType)
        {
            object[] args;
            string cmdText = "SELECT PRTypeID FROM  Plu_SS_BillCreateCfg WHERE EShopID=(SELECT EShopID FROM Plu_EShopOrderBill WHERE BillID=@billID)";
            base.Db.AddParameter("@billID", billIDs[0]);
            DataRow row = base.Db.ExecuteFirstRowSQL(cmdText);
            // PRTypeID is either 'EShopPrice' (use the order's prices) or the name of a PtypePrice
            // column. A missing config row or an empty value stops with an exception before any
            // line is written.
            string str2 = (row == null) ? string.Empty : row[0].ToString();
            if (string.IsNullOrEmpty(str2))
            {
                throw new Exception("订单网店没有进行单据生成配置");
            }
            // Comma-separated order ids, placed into every {0} IN list of the script.
            string str4 = string.Join<long>(",", billIDs);
            // Loads the freight product from config GoodsID, the warehouse from the header, and
            // @FGrec, the position linked to the freight product in that warehouse. Serial IDs for
            // all the orders' details are reset first, so each run matches serials from scratch.
            string str3 = "DECLARE @OrderDate VARCHAR(20)='',@FPTypeID VARCHAR(50)='', @FPRec INT=0,@PRiceTypeID VARCHAR(20)=''\r\n                            ,@EShopID INT=0,@WhsID INT=0,@Grec INT=0,@FGrec INT=0\r\n                        SELECT @OrderDate=BillDate,@EShopID=EShopID FROM Plu_EShopOrderBill WHERE BillID=@billID\r\n                        SELECT @FPTypeID=GoodsID,@PRiceTypeID=PRTypeID FROM Plu_SS_BillCreateCfg WHERE EShopID=@EShopID\r\n                        SELECT @FPRec=Rec FROM PType WHERE typeid=@FPTypeID    \r\n                        SELECT @WhsID=KRec FROM dbo.BillIndex WHERE BillID=@billNumberID\r\n                        SELECT TOP 1 @Grec =Rec FROM dbo.klocation WHERE Krec=@WhsID\r\n                        SELECT TOP 1 @FGrec =Grec FROM PKGLink WHERE PRec=@FPRec AND KRec=@WhsID AND Type=1\r\n                        UPDATE Plu_EShopOrderDetail_Serial SET SerialID='' WHERE DID IN(SELECT DID FROM Plu_EShopOrderDetail WHERE BillID IN ({0}) )\r\n                        ";
            if (billType == 11)
            {
                // Sales (type 11) match each serial text to an SNList entry for the same product,
                // warehouse and position; an empty WhsPtID is compared as '0'. Serials with no
                // match keep an empty SerialID.
                str3 = str3 + "UPDATE s SET SerialID=sn.ID\r\n                        FROM dbo.Plu_EShopOrderDetail_Serial s\r\n                        INNER JOIN dbo.Plu_EShopOrderDetail d ON d.DID = s.DID\r\n                        INNER JOIN dbo.SNList sn ON sn.SN=s.Serial AND sn.GRec=CASE WHEN WhsPtID='' THEN '0' ELSE WhsPtID END AND sn.PRec=d.GoodsID AND sn.Krec=@WhsID\r\n                        WHERE BillID IN ({0}) \r\n                        ";
            }
            else if (billType == 45)
            {
                // Type 45 matches serials against SNList entries with Status 11 and against
                // SNListTemp. Serials still unmatched are inserted into SNListTemp; OUTPUT records
                // each new ID beside its serial text in @Temp, and the final update copies those
                // IDs back by serial text.
                str3 = str3 + " \r\n                        UPDATE s SET SerialID=sn.ID\r\n                        FROM dbo.Plu_EShopOrderDetail_Serial s\r\n                        INNER JOIN dbo.Plu_EShopOrderDetail d ON d.DID = s.DID\r\n                        INNER JOIN (\r\n                        SELECT ID,SN,Prec,KRec,GRec FROM dbo.SNList WHERE Status=11\r\n                        UNION ALL\r\n                        SELECT ID,SN,Prec,KRec,GRec FROM dbo.SNListTemp\r\n                        )sn ON sn.SN=s.Serial AND sn.GRec=CASE WHEN WhsPtID='' THEN '0' ELSE WhsPtID END AND sn.PRec=d.GoodsID AND sn.Krec=@WhsID\r\n                        WHERE BillID IN ({0})\r\n       \r\n                         DECLARE @Temp TABLE(Serial VARCHAR(50),SNID INT)       \r\n                        INSERT INTO dbo.SNListTemp ( SN ,Prec ,Krec ,GRec)\r\n                        OUTPUT Inserted.ID,Inserted.SN INTO @temp(SNID,Serial)        \r\n                        SELECT Serial,d.GoodsID,@WhsID,CASE WHEN WhsPtID='' THEN '0' ELSE WhsPtID END\r\n                        FROM dbo.Plu_EShopOrderDetail_Serial s\r\n                        INNER JOIN dbo.Plu_EShopOrderDetail d ON d.DID = s.DID\r\n                        WHERE BillID IN ({0}) AND SerialID=''\r\n\r\n                        UPDATE s SET SerialID=t.SNID\r\n                        FROM dbo.Plu_EShopOrderDetail_Serial s\r\n                        INNER JOIN dbo.Plu_EShopOrderDetail d ON d.DID = s.DID\r\n                        INNER JOIN @Temp t  ON t.Serial=s.Serial\r\n                        WHERE BillID IN ({0}) AND SerialID=''\r\n                        ";
            }
            // str5, str6 and str7 fill the goods insert's {1} batch column list, {2} matching
            // values and {3} stock join. By default only costprice is written, as 0, with no join.
            string str5 = "costprice";
            string str6 = "0";
            string str7 = "";
            // With read rule 0 or 1 and no auto split, each line takes its batch fields from one
            // stock row: the rank-1 row with Qty>0 for its warehouse, position and product. Rule 0
            // orders by GoodsID; rule 1 orders by Qty DESC first. For example, stocks with GoodsID
            // 7 qty 2 and GoodsID 9 qty 10 give 7 under rule 0 and 9 under rule 1.
            if (((this.SysConfig.AutoReadRule == 0) || (this.SysConfig.AutoReadRule == 1)) && (this.SysConfig.AutoSplit == 0))
            {
                object[] objArray5 = new object[] { str5, ",jobnumber,OutFactoryDate,ValidityPeriod,StockUniqueid,ProviderId,JobCode,GermJobNumber,CheckReportNo", this.HasJobID ? ",GJobid" : string.Empty };
                str5 = string.Concat(objArray5);
                // The stock join is a LEFT JOIN, so ISNULL gives lines with no stock row zeros and
                // empty strings instead of NULL.
                object[] objArray6 = new object[] { "ISNULL(costprice,0)", ",ISNULL(jobnumber,''),OutFactoryDate,ValidityPeriod,StockUniqueid,ISNULL(ProviderId,0),ISNULL(JobCode,''),ISNULL(GermJobNumber,''),ISNULL(CheckReportNo,'')", this.HasJobID ? ",ISNULL(GJobid,0)GJobid" : string.Empty };
                str6 = string.Concat(objArray6);
                // {0} adds the Qty DESC ordering for rule 1, {1} adds GJobid when SaleBill has it,
                // and {2} is the alias the join binds to: dw for a single order, ND for grouped
                // orders.
                args = new object[] { (this.SysConfig.AutoReadRule == 1) ? "Qty DESC," : string.Empty, this.HasJobID ? ",GJobid" : string.Empty, (billIDs.Count == 1) ? "dw" : "ND" };
                str7 = string.Format("LEFT JOIN (\r\n                                SELECT KRec,GRec,PRec,Qty,Price costprice,jobnumber,OutFactoryDate,ValidityPeriod,StockUniqueid,ProviderId,JobCode,GermJobNumber,CheckReportNo\r\n                                        {1},RANK()OVER(PARTITION BY KRec,GRec,PRec ORDER BY {0}GoodsID)BRID FROM dbo.GOODSSTOCKS WHERE Qty>0\r\n                                )gs ON BRID =1 AND gs.PRec=p.Rec AND gs.GRec={2}.WhsPtID AND gs.KRec=@WhsID\r\n                                ", args);
            }
            // A single order gets one SaleBill line per detail and warehouse-position row. The
            // INNER JOIN means a detail with no position row produces no line.
            if (billIDs.Count == 1)
            {
                // 'EShopPrice' uses the order's price as the base-unit price and splits the detail
                // Total by position quantity: Total 30 on Qty 3 split 2 and 1 gives 20 and 10. The
                // unit is picked by d.UnitID+1, so UnitID 1 or 2 selects unit 2 or 3 with its
                // rate, and 0 or NULL falls back to unit 1 with rate 1. The first-ranked position
                // also gathers serials whose position has no row.
                if (str2 == "EShopPrice")
                {
                    str3 = str3 + "INSERT INTO SaleBill( BillID,KRec,GRec,PRec,Qty,SalePrice,AssQty,AssSalePrice,Unit,UnitRate,discount,Tax\r\n\t\t\t\t\t                            ,DiscountPrice,AssDiscountPrice,TaxPrice,AssTaxPrice,total,TaxTotal,{1}\r\n\t\t\t\t\t                            ,PriceType,comment,ChangeID,Eligible,Ord,SNTEXT)\r\n                     SELECT @BillNumberId,@WhsID,IsNULL(l.Rec,0),GoodsID,dw.Qty,Price,dw.Qty/ISNULL(pu.Rate,1),Price*ISNULL(pu.Rate,1),ISNULL(pu.UnitID,1),ISNULL(pu.Rate,1),100,0\r\n                            ,Price,Price*ISNULL(pu.Rate,1),Price,Price*ISNULL(pu.Rate,1),ROUND(Total*dw.Qty/d.Qty,2),ROUND(Total*dw.Qty/d.Qty,2),{2}\r\n                           ,IsGift,Remark,dbo.fn_GetPtypeChangeID(GoodsID),'合格',ROW_NUMBER() OVER(ORDER BY d.DID)\r\n                            ,ISNULL(CASE WHEN dw.RID=1 THEN (SELECT SerialID+',' FROM dbo.Plu_EShopOrderDetail_Serial ds WHERE DID=dw.DID AND (WhsPtID=dw.WhsPtID OR NOT EXISTS(SELECT 1 FROM Plu_EShopOrderDetail_WhsPt WHERE DID=ds.DID AND WhsPtID=ds.WhsPtID)) \r\n                                FOR XML PATH('')) ELSE (SELECT SerialID+',' FROM dbo.Plu_EShopOrderDetail_Serial WHERE WhsPtID=dw.WhsPtID AND DID=dw.DID FOR XML PATH('')) END,'')\r\n                    FROM dbo.Plu_EShopOrderDetail d\r\n                    LEFT JOIN dbo.ptype p ON GoodsID=p.Rec\r\n                     LEFT JOIN(\r\n                     SELECT Rec,2 UnitID,UnitRate1 Rate FROM dbo.ptype WHERE Unit2<>''\r\n                      UNION ALL\r\n                     SELECT Rec,3 UnitID,UnitRate2 FROM dbo.ptype WHERE Unit3<>''\r\n                        )pu ON pu.Rec = p.Rec AND pu.unitID =(CAST(ISNULL(d.UnitID,'0') AS INT)+1)\r\n                    INNER JOIN(SELECT *,RANK()OVER(PARTITION BY DID ORDER BY WhsPtID)RID FROM dbo.Plu_EShopOrderDetail_WhsPt dw)dw ON dw.DID = d.DID\r\n                    LEFT JOIN klocation l ON l.Rec=dw.WhsPtID\r\n                    {3}\r\n                    WHERE BillID=@BillID\r\n                        ";
                }
                else
                {
                    // Other price types read the PtypePrice column named by PRTypeID at the chosen
                    // unit and divide it by the unit rate to get the base price. For example, 12
                    // per box with rate 6 gives SalePrice 2, and a base quantity of 12 gives total
                    // ROUND(2*12,2)=24.
                    object[] objArray1 = new object[] { 
                        str3, "INSERT INTO SaleBill( BillID,KRec,GRec,PRec,Qty,SalePrice,AssQty,AssSalePrice,Unit,UnitRate,discount,Tax\r\n\t\t\t\t\t                                            ,DiscountPrice,AssDiscountPrice,TaxPrice,AssTaxPrice,total,TaxTotal,{1}\r\n\t\t\t\t\t                                            ,PriceType,comment,ChangeID,Eligible,Ord,SNTEXT)\r\n                     SELECT @BillNumberId,@WhsID,IsNULL(l.Rec,0),GoodsID,dw.Qty,ISNULL(pp.", str2, ",0)/ISNULL(pu.Rate,1),dw.Qty/ISNULL(pu.Rate,1),ISNULL(pp.", str2, ",0),ISNULL(pu.UnitID,1),ISNULL(pu.Rate,1),100,0\r\n                            ,ISNULL(pp.", str2, ",0)/ISNULL(pu.Rate,1),ISNULL(pp.", str2, ",0),ISNULL(pp.", str2, ",0)/ISNULL(pu.Rate,1),ISNULL(pp.", str2, ",0),ROUND(ISNULL(pp.", str2, ",0)/ISNULL(pu.Rate,1)*dw.Qty,2),ROUND(ISNULL(pp.", str2, ",0)/ISNULL(pu.Rate,1)*dw.Qty,2),{2}\r\n                           ,IsGift,Remark,dbo.fn_GetPtypeChangeID(GoodsID),'合格',ROW_NUMBER() OVER(ORDER BY d.DID)\r\n                            ,ISNULL(CASE WHEN dw.RID=1 THEN (SELECT SerialID+',' FROM dbo.Plu_EShopOrderDetail_Serial ds WHERE DID=dw.DID AND (WhsPtID=dw.WhsPtID OR NOT EXISTS(SELECT 1 FROM Plu_EShopOrderDetail_WhsPt WHERE DID=ds.DID AND WhsPtID=ds.WhsPtID)) \r\n                                FOR XML PATH('')) ELSE (SELECT SerialID+',' FROM dbo.Plu_EShopOrderDetail_Serial WHERE WhsPtID=dw.WhsPtID AND DID=dw.DID FOR XML PATH('')) END,'')\r\n                    FROM dbo.Plu_EShopOrderDetail d\r\n                    LEFT JOIN dbo.ptype p ON GoodsID=p.Rec\r\n                     LEFT JOIN(\r\n                     SELECT Rec,2 UnitID,UnitRate1 Rate FROM dbo.ptype WHERE Unit2<>''\r\n                      UNION ALL\r\n                     SELECT Rec,3 UnitID,UnitRate2 FROM dbo.ptype WHERE Unit3<>''\r\n                        )pu ON pu.Rec = p.Rec AND pu.unitID =(CAST(ISNULL(d.UnitID,'0') AS INT)+1)\r\n                    INNER JOIN(SELECT *,RANK()OVER(PARTITION BY DID ORDER BY WhsPtID)RID FROM dbo.Plu_EShopOrderDetail_WhsPt dw)dw ON dw.DID = d.DID\r\n                    LEFT JOIN klocation l ON l.Rec=dw.WhsPtID\r\n                    LEFT JOIN PtypePrice pp ON p.Rec=pp.PRec AND pp.Unit=ISNULL(pu.UnitID,1)\r\n                    ", str7, "\r\n                    WHERE BillID=@BillID\r\n                        "
                     };
                    str3 = string.Concat(objArray1);
                }
            }
            else if (str2 == "EShopPrice")
            {
                // Several orders are merged into lines grouped by goods, item, type, position,
                // unit, price, remark and gift flag. Quantities are summed, and totals are
                // prorated per position before summing. ND.DID is only a row number that orders
                // the Ord values. RID ranks positions inside a group, so rank 1 also gathers
                // serials from details with no matching position row.
                str3 = str3 + "INSERT INTO SaleBill(BillID,KRec,GRec,PRec,Qty,SalePrice,AssQty,AssSalePrice,Unit,UnitRate,discount,Tax\r\n                                                ,DiscountPrice,AssDiscountPrice,TaxPrice,AssTaxPrice,total,TaxTotal,{1}\r\n                                                ,PriceType,comment,ChangeID,Eligible,Ord,SNTEXT)\r\n                            SELECT @BillNumberId,@WhsID,IsNULL(l.Rec,0),GoodsID,DWQty,Price,DWQty/ISNULL(pu.Rate,1),Price*ISNULL(pu.Rate,1),ISNULL(pu.UnitID,1),ISNULL(pu.Rate,1),100,0\r\n                                    ,Price,Price*ISNULL(pu.Rate,1),Price,Price*ISNULL(pu.Rate,1),Total,Total,{2}\r\n                                    ,IsGift,Remark,dbo.fn_GetPtypeChangeID(GoodsID),'合格',ROW_NUMBER() OVER(ORDER BY ND.DID)\r\n\t\t                            ,ISNULL((SELECT SerialID+',' FROM dbo.Plu_EShopOrderDetail_Serial ds INNER JOIN Plu_EShopOrderDetail dd ON dd.DID = ds.DID \r\n\t\t\t                            WHERE BillID IN ({0}) AND GoodsID=ND.GoodsID AND ItemID=ND.ItemID AND ItemType=ND.ItemType AND UnitID=ND.UnitID AND Price=ND.Price AND Remark=ND.Remark AND IsGift=ND.IsGift \r\n\t\t\t                            AND(WhsPtID=ND.WhsPtID OR RID=1 AND NOT EXISTS(SELECT 1 FROM Plu_EShopOrderDetail_WhsPt WHERE DID=ds.DID AND WhsPtID=ds.WhsPtID))   FOR XML PATH('')),'') \r\n                            FROM(SELECT GoodsID,ItemID,ItemType,WhsPtID,UnitID,Price,Remark,IsGift,SUM(d.Qty)Qty,SUM(dw.Qty)DWQty,ROUND(SUM(Total*dw.Qty/d.Qty),2)Total,\r\n                                         ROW_NUMBER()OVER(ORDER BY GoodsID,ItemID,ItemType,WhsPtID,UnitID,Price,Remark,IsGift) DID,\r\n\t\t\t                            RANK()OVER(PARTITION BY GoodsID,ItemID,ItemType,UnitID,Price,Remark,IsGift ORDER BY WhsPtID)RID FROM  dbo.Plu_EShopOrderDetail d \r\n\t                            INNER JOIN dbo.Plu_EShopOrderDetail_WhsPt dw ON d.DID=dw.DID \r\n\t                            WHERE BillID IN ({0})\r\n\t                            GROUP BY GoodsID,ItemID,ItemType,WhsPtID,UnitID,Price,Remark,IsGift) ND\r\n                            LEFT JOIN dbo.ptype p ON ND.GoodsID=p.Rec\r\n                            LEFT JOIN(\r\n                                 SELECT Rec,2 UnitID,UnitRate1 Rate FROM dbo.ptype WHERE Unit2<>''\r\n                                  UNION ALL\r\n                                 SELECT Rec,3 UnitID,UnitRate2 FROM dbo.ptype WHERE Unit3<>''\r\n                            )pu ON pu.Rec = p.Rec AND pu.unitID =(CAST(ISNULL(ND.UnitID,'0') AS INT)+1)\r\n                            LEFT JOIN klocation l ON l.Rec=ND.WhsPtID\r\n                            {3}\r\n                        ";
            }
            else
            {
                // Same merge for table prices, except that order price is left out of the
                // grouping, because the price comes from PtypePrice and lines that differ only in
                // order price fall together.
                object[] objArray2 = new object[] { 
                    str3, "INSERT INTO SaleBill( BillID,KRec,GRec,PRec,Qty,SalePrice,AssQty,AssSalePrice,Unit,UnitRate,discount,Tax\r\n\t\t\t\t\t                                ,DiscountPrice,AssDiscountPrice,TaxPrice,AssTaxPrice,total,TaxTotal,{1}\r\n\t\t\t\t\t                                ,PriceType,comment,ChangeID,Eligible,Ord,SNTEXT)\r\n                            SELECT @BillNumberId,@WhsID,IsNULL(l.Rec,0),GoodsID,DWQty,ISNULL(pp.", str2, ",0)/ISNULL(pu.Rate,1),DWQty/ISNULL(pu.Rate,1),ISNULL(pp.", str2, ",0),ISNULL(pu.UnitID,1),ISNULL(pu.Rate,1),100,0\r\n                                ,ISNULL(pp.", str2, ",0)/ISNULL(pu.Rate,1),ISNULL(pp.", str2, ",0),ISNULL(pp.", str2, ",0)/ISNULL(pu.Rate,1),ISNULL(pp.", str2, ",0),ROUND(ISNULL(pp.", str2, ",0)/ISNULL(pu.Rate,1)*DWQty,2),ROUND(ISNULL(pp.", str2, ",0)/ISNULL(pu.Rate,1)*DWQty,2),{2}\r\n                                ,IsGift,Remark,dbo.fn_GetPtypeChangeID(GoodsID),'合格',ROW_NUMBER() OVER(ORDER BY ND.DID)\r\n\t\t\t\t\t            ,ISNULL((SELECT SerialID+',' FROM dbo.Plu_EShopOrderDetail_Serial ds INNER JOIN Plu_EShopOrderDetail dd ON dd.DID = ds.DID \r\n\t\t\t                            WHERE BillID IN ({0}) AND GoodsID=ND.GoodsID AND ItemID=ND.ItemID AND ItemType=ND.ItemType AND UnitID=ND.UnitID AND Remark=ND.Remark AND IsGift=ND.IsGift \r\n\t\t\t                            AND(WhsPtID=ND.WhsPtID OR RID=1 AND NOT EXISTS(SELECT 1 FROM Plu_EShopOrderDetail_WhsPt WHERE DID=ds.DID AND WhsPtID=ds.WhsPtID))   FOR XML PATH('')),'') \r\n                             FROM (SELECT GoodsID,ItemID,ItemType,WhsPtID,UnitID,Remark,IsGift,SUM(d.Qty)Qty,SUM(dw.Qty)DWQty,\r\n                                        ROW_NUMBER()OVER(ORDER BY GoodsID,ItemID,ItemType,WhsPtID,UnitID,Remark,IsGift) DID,\r\n\t\t\t                            RANK()OVER(PARTITION BY GoodsID,ItemID,ItemType,UnitID,Remark,IsGift ORDER BY WhsPtID)RID FROM  dbo.Plu_EShopOrderDetail d \r\n\t                            INNER JOIN dbo.Plu_EShopOrderDetail_WhsPt dw ON d.DID=dw.DID \r\n\t                              WHERE BillID IN ({0}) \r\n\t                            GROUP BY GoodsID,ItemID,ItemType,WhsPtID,UnitID,Remark,IsGift) ND\r\n                            LEFT JOIN dbo.ptype p ON ND.GoodsID=p.Rec\r\n                            LEFT JOIN(\r\n                                 SELECT Rec,2 UnitID,UnitRate1 Rate FROM dbo.ptype WHERE Unit2<>''\r\n                                  UNION ALL\r\n                                 SELECT Rec,3 UnitID,UnitRate2 FROM dbo.ptype WHERE Unit3<>''\r\n                            )pu ON pu.Rec = p.Rec AND pu.unitID =(CAST(ISNULL(ND.UnitID,'0') AS INT)+1)\r\n                            LEFT JOIN klocation l ON l.Rec=ND.WhsPtID\r\n                            LEFT JOIN PtypePrice pp ON p.Rec=pp.PRec AND pp.Unit=ISNULL(pu.UnitID,1)\r\n                            ", str7, "\r\n                        "
                 };
                str3 = string.Concat(objArray2);
            }
            // Sales and type 45 bills get one freight line when the orders' summed BuyFreight is
            // above 0. It is quantity 1 of the configured freight product at position @FGrec, with
            // Ord one past the current maximum so it comes after the goods lines.
            if ((billType == 11) || (billType == 45))
            {
                string str9 = string.Empty;
                // str8 supplies the values for the str5 columns in the freight insert. Both are
                // built under the same config test, so their counts match, GJobid included.
                // Otherwise str5 is just costprice and receives -1.
                string str8 = "-1";
                if (((this.SysConfig.AutoReadRule == 0) || (this.SysConfig.AutoReadRule == 1)) && (this.SysConfig.AutoSplit == 0))
                {
                    object[] objArray7 = new object[] { "@costprice,@jobnumber,@OutFactoryDate,@ValidityPeriod,@StockUniqueid,@ProviderId,@JobCode,@GermJobNumber,@CheckReportNo ", this.HasJobID ? ",@GJobid" : string.Empty };
                    str8 = string.Concat(objArray7);
                    // Picks the freight product's batch from stock at its linked position, with
                    // the same rank-1 and Qty>0 rule as the goods join.
                    object[] objArray8 = new object[] { "DECLARE @costprice DECIMAL(24, 10)=0,@jobnumber VARCHAR(100)='',@OutFactoryDate ctDate,@ValidityPeriod ctDate,@StockUniqueid ctUID\r\n                                ,@ProviderId ctID=0,@JobCode VARCHAR(100)='',@GermJobNumber VARCHAR(100)='',@CheckReportNo VARCHAR(100)='',@GJobid BIGINT=0\r\n                               SELECT @costprice=costprice,@jobnumber=jobnumber,@OutFactoryDate=OutFactoryDate,@ValidityPeriod=ValidityPeriod,@StockUniqueid=StockUniqueid\r\n                                    ,@ProviderId=ProviderId,@JobCode=JobCode,@GermJobNumber=GermJobNumber,@CheckReportNo=CheckReportNo ", this.HasJobID ? ",@GJobid=GJobid" : string.Empty, "\r\n                                FROM(SELECT Price costprice,jobnumber,OutFactoryDate,ValidityPeriod,StockUniqueid,ProviderId,JobCode,GermJobNumber,CheckReportNo\r\n                                    ", this.HasJobID ? ",GJobid" : string.Empty, ",RANK()OVER(PARTITION BY KRec,GRec,PRec ORDER BY ", (this.SysConfig.AutoReadRule == 1) ? "Qty DESC," : string.Empty, "GoodsID)BRID \r\n                                FROM dbo.GOODSSTOCKS WHERE PRec=@FPRec AND KRec=@WhsID AND Grec=@FGrec AND Qty > 0\r\n                                )a WHERE BRID = 1" };
                    str9 = string.Concat(objArray8);
                }
                object[] objArray9 = new object[] { 
                    str3, "DECLARE @FreightTotal DECIMAL(20,2)=0\r\n                        SELECT @FreightTotal=SUM(BuyFreight) FROM Plu_EShopOrderBill WHERE BillID IN (", string.Join<long>(",", billIDs), ") \r\n                        IF @FreightTotal>0\r\n                        BEGIN\r\n                            ", str9, "\r\n\t                       INSERT INTO SaleBill( BillID,KRec,GRec,PRec,Qty,SalePrice,AssQty,AssSalePrice,Unit,UnitRate,discount,Tax\r\n\t\t\t\t\t                            ,DiscountPrice,AssDiscountPrice,TaxPrice,AssTaxPrice,total,TaxTotal\r\n\t\t\t\t\t                            ,PriceType,comment,ChangeID,Eligible,Ord,", str5, ")\r\n\t                        SELECT @BillNumberId,@WhsID,@FGrec,@FPRec,1,@FreightTotal,1,@FreightTotal,1,1,100,0\r\n\t\t\t\t\t                        ,@FreightTotal,@FreightTotal,@FreightTotal,@FreightTotal,@FreightTotal,@FreightTotal\r\n\t\t\t\t\t                        ,0,'运费',dbo.fn_GetPtypeChangeID(@FPRec),'合格',(SELECT ISNULL(MAX(Ord),0)+1 FROM SaleBill WHERE BillID=@BillNumberId),", str8, "\r\n                        END\r\n                            "
                 };
                str3 = string.Concat(objArray9);
            }
            // Recomputed after every insert, so the freight line counts in totalqty and
            // BillDetailCount.
            str3 = str3 + "UPDATE dbo.BillIndex SET totalqty=a.totalqty,BillDetailCount=a.BillDetailCount FROM (SELECT SUM(Qty)totalqty,COUNT(1) BillDetailCount FROM SaleBill WHERE BillId=@BillNumberId) a WHERE BillID=@BillNumberId\r\n                            ";
            // @billID is the first order, used for the header-level lookups and, on the
            // single-order path, for the detail filter.
            base.Db.AddParameter("@billID", billIDs[0]);
            base.Db.AddParameter("@billNumberID", billNumberID);
            base.Db.AddParameter("@BillType", billType);
            // Any PRTypeID text was concatenated in before this Format call; the four arguments
            // then fill {0} to {3} everywhere in the script.
            base.Db.ExecuteNonQuerySQL(string.Format(str3, new object[] { str4, str5, str6, str7 }));
            // Splitting runs only after the lines exist, because SplitByBatch reads the saved
            // SaleBill rows; rule 1 makes it use the batch with the most stock first.
            if (((this.SysConfig.AutoReadRule == 0) || (this.SysConfig.AutoReadRule == 1)) && (this.SysConfig.AutoSplit == 1))
            {
                this.SplitByBatch(billNumberID, ((this.SysConfig.AutoReadRule == 1) ? "GS.Qty DESC," : string.Empty) + "GS.GoodsID");
            }
        }

        public void SaveExpenseBillDetail(long billID, long billNumberID)
        {
            string cmdText = "DECLARE @FinanceID INT=0,@EShopID INT=0 , @Total DECIMAL(20, 2) = 0\r\n                            SELECT @EShopID = EShopID, @Total = Total+BuyFreight FROM dbo.Plu_EShopOrderBill WHERE BillID = @billID\r\n                            SELECT @FinanceID=Rec FROM dbo.Atype WHERE typeid=(SELECT FinanceID FROM dbo.Plu_SS_BillCreateCfg WHERE EShopID=@EShopID)\r\n                            INSERT INTO MoneyBill(BillID,Ord ,ARec , total ,Comment)\r\n                            VALUES(@billNumberID,1,@FinanceID,@Total,'')";
            base.Db.AddParameter("@billID", billID);
            base.Db.AddParameter("@billNumberID", billNumberID);
            base.Db.ExecuteNonQuerySQL(cmdText);
        }

        public DataTable GetDeliveryInfo(List<long> bills, int type)
        {
            // type 0 filters by order id and any other value by ERP bill id. Only orders at status
            // 2 are returned, with OrderType 1 reported as 'normal' and anything else as
            // 'aftersale'. The list must not be empty, since "IN ()" is not valid T-SQL.
            return base.Db.ExecuteSQL(string.Format("SELECT ndx.BillCode ErpOrderCode,e.BillID,e.OrderCode,CASE WHEN e.OrderType=1 THEN 'normal' ELSE 'aftersale' END OrderType FROM dbo.vBillIndex ndx \r\n                        INNER JOIN dbo.Plu_EShopBillRelation r ON ndx.BillType=r.LCBillType AND ndx.BillID=r.LCBillNO\r\n                        INNER JOIN dbo.Plu_EShopOrderBill e ON e.BillID=r.BillID  WHERE OrderStatus=2 AND {0}", string.Format("{0} IN ({1})", (type == 0) ? "e.BillID" : "ndx.BillID", string.Join<long>(",", bills))));
        }

        /// <summary>
        /// Brings order links back into line with existing bills, then returns every order at
        /// status 2. The statements run in order. Links to a missing bill are first re-pointed to a
        /// bill whose code equals the order code, and status-1 orders whose bill is no longer a
        /// draft become 2. Links with neither bill nor code match are then deleted, and orders at 1
        /// or 2 left unlinked go back to 0. Re-pointing has to come before the delete, or a
        /// renumbered bill would lose its orders.
        /// </summary>
        public List<long> GetDeliveryBills()
        {
            string cmdText = "UPDATE r SET r.LCBillNO=d.BillID\r\n                FROM dbo.Plu_EShopBillRelation r\r\n                INNER JOIN Plu_EShopOrderBill b ON r.BillID=b.BillID\r\n                INNER JOIN vBillIndex d ON d.BillCode=b.OrderCode\r\n                WHERE OrderStatus<2 AND NOT EXISTS(SELECT 1 FROM dbo.vBillIndex WHERE BillID=r.LCBillNO)\r\n\r\n                UPDATE b SET OrderStatus=2,ErrMsg=''\r\n                FROM dbo.Plu_EShopBillRelation r\r\n                INNER JOIN Plu_EShopOrderBill b ON r.BillID=b.BillID\r\n                INNER JOIN vBillIndex d ON d.BillID=r.LCBillNO\r\n                WHERE OrderStatus=1 AND draft=0\r\n\r\n                DELETE r FROM dbo.Plu_EShopBillRelation r\r\n                INNER JOIN dbo.Plu_EShopOrderBill b ON r.BillID = b.BillID\r\n                WHERE NOT EXISTS(SELECT 1 FROM dbo.vBillIndex WHERE BillID=r.LCBillNO OR billCode=b.OrderCode) AND b.OrderStatus<3 AND OrderStatus>0\r\n\r\n                UPDATE dbo.Plu_EShopOrderBill SET OrderStatus=0,ErrMsg=''\r\n                WHERE NOT EXISTS(SELECT 1 FROM Plu_EShopBillRelation WHERE BillID=Plu_EShopOrderBill.BillID) AND OrderStatus<3 AND OrderStatus>0\r\n\r\n                SELECT BillID FROM Plu_EShopOrderBill WITH(NOLOCK) WHERE OrderStatus=2";
            List<long> list = new List<long>();
            // Only the final SELECT returns rows; the earlier UPDATE and DELETE statements produce
            // none.
            foreach (DataRow row in base.Db.ExecuteSQL(cmdText).Rows)
            {
                list.Add(Convert.ToInt64(row[0]));
            }
            return list;
        }

        /// <summary>
        /// True when SaleBill has a GJobid column; SQL built elsewhere in this class adds that
        /// column only then. The catalog is queried once per instance and the count text is cached,
        /// and only the text "1" counts as true.
        /// </summary>
        private bool HasJobID
        {
            get
            {
                if (string.IsNullOrEmpty(this.hasJobID))
                {
                    DataRow row = base.Db.ExecuteFirstRowSQL("SELECT COUNT(1) HasJobID FROM sys.columns a\tINNER JOIN sys.objects\tb ON a.object_id = b.object_id WHERE b.Name='SaleBill' AND a.Name='GJobid'");
                    this.hasJobID = row[0].ToString();
                }
                return this.hasJobID.Equals("1");
            }
        }

        public void UpdateOrderDeliveryStatus(List<long> successBillIDs)
        {
            // Joining with "),(" builds one VALUES row per id, as in SaveBillIndex. Every listed
            // order is set to status 3 and gets a log row; an empty list yields an invalid
            // VALUES().
            string cmdText = string.Format("DECLARE @billIDList TABLE(billID BIGINT) INSERT INTO @billIDList VALUES({0})\r\n                            UPDATE e SET OrderStatus=3 FROM Plu_EShopOrderBill e INNER JOIN @billIDList l ON e.billID=l.billID \r\n                            INSERT INTO dbo.Plu_EShopOrderLog( BillID, LogTime, Content )\r\n                            SELECT billID,@OperateTime,'业务同步中心订单结存' FROM @billIDList", string.Join<long>("),(", successBillIDs));
            base.Db.AddParameter("@OrderStatus", 3);
            base.Db.AddParameter("@OperateTime", DateTime.Now);
            base.Db.ExecuteNonQuerySQL(cmdText);
        }

        /// <summary>
        /// Spreads SaleBill lines across stock batches. Each line first takes the batch fields of
        /// its top-ranked positive-stock batch at the same product, warehouse and position, in
        /// batchOrderBy order. The script stops early unless some line exceeds its batch's stock
        /// while another positive-stock batch exists. Those lines are shrunk to the first batch,
        /// and the remainder goes into new lines, one per further batch, with amounts and serial
        /// lists split in step.
        /// </summary>
        private void SplitByBatch(long billNumberID, string batchOrderBy)
        {
            // For a 10-unit line with TaxTotal 100, tax 13 and batches A (6) and B (5), the first
            // cursor row shrinks it to 6 with TaxTotal ROUND(100*6/10,2)=60 and Total
            // ROUND(60/1.13,2)=53.10. A is then recorded in @BatchIDs. B is the last unused batch,
            // so the new line takes the remaining 4 and 40. fn_findindex keeps the first serials
            // for each piece and passes the rest on in @ReSerial.
            string cmdText = "\r\n            UPDATE SaleBill SET  costprice=a.costprice,jobnumber=a.jobnumber,OutFactoryDate=a.OutFactoryDate,ValidityPeriod=a.ValidityPeriod " + (this.HasJobID ? ",GJobid=a.GJobid" : string.Empty) + "\r\n                        ,StockUniqueid=a.StockUniqueid,ProviderId=a.ProviderId,JobCode=a.JobCode,GermJobNumber=a.GermJobNumber,CheckReportNo=a.CheckReportNo\r\n                    FROM\r\n                    (SELECT b.SaleID,ISNULL(gs.Price,0)costprice,ISNULL(gs.jobnumber,'')jobnumber\r\n                    ,gs.OutFactoryDate,gs.ValidityPeriod,GS.StockUniqueid,ISNULL(GS.ProviderId,0)ProviderId\r\n                    ,gs.JobCode,gs.GermJobNumber,gs.CheckReportNo " + (this.HasJobID ? ", ISNULL(GS.GJobid, 0)GJobid" : string.Empty) + "\r\n                    ,RANK()OVER(PARTITION BY GS.PRec,Gs.KRec,GS.GRec ORDER BY " + batchOrderBy + ")BRID\r\n                    FROM  SaleBill b INNER JOIN dbo.GOODSSTOCKS gs \r\n\t\t\t                    ON gs.PRec=b.PRec AND gs.KRec=b.KRec  AND gs.GRec=b.GRec\r\n\t\t\t                    WHERE BillID=@BillNumberID AND gs.Qty>0 \r\n                    )a WHERE SaleBill.SaleID=a.SaleID AND BRID=1\r\n            IF NOT EXISTS(SELECT 1 FROM  SaleBill b INNER JOIN dbo.GOODSSTOCKS gs \r\n\t\t\t            ON  gs.PRec=b.PRec AND gs.KRec=b.KRec  AND gs.GRec=b.GRec AND gs.StockUniqueid=b.StockUniqueid\r\n\t\t\t            WHERE BillID=@BillNumberID AND gs.Qty<b.Qty AND EXISTS(SELECT 1 FROM GOODSSTOCKS\r\n\t\t\t\t            WHERE PRec=gs.PRec AND GRec=gs.GRec AND KRec=gs.KRec AND Qty>0 AND GoodsID<>gs.GoodsID))\r\n\t            RETURN\r\n            DECLARE @NeedDetailID TABLE(DetailID INT) \r\n            INSERT INTO @NeedDetailID\r\n            SELECT B.SaleID FROM  SaleBill b INNER JOIN dbo.GOODSSTOCKS gs \r\n            ON  gs.PRec=b.PRec AND gs.KRec=b.KRec  AND gs.GRec=b.GRec AND gs.StockUniqueid=b.StockUniqueid\r\n            WHERE BillID=@BillNumberID AND gs.Qty<b.Qty AND EXISTS(SELECT 1 FROM GOODSSTOCKS WHERE PRec=gs.PRec AND GRec=gs.GRec AND KRec=gs.KRec AND Qty>0 AND GoodsID<>gs.GoodsID)\r\n            DECLARE @BatchIDs TABLE(BatchID INT) \r\n            DECLARE @DID INT=0,@OldDID BIGINT=0,@Qty DECIMAL(20,8),@RemainingQty DECIMAL(20,8)=0,@WhsPtID INT,@StockQty DECIMAL(20,8),@Tax INT=0,@Serial VARCHAR(MAX)='',@ReSerial VARCHAR(MAX)=''\r\n\t            ,@TaxTotal DECIMAL(20,2)=0,@Total DECIMAL(20,2)=0,@ReTaxTotal DECIMAL(20,2)=0,@UnitRate DECIMAL(24,10)=0,@IsFirst INT=0,@BatchID INT,@BatchCount INT,@BatchQty DECIMAL(20,8)=0\r\n\t            ,@CurIndex INT=0\r\n            DECLARE CURSOR_Data CURSOR FOR\t\t\t\r\n            SELECT b.SaleID,b.Qty,gs.Qty,b.TaxTotal,gs.GoodsID,b.Tax,b.UnitRate,b.SNTEXT FROM SaleBill b INNER JOIN dbo.GOODSSTOCKS gs \r\n\t\t\t            ON gs.PRec=b.PRec AND gs.KRec=b.KRec AND gs.GRec=b.GRec\r\n\t\t\t            INNER JOIN @NeedDetailID nd ON nd.DetailID=b.SaleID\t\r\n\t\t\t            WHERE billID=@BillNumberID AND gs.Qty>0 \r\n\t\t\t            ORDER BY b.SaleID," + batchOrderBy + "\r\n            OPEN CURSOR_Data\r\n            FETCH NEXT FROM CURSOR_Data INTO @DID,@Qty,@BatchQty,@TaxTotal,@BatchID,@Tax,@UnitRate,@Serial\t\t\t\r\n            WHILE @@FETCH_STATUS=0\r\n            BEGIN\r\n\t            IF @OldDID<>@DID\r\n                BEGIN\r\n    \t            IF @Qty<=@BatchQty\r\n                        GOTO HasDeal\r\n                    SET @OldDID=@DID \r\n                    SET @RemainingQty=@Qty\r\n                    SET @ReTaxTotal=@TaxTotal\r\n\t                SET @ReSerial=@Serial\r\n\t                DELETE FROM @BatchIDs\r\n                    SET @IsFirst=1\r\n                    SET @TaxTotal=ROUND(@TaxTotal*@BatchQty/@Qty,2)\r\n                    SET @Total=ROUND(@TaxTotal/(1+@Tax*0.01),2)\r\n                    IF(ISNULL(@Serial,'')<>'')\r\n                    BEGIN\r\n\t\t\t            IF(CHARINDEX(',',@Serial,0)=1) \r\n\t\t\t\t            SET @Serial=SUBSTRING(@Serial,2,LEN(@Serial)-1)\r\n\t\t\t            SELECT @CurIndex=dbo.fn_findindex(',',@Serial,@BatchQty)\r\n\t\t\t            IF @CurIndex=0 \r\n\t\t\t\t            SET @ReSerial=''\r\n\t\t\t            ELSE\r\n\t\t\t            BEGIN\r\n\t\t\t\t            SET @ReSerial=SUBSTRING(@Serial,@CurIndex+1,LEN(@Serial)-@CurIndex) \r\n\t\t\t\t            SET @Serial=SUBSTRING(@Serial,1,@CurIndex)\r\n\t\t\t            END\t\r\n\t\t            END\r\n                    UPDATE SaleBill SET Qty=@BatchQty,AssQty=ROUND(@BatchQty/@UnitRate,2),Total=@Total,TaxTotal=@TaxTotal,SNTEXT=@Serial WHERE SaleID=@DID\r\n                    SET @RemainingQty-=@BatchQty\r\n                    SET @ReTaxTotal-=@TaxTotal\r\n                END\r\n                ELSE \r\n                BEGIN\r\n                    SET @IsFirst=0\r\n                    SET @Serial=''\r\n\t\t            IF @RemainingQty<=0\r\n                        GOTO HasDeal\r\n\t\t            SELECT @BatchCount=COUNT(1) FROM SaleBill b INNER JOIN dbo.GOODSSTOCKS gs \r\n\t\t            ON gs.PRec=b.PRec AND gs.KRec=b.KRec AND gs.GRec=b.GRec\r\n\t\t            WHERE b.SaleID=@DID AND NOT EXISTS(SELECT 1 FROM @BatchIDs WHERE BatchID=gs.GoodsID)\r\n\t\t            SET @StockQty=@BatchQty\r\n\t\t            IF @BatchCount=1 OR @RemainingQty <@StockQty\r\n\t\t\t            SET @StockQty=@RemainingQty\r\n\t\t            SET @TaxTotal=ROUND(@TaxTotal*@StockQty/@Qty,2)\r\n\t\t            IF @BatchCount=1 OR @ReTaxTotal <@TaxTotal\r\n\t\t\t            SET @TaxTotal=@ReTaxTotal\r\n\t\t            SET @Total=ROUND(@TaxTotal/(1+@Tax*0.01),2)\r\n\t\t            IF(ISNULL(@ReSerial,'')<>'')\r\n                    BEGIN\r\n\t\t\t            SELECT @CurIndex=dbo.fn_findindex(',',@ReSerial,@BatchQty)\r\n\t\t\t            IF @CurIndex=0 \r\n\t\t\t            BEGIN\r\n\t\t\t\t            SET @Serial=@ReSerial\r\n\t\t\t\t            SET @ReSerial=''\r\n\t\t\t            END\r\n\t\t\t            ELSE\r\n\t\t\t            BEGIN\r\n\t\t\t\t            SET @Serial=SUBSTRING(@ReSerial,1,@CurIndex)\r\n\t\t\t\t            SET @ReSerial=SUBSTRING(@ReSerial,@CurIndex+1,LEN(@ReSerial)-@CurIndex) \r\n\t\t\t            END\t\r\n\t\t            END\r\n\t\t            INSERT INTO SaleBill( BillID,KRec,GRec,PRec,Qty,SalePrice,AssQty,AssSalePrice,Unit,UnitRate,discount,Tax\r\n\t\t\t\t\t                    ,DiscountPrice,AssDiscountPrice,TaxPrice,AssTaxPrice,total,TaxTotal\r\n                                        ,costprice,jobnumber,OutFactoryDate,ValidityPeriod,StockUniqueid,ProviderId,JobCode,GermJobNumber,CheckReportNo " + (this.HasJobID ? ",GJobid" : string.Empty) + "\r\n\t\t\t\t\t                    ,PriceType,comment,ChangeID,Eligible,Ord,SNTEXT)\r\n\t\t            SELECT BillID,b.KRec,b.GRec,b.PRec,@StockQty,SalePrice,ROUND(@StockQty/@UnitRate,2),AssSalePrice,Unit,UnitRate,discount,Tax\r\n\t\t\t            ,DiscountPrice,AssDiscountPrice,TaxPrice,AssTaxPrice,@Total,@TaxTotal\r\n\t\t\t            ,gs.price,gs.jobnumber,gs.OutFactoryDate,gs.ValidityPeriod,gs.StockUniqueid,gs.ProviderId,gs.JobCode,gs.GermJobNumber,gs.CheckReportNo " + (this.HasJobID ? ", gs.GJobid" : string.Empty) + "\r\n\t\t\t            ,PriceType,comment,ChangeID,Eligible,(SELECT ISNULL(MAX(Ord),0)+1 FROM SaleBill WHERE BillID=@BillNumberId),@Serial\r\n\t\t            FROM  SaleBill b, GOODSSTOCKS gs WHERE b.SaleID=@DID AND gs.GoodsID=@BatchID\t\t\t\t                            \r\n\t\t            SET @RemainingQty-=@StockQty\r\n\t\t            SET @ReTaxTotal-=@TaxTotal\r\n                END\r\n\t            INSERT INTO @BatchIDs( BatchID )VALUES (@BatchID)\r\n                HasDeal:\r\n\t\t            FETCH NEXT FROM CURSOR_Data INTO @DID,@Qty,@BatchQty,@TaxTotal,@BatchID,@Tax,@UnitRate,@Serial\t\t\t\t\t\r\n            END\r\n            CLOSE CURSOR_Data\r\n            DEALLOCATE CURSOR_Data\r\n            UPDATE dbo.BillIndex SET BillDetailCount =(SELECT COUNT(1) FROM SaleBill WHERE BillId = BillIndex.BillID) WHERE BillID = @BillNumberId\r\n            ";
            base.Db.AddParameter("@BillNumberID", billNumberID);
            // All of this is one batch, so the early RETURN ends it before any line is split or
            // BillDetailCount is recounted.
            base.Db.ExecuteNonQuerySQL(cmdText);
        }
    }
}
