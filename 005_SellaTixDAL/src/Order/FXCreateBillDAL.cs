/*
 * Turns imported web-shop orders (Plu_EShopOrderBill with its detail, split and serial tables)
 * into ERP documents and then posts them. A caller first writes a header with SaveBillIndex or
 * SaveOrderIndex. That call returns the new BillNumberId, links every source order to it in
 * Plu_EShopBillRelation and sets the orders' OrderStatus to 1. SaveBillDetail, SaveAccount or
 * SaveOrderAccount, SaveExpenseBillDetail and the quantity procedures then take that id, and most
 * of them read the header row back, so they must come after it. PostBill or PostWMSBill runs
 * Gp_Auditing on the draft, and GetDeliveryBills, GetDeliveryInfo and UpdateOrderDeliveryStatus
 * move orders to statuses 2 and 3 through the relation rows. SysConfig must be assigned before the
 * header and detail methods run, and every statement goes through Db with parameters added just
 * before each execute call.
 */
using SellaTix.Model.SysSet;
using Carpa.Web.Script;
using System;
using System.Collections.Generic;
using System.Linq;
using SellaTix.Model.Model;
using SellaTix.Model.Enumeration;
using System.Data;
using SellaTix.Model.Api.Callara;
using SellaTix.Utils;
namespace SellaTix.DAL.Order
{
    /// <summary>
    /// Data-access class for the order conversion; every query below goes through Db, which it
    /// inherits from DALParent.
    /// </summary>
    public class FXCreateBillDAL:DALParent
    {

        /// <summary>
        /// Settings for summary fields, tax mode, batch rule and auto split, read by SaveBillIndex,
        /// SaveOrderIndex and SaveBillDetail. Those methods dereference it with no null check, so
        /// it must be assigned before they are called.
        /// </summary>
        public SysSetGridModel SysConfig;
        /// <summary>
        /// Calls the parameterless base constructor; the overload below passes a DbHelper instead.
        /// </summary>
        public FXCreateBillDAL()
            : base()
        {
        }
        /// <summary>
        /// Hands a DbHelper the caller already holds to the base constructor.
        /// </summary>
        public FXCreateBillDAL(Carpa.Web.Script.DbHelper db)
            : base(db)
        {
        }
        /// <summary>
        /// 插入单据主表
        /// </summary>
        /// <param name="billIDs"></param>
        /// <param name="operatorID"></param>
        /// <returns></returns>
        public long SaveBillIndex(List<long> billIDs,FXBillType billType, string operatorID,string operatorName)
        {
            // The four fragments start empty so that unused placeholders in the template vanish
            // when formatted. summarySql fills {0}, billCodeSql fills {1}, tableNameAlisa fills
            // {2} and updateBillNumberSql fills {3}.
            string billCodeSql = string.Empty, summarySql = string.Empty, tableNameAlisa = string.Empty, updateBillNumberSql = string.Empty;
            // Only the single-order branch reads this list. It decides which order fields are
            // chained into the header comment.
            List<BillCreateSummary> billSummaryType = SysConfig.BillCreateSummary;
            // Several orders are merged into one document whose code comes from Gp_GetBillCode and
            // whose totals are summed. A single order keeps its own OrderCode as the bill code and
            // gets a per-field summary instead.
            if (billIDs.Count > 1)
            {
                // This fragment runs after the first order's header values, stock, employee and
                // @Explain are loaded, so it overwrites them. @Total becomes
                // SUM(Total)+SUM(BuyFreight) over all listed orders and @Privilege the summed
                // privilege. Example: Totals 100 and 50 with freight 10 and 0 give @Total 160. The
                // IN list is the IDs joined by commas, e.g. IN(5,8). @OrderCode is cleared.
                // @BillCode changes only when Gp_GetBillCode returns a non-empty code; otherwise
                // the first order's code stays.
                billCodeSql = string.Format(@"DECLARE  @NewBillCode VARCHAR(200)=''
                                    IF EXISTS(SELECT TOP 1 1 FROM CodeConfig WHERE BillType=@BillType)
                                    BEGIN
                                        SELECT @DFullName=FullName FROM Department WHERE typeid=@DeptID
                                        EXEC Gp_GetBillCode @BCode=@NewBillCode output,@BType=@BillType,@Month=@EFullName,@Day=@KFullName,@DFullName=@DFullName,@CEFullName=@OperatorName,@BillDate=@BillDate,@BillFlag=@BillFlag,@STypeid=@STypeid,@BillNumberId=NULL
                                    END ELSE EXEC Gp_GetBillCode @BCode=@NewBillCode output,@BType=@BillType,@Month=N'',@Day=N'',@BillDate=@BillDate,@BillFlag=@BillFlag,@STypeid=@STypeid,@BillNumberId=NULL
                                    SELECT @Total=SUM(Total)+SUM(BuyFreight),@Privilege=SUM(Privilege) FROM Plu_EShopOrderBill WHERE BillID IN({0})
                                    IF @NewBillCode<>'' SET @BillCode=@NewBillCode
                                    SET @Explain='汇总生成单据'
                                    SET @OrderCode=''", string.Join(",", billIDs.Select(t => t.ToString()).ToArray()));
                // @BillFlag (the bill type's display text) and @OperatorName are referenced only
                // by the merged-code fragment, so they are added only in this branch.
                Db.AddParameter("@BillFlag", billType.GetFieldDisplay());
                // Passed to Gp_GetBillCode as the operator name when CodeConfig has a rule for
                // this bill type.
                Db.AddParameter("@OperatorName", operatorName);
                // Placed at {3}, after the insert has set @BillNumberId. When that id is positive,
                // the new id, date, type and code are passed to GP_SaveBillCode_Seed.
                updateBillNumberSql = "IF ISNULL(@BillNumberId,0)>0 EXEC GP_SaveBillCode_Seed @BillNumberId,@BillDate,@BillType,@BillCode";
            }
            else
            {
                // Each entry is a SQL column expression, not a value. SQL evaluates it against the
                // first order's row and the optional buyer-info join.
                List<string> summaryFields = new List<string>();
                // Stays true once any chosen field needs Plu_EShopOrderBuyInfo, which decides
                // whether the join is added.
                bool hasBuyInfoTable = false;
                // The configured order of entries becomes the order of the parts in the comment.
                foreach(var summary in billSummaryType)
                {
                    // Settings without a case here add no field.
                    switch(summary)
                    {
                        case BillCreateSummary.BuyerMsg:
                            // Buyer message column; needs no join flag.
                            summaryFields.Add("BuyerMessage");
                            break;
                        case BillCreateSummary.ContactWay:
                            // The contact phone comes with the buyer-info join, so the flag is
                            // set.
                            summaryFields.Add("MTel");
                            hasBuyInfoTable = true;
                            break;
                        case BillCreateSummary.EShopBillSummary:
                            // Order remark column; read without the join.
                            summaryFields.Add("Remark");
                            break;
                        case BillCreateSummary.PlateTradeNo:
                            // Platform trade number column; read without the join.
                            summaryFields.Add("EShopBillCode");
                            break;
                        case BillCreateSummary.ReceiveAddress:
                            // Four address columns are joined by SQL string addition into one
                            // summary part.
                            summaryFields.Add("Province+City+District+Address");
                            hasBuyInfoTable = true;
                            break;
                        case BillCreateSummary.ReceiveName:
                            // Receiver name needs the buyer-info join.
                            summaryFields.Add("Receiver");
                            hasBuyInfoTable = true;
                            break;
                        case BillCreateSummary.DingDingTMSDeliverNo:
                            // Delivery code column also needs the buyer-info join.
                            summaryFields.Add("DDTMSDeliveryCode");
                            hasBuyInfoTable = true;
                            break;
                    }
                    // The join is added once any chosen field lives in the buyer-info table. It is
                    // a LEFT JOIN, so an order with no buyer-info row still yields its header and
                    // the buyer-info fields read as NULL.
                    if (hasBuyInfoTable) {
                        tableNameAlisa = " LEFT JOIN Plu_EShopOrderBuyInfo bi ON b.BillID=bi.BillID ";
                    }
                }
                // Fragment {0} extends the first order's SELECT: @Total becomes that order's
                // Total+BuyFreight, @Privilege its privilege, and @Summary the chosen fields
                // joined by ';'. Example: PlateTradeNo then ReceiveName gives
                // @Summary=EShopBillCode+';'+Receiver. An empty selection gives @Summary='' in
                // place of the declared default text.
                summarySql = string.Format(",@Total=Total+BuyFreight,@Privilege=Privilege,@Summary={0}",summaryFields.Count == 0 ?"''": string.Join("+';'+",summaryFields));
            }
            // The batch reads the first order by @billID. It maps BTypeID through BType and falls
            // back to the shop's Plu_SS_BillCreateCfg row when that yields ''. It loads stock and
            // employee data (employee '00000' becomes '') and uses the unit's denominatedid as
            // gathering unit when set. It then runs {1}, counts distinct accounts across all
            // orders in {4}, and looks up BillAtype for the branch's VerifyID with key {5}.
            // Finally it inserts a draft BillIndex row and selects SCOPE_IDENTITY before {3}. Bill
            // type 36 gets an empty warehouse.
            string sql = @"DECLARE @BillCode VARCHAR(200)='',@Summary VARCHAR(256)='网店订单汇总生成',@BillDate VARCHAR(20)='',@BTypeID VARCHAR(50)='',@EShopID INT=0,@cid INT=0,@Explain VARCHAR(256)=''
                           ,@ElyID VARCHAR(50)='',@WhsID VARCHAR(50)='',@Total DECIMAL(20,2)=0,@VchCode BIGINT=0,@DeptID VARCHAR(50)='',@GatherBtypeId VARCHAR(50)='',@EFullName VARCHAR(max)=''
                           ,@BillNumberId BIGINT=0,@OrderCode VARCHAR(200)='',@DFullName VARCHAR(max)='',@Period INT=1,@LogisticsName VARCHAR(100)='',@LogisticsCode VARCHAR(50)='',@Privilege DECIMAL(20,8)=0
                           ,@KFullName VARCHAR(max)='',@StypeID VARCHAR(50)='00001',@EID INT=0,@KID INT=0,@BID INT=0,@Atypeid VARCHAR(50)='',@AtypeCount INT=0,@ATypeID1 varchar(50)='', @VerifyID VARCHAR(50)=''
                           SELECT @BillCode=OrderCode,@OrderCode=OrderCode,@BillDate=BillDate,@EShopID=EShopID,@BID=BTypeID,@EID=ElyID,@KID=WhsID,@LogisticsName=LogisticsName,@LogisticsCode=LogisticsCode{0} 
                           FROM dbo.Plu_EShopOrderBill b{2} WHERE b.BillID=@billID
                           SELECT @BTypeID=typeid FROM BType WHERE BID=@BID
                           IF @BTypeID=''
                                SELECT @BTypeID=BTypeID FROM Plu_SS_BillCreateCfg WHERE EShopID=@EShopID
                           SELECT @KFullName=FullName,@Stypeid=stypeid,@WhsID=typeid FROM Stock WHERE Kid=@KID
                            SELECT @EFullName=FullName,@DeptID=DtypeID,@DFullName=Department,@ElyID=typeid FROM dbo.employee WHERE EID=@EID
                            IF @ElyID='00000'
                                SET @ElyID=''
                            SELECT @GatherBtypeId=denominatedid FROM  dbo.btype WHERE typeid=@BTypeID
                            IF @GatherBtypeId=''
                                SET @GatherBtypeId=@BTypeID		
	                        SET @Period = (SELECT SubValue  FROM sysdata WHERE SubName='period' )
                            SET @Explain='网店单据【'+@BillCode+'】'
                            {1}
	                        SELECT @cid=CId FROM dbo.Ac_Currency WHERE Sysrow=1	
                            SELECT @AtypeCount=COUNT(DISTINCT AccountID),@ATypeID=MIN(AccountID)  FROM dbo.Plu_EShopMulAccounts WHERE billID IN({4})
			                SELECT @VerifyID = VerifyID FROM dbo.SType WHERE TypeId=@Stypeid
			                IF EXISTS(SELECT TOP 1 1 FROM BillAtype WHERE BillTypeId='{5}' AND StypeId=@VerifyID AND AtypeId<>'')
				                SET @ATYPEID1=(SELECT ISNULL(atypeid,'') FROM BillAtype WHERE BillTypeId='{5}' AND StypeId=@VerifyID  )

                            INSERT INTO	BillIndex ( BillDate,BillCode,BillType,explain,Comment,btypeid,DealBTypeID,etypeid,ktypeid,ifcheck,checke,cid,rate,IfMulAccount
		                            ,atypeid,ATYPEID1,totalmoney,ntotalmoney,draft,DTypeId,Stypeid,checkTime,period,Audit_explain,tax,Assessor,waybillcode,TEL
		                            ,NPreferenceMoney,PreferenceMoney,ktypeid2,ktypeid3,vipCZMoney,AssetBusinessTypeId ,BillTime,ptypeid) 
                            VALUES (@BillDate,@BillCode,@BillType,@Explain,@Summary,@GatherBtypeId,@BTypeID,@ElyID,CASE WHEN @BillType=36 THEN '' ELSE @WhsID END,'f',@OperatorID,@cid,1 ,CASE WHEN @AtypeCount>1 THEN 1 ELSE 0 END
		                            ,CASE WHEN @AtypeCount>1 THEN '-99999' WHEN @AtypeCount=1 THEN @ATypeID ELSE '' END,@ATYPEID1,@Total,@Total,1,@DeptID,@Stypeid,CONVERT(VARCHAR(100), GETDATE(), 25),@period,@OrderCode,0,'wdshop',@LogisticsCode,@LogisticsName
		                            ,@Privilege,@Privilege,'','',0,0 ,CONVERT(varchar(100), GETDATE(), 8),'')
                            SELECT @BillNumberId=SCOPE_IDENTITY()
                            SELECT @BillNumberId
                            {3}";
            // Also used by the template as the bill type and by Gp_GetBillCode as @BType.
            Db.AddParameter("@BillType", (int)billType);
            // Only the first order is read for the header. In a merged document, everything except
            // totals, privilege, code and explain text comes from that order.
            Db.AddParameter("@billID", billIDs[0]);
            // Stored as checke on the header; PostBill later reads checke as the operator it
            // passes to Gp_Auditing.
            Db.AddParameter("@OperatorID", operatorID);
            // Key used for the BillAtype lookup at {5}. ExpenseBill uses the fixed key
            // '36_client'; every other type uses its numeric value as text, so a value of 11
            // becomes '11'.
            var billTypeName = billType == FXBillType.ExpenseBill ? "36_client" : ((int)billType).ToString();
            // Reads the first column of the first row, which is the SELECT @BillNumberId after the
            // insert. The account columns follow the distinct account count across all orders.
            // Above 1 gives IfMulAccount=1 and atypeid '-99999'. Exactly 1 gives that account. 0
            // gives ''. Example: two orders paid to two different accounts count 2.
            long billNumberID = Convert.ToInt64(Db.ExecuteFirstRowSQL(string.Format(sql, summarySql, billCodeSql, tableNameAlisa, updateBillNumberSql, string.Join(",", billIDs.ToArray()), billTypeName))[0]);
            // A non-positive id means no header row was inserted. Then no order is linked or
            // marked, and that value is returned as is.
            if (billNumberID > 0)
            {
                // The VALUES list is built by joining IDs with '),(', so 5 and 8 give
                // VALUES(5),(8), one table-variable row per order. Each order then gets a relation
                // row to the new header with this bill type, OrderStatus 1 with ErrMsg cleared,
                // and a log entry.
                sql = string.Format(@"DECLARE @billIDList TABLE(billID BIGINT) INSERT INTO @billIDList VALUES({0})
                                     INSERT INTO dbo.Plu_EShopBillRelation( BillID ,LCBillNO ,LCBillType)
                                     SELECT billID,@BillNumberID,@billType FROM @billIDList
                                     UPDATE e SET OrderStatus=1,ErrMsg='' FROM Plu_EShopOrderBill e INNER JOIN @billIDList l ON e.billID=l.billID 
                                     INSERT INTO dbo.Plu_EShopOrderLog( BillID, LogTime, Content )
                                     SELECT billID,@OperateTime,'生成单据' FROM @billIDList
                                    ", string.Join("),(", billIDs.Select(t => t.ToString()).ToArray()));
                // Relation rows store the id and the type as LCBillNO and LCBillType;
                // GetDeliveryBills and GetDeliveryInfo match headers on both.
                Db.AddParameter("@BillNumberID", billNumberID);
                Db.AddParameter("@BillType", (int)billType);
                // The log time is the local time of the calling process.
                Db.AddParameter("@OperateTime", DateTime.Now);
                // Runs separately from the header batch, after the id is known.
                Db.ExecuteNonQuerySQL(sql);
            }
            // Callers pass this id to SaveBillDetail and the account, money and quantity methods.
            return billNumberID;
        }
        /// <summary>
        /// 根据订单ID生成收款单
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <param name="operatorID"></param>
        /// <returns></returns>
        public long CreateRecBillByOrderID(long billNumberID, string operatorID)
        {
            // Named entries become parameters of GP_OrderBill_CreateBill.
            IHashObject paramHO = new HashObject();
            paramHO["nBillID"] = billNumberID;
            // Seeded so the procedure can hand the new id back as an output value.
            paramHO["intReturnID"] = 0;
            // Seeded output for the new bill's code; only the id is read back.
            paramHO["strReturnBillCode"] = "";
            paramHO["OperatorID"] = operatorID;
            // Returns the parameter values after the call, read by name below.
            IHashObject backInfo = Db.ExecuteOutputParameterProcedure("GP_OrderBill_CreateBill", paramHO);
            // A null result gives 0, and so does a missing intReturnID through GetValue's default.
            if (backInfo != null)
            {
                return backInfo.GetValue<long>("intReturnID", 0);
            }
            return 0;
        }
        /// <summary>
        /// 插入订单标识
        /// </summary>
        /// <param name="billIDs"></param>
        /// <param name="billType"></param>
        /// <param name="operatorID"></param>
        /// <param name="operatorName"></param>
        /// <returns></returns>
        public long SaveOrderIndex(List<long> billIDs, FXBillType billType, string operatorID, string operatorName)
        {
            // Same flow as SaveBillIndex, but the header goes to OrderIndex. Fragments {0} to {3}
            // are built the same way, and the template has no {5} bill-key lookup.
            string billCodeSql = string.Empty, summarySql = string.Empty, tableNameAlisa = string.Empty, updateBillNumberSql = string.Empty;
            // Read only in the single-order branch, as in SaveBillIndex.
            List<BillCreateSummary> billSummaryType = SysConfig.BillCreateSummary;
            // Merging more than one order sums totals and asks Gp_GetBillCode for a code. A single
            // order uses its own order code.
            if (billIDs.Count > 1)
            {
                // Identical merge fragment: it overwrites @Total, @Privilege, @Explain and
                // @OrderCode with summed or fixed values after the first order is loaded.
                billCodeSql = string.Format(@"DECLARE  @NewBillCode VARCHAR(200)=''
                                    IF EXISTS(SELECT TOP 1 1 FROM CodeConfig WHERE BillType=@BillType)
                                    BEGIN
                                        SELECT @DFullName=FullName FROM Department WHERE typeid=@DeptID
                                        EXEC Gp_GetBillCode @BCode=@NewBillCode output,@BType=@BillType,@Month=@EFullName,@Day=@KFullName,@DFullName=@DFullName,@CEFullName=@OperatorName,@BillDate=@BillDate,@BillFlag=@BillFlag,@STypeid=@STypeid,@BillNumberId=NULL
                                    END ELSE EXEC Gp_GetBillCode @BCode=@NewBillCode output,@BType=@BillType,@Month=N'',@Day=N'',@BillDate=@BillDate,@BillFlag=@BillFlag,@STypeid=@STypeid,@BillNumberId=NULL
                                    SELECT @Total=SUM(Total)+SUM(BuyFreight),@Privilege=SUM(Privilege) FROM Plu_EShopOrderBill WHERE BillID IN({0})
                                    IF @NewBillCode<>'' SET @BillCode=@NewBillCode
                                    SET @Explain='汇总生成单据'
                                    SET @OrderCode=''", string.Join(",", billIDs.Select(t => t.ToString()).ToArray()));
                Db.AddParameter("@BillFlag", billType.GetFieldDisplay());
                Db.AddParameter("@OperatorName", operatorName);
                // After the OrderIndex insert, the new id and code are passed to
                // GP_SaveBillCode_Seed when the id is positive.
                updateBillNumberSql = "IF ISNULL(@BillNumberId,0)>0 EXEC GP_SaveBillCode_Seed @BillNumberId,@BillDate,@BillType,@BillCode";
            }
            else
            {
                // Same field mapping as SaveBillIndex; the entries are SQL expressions evaluated
                // in the template.
                List<string> summaryFields = new List<string>();
                bool hasBuyInfoTable = false;
                foreach (var summary in billSummaryType)
                {
                    switch (summary)
                    {
                        case BillCreateSummary.BuyerMsg:
                            summaryFields.Add("BuyerMessage");
                            break;
                        case BillCreateSummary.ContactWay:
                            summaryFields.Add("MTel");
                            hasBuyInfoTable = true;
                            break;
                        case BillCreateSummary.EShopBillSummary:
                            summaryFields.Add("Remark");
                            break;
                        case BillCreateSummary.PlateTradeNo:
                            summaryFields.Add("EShopBillCode");
                            break;
                        case BillCreateSummary.ReceiveAddress:
                            summaryFields.Add("Province+City+District+Address");
                            hasBuyInfoTable = true;
                            break;
                        case BillCreateSummary.ReceiveName:
                            summaryFields.Add("Receiver");
                            hasBuyInfoTable = true;
                            break;
                        case BillCreateSummary.DingDingTMSDeliverNo:
                            summaryFields.Add("DDTMSDeliveryCode");
                            hasBuyInfoTable = true;
                            break;
                    }
                    // Any buyer-info field adds the LEFT JOIN, so orders without a buyer-info row
                    // still yield a header.
                    if (hasBuyInfoTable)
                    {
                        tableNameAlisa = " LEFT JOIN Plu_EShopOrderBuyInfo bi ON b.BillID=bi.BillID ";
                    }
                }
                // Example: BuyerMsg alone gives @Summary=BuyerMessage; no selection gives ''.
                summarySql = string.Format(",@Total=Total+BuyFreight,@Privilege=Privilege,@Summary={0}", summaryFields.Count == 0 ? "''" : string.Join("+';'+", summaryFields));
            }
            // Differs from the bill template in several ways. There is no VerifyID account lookup.
            // ReachDate equals BillDate. checked=0 and IfAudit=1 are stored. The warehouse is
            // always @WhsID. No privilege or draft columns are written. atypeid is the smallest
            // account ID among the orders, whatever the count.
            string sql = @"DECLARE @BillCode VARCHAR(200)='',@Summary VARCHAR(256)='网店订单汇总生成',@BillDate VARCHAR(20)='',@BTypeID VARCHAR(50)='',@EShopID INT=0,@cid INT=0,@Explain VARCHAR(256)=''
                           ,@ElyID VARCHAR(50)='',@WhsID VARCHAR(50)='',@Total DECIMAL(20,2)=0,@VchCode BIGINT=0,@DeptID VARCHAR(50)='',@GatherBtypeId VARCHAR(50)='',@EFullName VARCHAR(max)=''
                           ,@BillNumberId BIGINT=0,@OrderCode VARCHAR(200)='',@DFullName VARCHAR(max)='',@Period INT=1,@LogisticsName VARCHAR(100)='',@LogisticsCode VARCHAR(50)='',@Privilege DECIMAL(20,8)=0
                           ,@KFullName VARCHAR(max)='',@StypeID VARCHAR(50)='00001',@EID INT=0,@KID INT=0,@BID INT=0,@Atypeid VARCHAR(50)='',@AtypeCount INT=0,@ATypeID1 varchar(50)='', @VerifyID VARCHAR(50)=''
                           SELECT @BillCode=OrderCode,@OrderCode=OrderCode,@BillDate=BillDate,@EShopID=EShopID,@BID=BTypeID,@EID=ElyID,@KID=WhsID,@LogisticsName=LogisticsName,@LogisticsCode=LogisticsCode{0} 
                           FROM dbo.Plu_EShopOrderBill b{2} WHERE b.BillID=@billID
                           SELECT @BTypeID=typeid FROM BType WHERE BID=@BID
                           IF @BTypeID=''
                                SELECT @BTypeID=BTypeID FROM Plu_SS_BillCreateCfg WHERE EShopID=@EShopID
                           SELECT @KFullName=FullName,@Stypeid=stypeid,@WhsID=typeid FROM Stock WHERE Kid=@KID
                            SELECT @EFullName=FullName,@DeptID=DtypeID,@DFullName=Department,@ElyID=typeid FROM dbo.employee WHERE EID=@EID
                            IF @ElyID='00000'
                                SET @ElyID=''
                            SELECT @GatherBtypeId=denominatedid FROM  dbo.btype WHERE typeid=@BTypeID
                            IF @GatherBtypeId=''
                                SET @GatherBtypeId=@BTypeID		
	                        SET @Period = (SELECT SubValue  FROM sysdata WHERE SubName='period' )
                            SET @Explain='网店单据【'+@BillCode+'】'
                            {1}
	                        SELECT @cid=CId FROM dbo.Ac_Currency WHERE Sysrow=1	
                            SELECT @AtypeCount=COUNT(DISTINCT AccountID),@ATypeID=MIN(AccountID)  FROM dbo.Plu_EShopMulAccounts WHERE billID IN({4})

                            INSERT INTO	OrderIndex ( BillDate,ReachDate,BillCode,BillType,explain,Comment,btypeid,DealBTypeID,etypeid,ktypeid,checked,IfAudit,checke,cid,rate
		                            ,atypeid,totalmoney,ntotalmoney,DTypeId,Stypeid,checkTime,period,tax,waybillcode,TEL) 
                            VALUES (@BillDate,@BillDate,@BillCode,@BillType,@Explain,@Summary,@GatherBtypeId,@BTypeID,@ElyID,@WhsID,0,1,@OperatorID,@cid,1
		                            ,@ATypeID,@Total,@Total,@DeptID,@Stypeid,CONVERT(VARCHAR(100), GETDATE(), 25),@period,0,@LogisticsCode,@LogisticsName)
                            SELECT @BillNumberId=SCOPE_IDENTITY()
                            SELECT @BillNumberId
                            {3}";
            // Also the bill type passed to Gp_GetBillCode in the merge fragment.
            Db.AddParameter("@BillType", (int)billType);
            // Only the first order feeds the header fields.
            Db.AddParameter("@billID", billIDs[0]);
            Db.AddParameter("@OperatorID", operatorID);
            // The template has placeholders {0} to {4} only, so five arguments are passed; {4} is
            // the comma-joined ID list.
            long billNumberID = Convert.ToInt64(Db.ExecuteFirstRowSQL(string.Format(sql, summarySql, billCodeSql, tableNameAlisa, updateBillNumberSql, string.Join(",", billIDs.ToArray())))[0]);
            // No relation rows or status changes happen without a positive id.
            if (billNumberID > 0)
            {
                // Links, marks and logs the orders exactly as SaveBillIndex does, with LCBillType
                // set to the order's type.
                sql = string.Format(@"DECLARE @billIDList TABLE(billID BIGINT) INSERT INTO @billIDList VALUES({0})
                                     INSERT INTO dbo.Plu_EShopBillRelation( BillID ,LCBillNO ,LCBillType)
                                     SELECT billID,@BillNumberID,@billType FROM @billIDList
                                     UPDATE e SET OrderStatus=1,ErrMsg='' FROM Plu_EShopOrderBill e INNER JOIN @billIDList l ON e.billID=l.billID 
                                     INSERT INTO dbo.Plu_EShopOrderLog( BillID, LogTime, Content )
                                     SELECT billID,@OperateTime,'生成单据' FROM @billIDList
                                    ", string.Join("),(", billIDs.Select(t => t.ToString()).ToArray()));
                Db.AddParameter("@BillNumberID", billNumberID);
                Db.AddParameter("@BillType", (int)billType);
                Db.AddParameter("@OperateTime", DateTime.Now);
                Db.ExecuteNonQuerySQL(sql);
            }
            // Returns the OrderIndex id for SaveBillDetail and SaveOrderAccount.
            return billNumberID;
        }
        /// <summary>
        /// 处理虚拟库存
        /// </summary>
        /// <param name="billNumberID"></param>
        public void DealDraftQty(long billNumberID,int billType)
        {
            // GP_Deal_DraftQTY receives the header id, the type and effect flag '+'. PostBill
            // calls the same procedure with '+' after a failed posting.
            IHashObject paramHO = new HashObject();
            paramHO["BillNumberID"] = billNumberID;
            paramHO["BillType"] = billType;
            // The sign is fixed here; callers cannot choose it.
            paramHO["EffectFlag"] = "+";
            Db.ExecuteNonQueryProcedure("GP_Deal_DraftQTY", paramHO);
        }
        /// <summary>
        /// 处理订单数量
        /// </summary>
        /// <param name="billNumberID"></param>
        public void DealOrderQty(long billNumberID,int billType)
        {
            // Same call shape as DealDraftQty, for GP_Deal_OrderQTY.
            IHashObject paramHO = new HashObject();
            paramHO["BillNumberID"] = billNumberID;
            paramHO["BillType"] = billType;
            // Effect flag is always '+' from this method.
            paramHO["EffectFlag"] = "+";
            Db.ExecuteNonQueryProcedure("GP_Deal_OrderQTY", paramHO);
        }

        /// <summary>
        /// 插入单据明细
        /// </summary>
        /// <param name="billIDs"></param>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public void SaveBillDetail(List<long> billIDs, long billNumberID,int billType, bool giftNoPrice = false)
        {
            // Orders write OrderBill lines and read their header from OrderIndex. Other types
            // write SaleBill or SaleBackBill lines against BillIndex and add date, employee and
            // serial columns.
            bool isOrder = billType == (int)FXBillType.SaleOrder;
            // May be switched to 0 below when there is no tax to split.
            int espriceHasTax = SysConfig.EShopPriceHasTax;
            // 0 uses one global rate (@TaxRate) in every tax variant; 1 uses each product's
            // SaleDefaultRate.
            int taxType = SysConfig.EShopPriceHasTaxType;
            // Price source of the first order's shop; all merged orders are priced by that one
            // setting.
            string sql = "SELECT PRTypeID FROM  Plu_SS_BillCreateCfg WHERE EShopID=(SELECT EShopID FROM Plu_EShopOrderBill WHERE BillID=@billID)";
            Db.AddParameter("@billID", billIDs[0]);
            DataRow pre = Db.ExecuteFirstRowSQL(sql);
            // No config row gives 0, which aborts below before any detail is written.
            int pretype = pre == null ? 0 : Convert.ToInt32(pre[0]);
            if (pretype == 0)
            {
                // Thrown before any line SQL is built, so no detail, freight or total step runs.
                throw new Exception("订单网店没有进行单据生成配置");
            }
            // Comma-joined IDs for {0} and the freight sum, e.g. 5,8.
            string bills = string.Join(",", billIDs.ToArray());
            // Preamble for every variant. It loads the first order's date and shop, the shop's
            // freight goods and price type, and the freight goods' default unit. It then reads
            // warehouse, branch, employee and trading unit from the header already written under
            // @billNumberID, plus the warehouse's default cargo location. The header must
            // therefore exist before this runs.
            sql = @"DECLARE @OrderDate VARCHAR(20)='', @FPTypeID VARCHAR(50)='',@PRiceTypeID VARCHAR(20)='',@EShopID INT=0,@WhsID VARCHAR(50)='',@CargoID INT=0,
                        @StypeID VARCHAR(50)='',@etypeID VARCHAR(50)='',@FPUnitID INT=0,@AutoReadRule INT=2,@serialRelation  INT=0,@BTypeID  VARCHAR(50)=''
                        SELECT @OrderDate=BillDate,@EShopID=EShopID FROM Plu_EShopOrderBill WHERE BillID=@billID
                        SELECT @FPTypeID=GoodsID,@PRiceTypeID=PRTypeID FROM Plu_SS_BillCreateCfg WHERE EShopID=@EShopID
                        SELECT @FPUnitID=UnitsID FROM dbo.PType_Units_Ext WHERE PtypeID=@FPTypeID AND IsDefaultUnit=1
                        SELECT @WhsID=ktypeid,@StypeID=Stypeid,@etypeID=etypeid,@BTypeID=DealBTypeID FROM " + (isOrder ? "dbo.OrderIndex" : "dbo.BillIndex") + @" WHERE BillNumberId=@billNumberID
                        SELECT  @CargoID = CargoID FROM dbo.CargoType WHERE KtypeID =@WhsID AND IsDefault = 1
                        ";
            // Any type other than SaleBill writes to SaleBackBill unless it is an order.
            string tableName = billType == (int)FXBillType.SaleBill ? "SaleBill" : "SaleBackBill";
            if (isOrder)
            {
                tableName = "OrderBill";
            }
            // Batch defaults: only GoodsCostPrice is written, as -1, with no stock join. These
            // fill {2}, {3} and {4}.
            string huosourcetable = "GoodsCostPrice";
            string huos = "-1";
            string huojoin = "";
            // Rules 0 and 1 pick a stock batch. Rule 1 prefers the batch with the largest quantity
            // (Qty DESC before ID); rule 0 orders by ID alone.
            if (SysConfig.AutoReadRule == 0 || SysConfig.AutoReadRule == 1)
            {//先进先出
                // The non-short-circuit | still means AutoSplit 0 or an order. In that case the
                // batch is picked at insert time. Bills with AutoSplit 1 get batches from
                // SplitByBatch after the insert instead.
                if (SysConfig.AutoSplit == 0 | isOrder)
                {
                    // Four batch columns for {2} replace the single cost-price column.
                    huosourcetable = "GoodsCostPrice,GoodsNumber,ProduceDate,ValidDate";
                    // Values for {3}. A line with no stock batch gets -1 and empty strings from
                    // the ISNULLs.
                    huos = "ISNULL(GoodsCostPrice,-1),ISNULL(GoodsNumber,''),ISNULL(ProduceDate,''),ISNULL(ValidDate,'')";
                    // Joins the first-ranked batch with stock above zero for each product, item
                    // and cargo location. The alias is dw for the single-order SQL and ND for the
                    // merged SQL, matching the row sources those variants use in their FROM
                    // clauses.
                    huojoin = string.Format(@"LEFT JOIN (
                                SELECT *,RANK()OVER(PARTITION BY PTypeID,ItemID,CargoID ORDER BY {0}ID)BRID FROM dbo.GOODSSTOCKS_QTY WHERE Qty>0
                                )gs ON BRID =1 AND gs.PTypeID=p.typeId AND gs.CargoID={1}.WhsPtID AND gs.ItemID={2}.ItemID
                                ", SysConfig.AutoReadRule == 1 ? "Qty DESC," : string.Empty, billIDs.Count == 1 ? "dw" : "ND", billIDs.Count == 1 ? "d" : "ND");
                }
            }
            // Both stay 0 unless shop prices include tax; @TaxRate and the price-source suffix use
            // them.
            int taxRate = 0;
            //含税单价
            int priPre = 0;
            // Both settings are read only when GridType is 1 or 4; otherwise each query returns 0.
            if (espriceHasTax == 1)
            {
                // The value is cast to DECIMAL(2,0), a whole number below 100, e.g. 13.
                string tax = @"IF EXISTS(SELECT 1 FROM dbo.Userconfig WHERE ConfigName='GridType' AND Value IN(1,4))
	                        SELECT CAST(Value AS DECIMAL(2,0)) FROM Userconfig WHERE ConfigName='AllTaxRate'
                        ELSE 
	                        SELECT 0";
                // ExecuteIntSQL returns the selected value as an int.
                taxRate = Db.ExecuteIntSQL(tax);
                // Read the same way; 1 or 0 chooses how list prices are split.
                string preSql = @"IF EXISTS(SELECT 1 FROM dbo.Userconfig WHERE ConfigName='GridType' AND Value IN(1,4))
	                        SELECT CAST(Value AS DECIMAL(2,0)) FROM Userconfig WHERE ConfigName='ptypetaxpresaleprice'
                        ELSE 
	                        SELECT 0";
                // priPre 1 treats PType_Price values as tax-inclusive and divides the tax out; 0
                // treats them as net and adds tax on top. It also adds the suffix to the
                // price-source name.
                priPre = Db.ExecuteIntSQL(preSql);
                //注意网店的价格是含税的，如果不开税面价则不含税
                if (taxRate == 0 && taxType == 0)
                {
                    // A zero global rate in global-rate mode leaves nothing to split. The tax-free
                    // variants are used, and the header Tax update is skipped.
                    espriceHasTax = 0;
                }
            }

            // Extra target columns for {5}: bills also store out-factory date, employee and
            // serials; orders store none.
            string billNumberStr = isOrder ? string.Empty : ",OutFactoryDate ,ETypeID,Serial";
            // Values for {6}, matching the columns in {5}.
            string expStr = string.Empty;
            // One order inserts a row per detail line and cargo split. Several orders are grouped
            // first, so equal goods lines across orders become one row per cargo location.
            if (billIDs.Count == 1)
            {
                // Values for {6}: order date, employee and the serial list. The first split of a
                // line (RID=1) takes its own serials plus any whose cargo location has no split
                // row for that line; later splits take only their own. FOR XML PATH('')
                // concatenates them, each followed by the delimiter character, and yields NULL
                // when none match.
                expStr = isOrder ? string.Empty : @",@OrderDate,@ETypeID
                                ,CASE WHEN dw.RID=1 THEN (SELECT Serial+'я' FROM dbo.Plu_EShopOrderDetail_Serial ds WHERE DID=dw.DID AND (WhsPtID=dw.WhsPtID OR NOT EXISTS(SELECT 1 FROM Plu_EShopOrderDetail_WhsPt WHERE DID=ds.DID AND WhsPtID=ds.WhsPtID)) FOR XML PATH('')) ELSE (SELECT Serial+'я' FROM dbo.Plu_EShopOrderDetail_Serial WHERE WhsPtID=dw.WhsPtID AND DID=dw.DID FOR XML PATH('')) END
                                ";
                // pretype 1 uses the shop's own prices. 2 to 14 use a PType_Price column named
                // after the PriceType value. 15 uses PriceTrack_Sale (PriceTrack_SaleOrder for
                // orders). Any other value appends no goods insert, leaving only the freight and
                // total steps.
                if (pretype == 1)
                {//直接使用网店价格
                    // The helper appends to sql through ref; its return value is not used.
                    GetEShopOneSql(ref sql, espriceHasTax, taxType, taxRate);
                }
                else if (pretype > 1 && pretype < 15)
                {
                    // The appended insert already has its price column and gift filter filled in;
                    // its other placeholders were written doubled so they survive that first
                    // Format.
                    GetPreOneSql(espriceHasTax, taxType, taxRate, pretype, priPre, ref sql, giftNoPrice);
                }
                else if (pretype == 15)
                {
                    #region 成本价(自定义)
                    // Joins the tracked price for the line's unit (falling back to the default
                    // unit), currency, trading unit and branch. Totals round price over unit rate
                    // times dw.Qty to 2 places. TaxMoney is the rounded tax total minus the
                    // rounded discounted total. Example: TaxPrice 11.30, DiscountPrice 10, rate 1
                    // and qty 2 give 22.60 − 20.00 = 2.60. With giftNoPrice, gift lines match no
                    // price and get 0.
                    sql += @"DECLARE @CID INT=1
                            SELECT @CID=CId FROM dbo.Ac_Currency WHERE Sysrow=1	
                            INSERT  INTO {1}( BillNumberId,Stypeid,KTypeID,CargoID,PtypeId,Qty,SalePrice,UnitID
					                            ,MQty,MSalePrice,MUnitID,MUnitRate,discount,Tax,TaxMoney,NTaxMoney,{2}
					                            ,DiscountPrice,MDiscountPrice,TaxPrice,MTaxPrice
					                            ,SaleTotal,total,TaxTotal,NSalePrice,CurMSalePrice,NDiscountPrice
					                            ,CurMDiscountPrice,NTaxPrice,CurMTaxPrice,NSaleTotal,NTotal
					                            ,NTaxTotal,IsCombined ,ItemID,PriceSource,IsGift,comment{5})
                            SELECT @BillNumberId,@Stypeid,@WhsID,dw.WhsPtID,ISNULL(p.typeId,''),dw.Qty,ISNULL(ps.Price,0)/ISNULL(pu.Rate,1),ISNULL(ux.UnitsId,0)
					            ,dw.Qty/ISNULL(pu.Rate,1),ISNULL(ps.Price,0),ISNULL(pu.UnitsID,ISNULL(ux.UnitsID,0)),ISNULL(pu.Rate,1),ISNULL(ps.DiscountRate,1),ISNULL(ps.Tax,0),ROUND(ISNULL(ps.TaxPrice,0)/ISNULL(pu.Rate,1)*dw.Qty,2)-ROUND(ISNULL(ps.DiscountPrice,0)/ISNULL(pu.Rate,1)*dw.Qty,2),ROUND(ISNULL(ps.TaxPrice,0)/ISNULL(pu.Rate,1)*dw.Qty,2)-ROUND(ISNULL(ps.DiscountPrice,0)/ISNULL(pu.Rate,1)*dw.Qty,2),{3}
					            ,ISNULL(ps.DiscountPrice,0)/ISNULL(pu.Rate,1),ISNULL(ps.DiscountPrice,0),ISNULL(ps.TaxPrice,0)/ISNULL(pu.Rate,1),ISNULL(ps.TaxPrice,0)
					            ,ROUND(ISNULL(ps.Price,0)/ISNULL(pu.Rate,1)*dw.Qty,2),ROUND(ISNULL(ps.DiscountPrice,0)/ISNULL(pu.Rate,1)*dw.Qty,2),ROUND(ISNULL(ps.TaxPrice,0)/ISNULL(pu.Rate,1)*dw.Qty,2),ISNULL(ps.Price,0)/ISNULL(pu.Rate,1),ISNULL(ps.Price,0),ISNULL(ps.DiscountPrice,0)/ISNULL(pu.Rate,1)
					            ,ISNULL(ps.DiscountPrice,0),ISNULL(ps.TaxPrice,0)/ISNULL(pu.Rate,1),ISNULL(ps.TaxPrice,0),ROUND(ISNULL(ps.Price,0)/ISNULL(pu.Rate,1)*dw.Qty,2),ROUND(ISNULL(ps.DiscountPrice,0)/ISNULL(pu.Rate,1)*dw.Qty,2)
					            ,ROUND(ISNULL(ps.TaxPrice,0)/ISNULL(pu.Rate,1)*dw.Qty,2),ItemType ,d.ItemID,@PriceTypeName ,IsGift,Remark{6}
                            FROM dbo.Plu_EShopOrderDetail d
                            LEFT JOIN dbo.ptype p ON d.GoodsID=p.Pid
                            LEFT JOIN dbo.PType_Units_Ext ux ON p.typeId=ux.PtypeID AND IsDefaultUnit=1
                            LEFT JOIN dbo.PType_Units_Ext pu ON p.TypeID=pu.PtypeID AND d.UnitID=pu.UnitsID
                            LEFT JOIN " + (isOrder ? "PriceTrack_SaleOrder" : "PriceTrack_Sale") + @" ps ON p.TypeID=ps.PtypeID AND ps.UID=ISNULL(pu.UnitsID,ISNULL(ux.UnitsID,0)) AND Cid=@CID AND BTypeID=@BTypeID AND StypeID=@STypeID AND BtypeFlag=1" + (giftNoPrice ? " AND d.IsGift=0" : string.Empty) + @"
                            INNER JOIN(SELECT dw.*,RANK()OVER(PARTITION BY dw.DID ORDER BY WhsPtID)RID FROM dbo.Plu_EShopOrderDetail_WhsPt dw
                                        INNER JOIN dbo.Plu_EShopOrderDetail d ON dw.DID=d.DID WHERE d.BillID=@BillID)dw ON dw.DID = d.DID
                            {4}
                            WHERE BillID =@BillID
                        ";
                    #endregion
                }
            }
            else
            {
                // Merged serial list. It takes serials of detail lines in any listed order that
                // share the grouping key (goods, item, item type, unit, remark, gift) and the
                // cargo location. For the first location (RID=1) it also takes serials whose split
                // row is gone.
                expStr = isOrder ? string.Empty : @",@OrderDate,@ETypeID
                                ,(SELECT Serial+'я' FROM dbo.Plu_EShopOrderDetail_Serial ds INNER JOIN Plu_EShopOrderDetail dd ON dd.DID = ds.DID 
			                                WHERE BillID IN (" + bills + @") AND GoodsID=nd.GoodsID AND ItemID=ND.ItemID AND ItemType=ND.ItemType AND UnitID=ND.UnitID AND Remark=ND.Remark AND IsGift=ND.IsGift 
			                                AND(WhsPtID=ND.WhsPtID OR RID=1 AND NOT EXISTS(SELECT 1 FROM Plu_EShopOrderDetail_WhsPt WHERE DID=ds.DID AND WhsPtID=ds.WhsPtID))   FOR XML PATH('')) 
                            ";
                // Same pretype dispatch as the single-order path.
                if (pretype == 1)
                {//直接使用网店价格
                    // Shop-price variant grouped across orders, appended through ref.
                    GetEShopCombineSql(ref sql, espriceHasTax, taxType, taxRate);
                }
                else if (pretype > 1 && pretype < 15)
                {
                    // List-price variant grouped across orders, appended through ref.
                    GetPreCombineSql(espriceHasTax, taxType, taxRate, pretype, priPre, ref sql, giftNoPrice);
                }
                else if (pretype == 15)
                {
                    #region 成本价(自定义)
                    // Merged tracked-price insert. ND groups split rows of all listed orders by
                    // goods, item, item type, cargo location, unit, remark and gift, summing split
                    // quantities into DWQty. It ranks locations within each key as RID for the
                    // serial list. Example: two orders each with 1 unit of the same goods at one
                    // location give one row with DWQty 2.
                    sql += @"DECLARE @CID INT=1
                            SELECT @CID=CId FROM dbo.Ac_Currency WHERE Sysrow=1	
                            INSERT  INTO {1}( BillNumberId,Stypeid,KTypeID,CargoID,PtypeId,Qty,SalePrice,UnitID
					                            ,MQty,MSalePrice,MUnitID,MUnitRate,discount,Tax,TaxMoney,NTaxMoney,{2}
					                            ,DiscountPrice,MDiscountPrice,TaxPrice,MTaxPrice
					                            ,SaleTotal,total,TaxTotal,NSalePrice,CurMSalePrice,NDiscountPrice
					                            ,CurMDiscountPrice,NTaxPrice,CurMTaxPrice,NSaleTotal,NTotal
					                            ,NTaxTotal,IsCombined ,ItemID,PriceSource,IsGift,comment{5})
                            SELECT @BillNumberId,@Stypeid,@WhsID,WhsPtID,ISNULL(p.typeId,''),dwQty,ISNULL(ps.Price,0)/ISNULL(pu.Rate,1),ISNULL(ux.UnitsId,0)
					                            ,dwQty/ISNULL(pu.Rate,1),ISNULL(ps.Price,0),ISNULL(pu.UnitsID,ISNULL(ux.UnitsID,0)),ISNULL(pu.Rate,1),ISNULL(ps.DiscountRate,1),ISNULL(ps.Tax,0),ROUND(ISNULL(ps.TaxPrice,0)/ISNULL(pu.Rate,1)*dwQty,2)-ROUND(ISNULL(ps.DiscountPrice,0)/ISNULL(pu.Rate,1)*dwQty,2),ROUND(ISNULL(ps.TaxPrice,0)/ISNULL(pu.Rate,1)*dwQty,2)-ROUND(ISNULL(ps.DiscountPrice,0)/ISNULL(pu.Rate,1)*dwQty,2),{3}
					                            ,ISNULL(ps.DiscountPrice,0)/ISNULL(pu.Rate,1),ISNULL(ps.DiscountPrice,0),ISNULL(ps.TaxPrice,0)/ISNULL(pu.Rate,1),ISNULL(ps.TaxPrice,0)
					                            ,ROUND(ISNULL(ps.Price,0)/ISNULL(pu.Rate,1)*dwQty,2),ROUND(ISNULL(ps.DiscountPrice,0)/ISNULL(pu.Rate,1)*dwQty,2),ROUND(ISNULL(ps.TaxPrice,0)/ISNULL(pu.Rate,1)*dwQty,2),ISNULL(ps.Price,0)/ISNULL(pu.Rate,1),ISNULL(ps.Price,0),ISNULL(ps.DiscountPrice,0)/ISNULL(pu.Rate,1)
					                            ,ISNULL(ps.DiscountPrice,0),ISNULL(ps.TaxPrice,0)/ISNULL(pu.Rate,1),ISNULL(ps.TaxPrice,0),ROUND(ISNULL(ps.Price,0)/ISNULL(pu.Rate,1)*dwQty,2),ROUND(ISNULL(ps.DiscountPrice,0)/ISNULL(pu.Rate,1)*dwQty,2)
					                            ,ROUND(ISNULL(ps.TaxPrice,0)/ISNULL(pu.Rate,1)*dwQty,2),ItemType ,ND.ItemID,@PriceTypeName,IsGift,Remark{6}
                             FROM (SELECT GoodsID,ItemID,ItemType,WhsPtID,UnitID,Remark,IsGift,SUM(d.Qty)Qty,SUM(dw.Qty)DWQty,
			                            RANK()OVER(PARTITION BY GoodsID,ItemID,ItemType,UnitID,Remark,IsGift ORDER BY WhsPtID)RID FROM  dbo.Plu_EShopOrderDetail d 
	                            INNER JOIN dbo.Plu_EShopOrderDetail_WhsPt dw ON d.DID=dw.DID 
	                              WHERE BillID IN ({0}) 
	                            GROUP BY GoodsID,ItemID,ItemType,WhsPtID,UnitID,Remark,IsGift) ND
                            LEFT JOIN dbo.ptype p ON ND.GoodsID=p.Pid
                            LEFT JOIN dbo.PType_Units_Ext ux ON p.typeId=ux.PtypeID AND IsDefaultUnit=1
                            LEFT JOIN dbo.PType_Units_Ext pu ON p.TypeID=pu.PtypeID AND ND.UnitID=pu.UnitsID
                            LEFT JOIN " + (isOrder ? "PriceTrack_SaleOrder" : "PriceTrack_Sale") + @" ps ON p.TypeID=ps.PtypeID AND ps.UID=ISNULL(pu.UnitsID,ISNULL(ux.UnitsID,0)) AND Cid=@CID AND BTypeID=@BTypeID AND StypeID=@STypeID AND BtypeFlag=1 " + (giftNoPrice ? " AND ND.IsGift=0" : string.Empty) + @"
                            {4}
                        ";
                    #endregion
                }
            }
            //生成结果与税一起
            if (new List<int> { (int)FXBillType.SaleBill, (int)FXBillType.SaleBackBill, (int)FXBillType.SaleOrder }.Contains(billType))
            {
                // Freight is added only for SaleBill, SaleBackBill and SaleOrder types, as one
                // line of the configured freight goods carrying the summed BuyFreight of every
                // listed order. Without a batch rule, huosql stays empty and the cost-price column
                // gets -1.
                string huosql = string.Empty;
                string huozhi = "-1";
                // Same batch condition as the goods lines, so the freight line follows the same
                // rule.
                if (SysConfig.AutoReadRule == 0 || SysConfig.AutoReadRule == 1)
                {//先进先出
                    if (SysConfig.AutoSplit == 0 | isOrder)
                    {
                        // The freight line's batch values are the first-ranked batch of the
                        // freight goods at the default cargo location with ItemID 0. With no
                        // stock, the variables keep -1 and ''.
                        huozhi = "@GoodsCostPrice,@GoodsNumber,@ProduceDate,@ValidDate";
                        huosql = string.Format(@"DECLARE @GoodsCostPrice DECIMAL(24, 10)=-1,@GoodsNumber VARCHAR(100)='',@ProduceDate VARCHAR(50)='',@ValidDate VARCHAR(50)=''
                               SELECT @GoodsCostPrice=GoodsCostPrice,@GoodsNumber=GoodsNumber,@ProduceDate=ProduceDate,@ValidDate=ValidDate
                                FROM(SELECT GoodsCostPrice,GoodsNumber,ProduceDate,ValidDate,RANK()OVER(PARTITION BY PTypeID, ItemID, CargoID ORDER BY {0}ID)BRID 
                                FROM dbo.GOODSSTOCKS_QTY WHERE PTypeID=@FPTypeID AND CargoID=@CargoID AND ItemID=0 AND Qty > 0
                                )a WHERE BRID = 1", SysConfig.AutoReadRule == 1 ? "Qty DESC," : string.Empty);
                    }
                }
                // Tax-free freight: quantity 1, every price and total equal to the freight sum,
                // discount 1, tax 0. When the sum is zero or NULL nothing is inserted.
                if (espriceHasTax == 0)
                {
                    // This fragment is formatted now, so its placeholders ({0} IDs, {1} batch
                    // columns, {2} batch values, {3} batch lookup, {4} table, {5} and {6}
                    // bill-only columns) are consumed here. The later Format finds no braces left
                    // in it.
                    sql += string.Format(@"DECLARE @FreightTotal DECIMAL(20,2)=0
                        SELECT @FreightTotal=SUM(BuyFreight) FROM Plu_EShopOrderBill WHERE BillID IN ({0}) 
                        IF @FreightTotal>0
                        BEGIN
                            {3}
	                        INSERT  INTO {4}( BillNumberId,Stypeid,KTypeID,CargoID,PtypeId,Qty,SalePrice,UnitID,MQty,MSalePrice,MUnitID,MUnitRate,discount,Tax
					                        ,DiscountPrice,MDiscountPrice,TaxPrice,MTaxPrice,SaleTotal,total,TaxTotal,NSalePrice,CurMSalePrice,NDiscountPrice
					                        ,CurMDiscountPrice,NTaxPrice,CurMTaxPrice,NSaleTotal,NTotal,NTaxTotal,IsCombined ,ItemID,PriceSource,{1}{5})
	                        SELECT @BillNumberId,@Stypeid,@WhsID,@CargoID,@FPTypeID,1,@FreightTotal,@FPUnitID,1,@FreightTotal,@FPUnitID,1,1,0
					                        ,@FreightTotal,@FreightTotal,@FreightTotal,@FreightTotal,@FreightTotal,@FreightTotal,@FreightTotal,@FreightTotal,@FreightTotal,@FreightTotal
					                        ,@FreightTotal,@FreightTotal,@FreightTotal,@FreightTotal,@FreightTotal,@FreightTotal,0 ,0,'网店商品单价' ,{2}{6}
                        END
                            ", bills, huosourcetable, huozhi, huosql, tableName, isOrder ? string.Empty : ",OutFactoryDate ,ETypeID", isOrder ? string.Empty : ",@OrderDate ,@ETypeID");
                }
                else
                {//含税单价
                    // With per-product rates, the freight goods' SaleDefaultRate replaces @TaxRate
                    // inside the batch; with the global rate the passed parameter is used.
                    string taxsql = taxType == 1 ? "SELECT @TaxRate=ISNULL(SaleDefaultRate,0) FROM Ptype WHERE TypeID=@FPTypeID" : string.Empty;
                    // Taxed freight: the summed freight is treated as gross and split. Example:
                    // freight 11.30 at rate 13 gives net ROUND(11.30/1.13,2) = 10.00 and tax 1.30.
                    // Gross columns keep 11.30 and net columns get 10.00.
                    sql += string.Format(@"DECLARE @FreightTotal DECIMAL(20,2)=0,@TaxFreightTotal DECIMAL(20,2)=0,@TaxMoney DECIMAL(20,2)=0
                        SELECT @FreightTotal=SUM(BuyFreight) FROM Plu_EShopOrderBill WHERE BillID IN ({0}) 
                        IF @FreightTotal>0
                        BEGIN
                            {5}
                            SET @TaxFreightTotal=@FreightTotal
                            SET @FreightTotal=ROUND(@TaxFreightTotal/(1+@TaxRate*0.01),2)
                            SET @TaxMoney=@TaxFreightTotal-@FreightTotal
                            {3}
	                        INSERT  INTO {4}( BillNumberId,Stypeid,KTypeID,CargoID,PtypeId,Qty,SalePrice,UnitID,MQty,MSalePrice,MUnitID,MUnitRate,discount,Tax,TaxMoney,NTaxMoney
					                        ,DiscountPrice,MDiscountPrice,TaxPrice,MTaxPrice,SaleTotal,total,TaxTotal,NSalePrice,CurMSalePrice,NDiscountPrice
					                        ,CurMDiscountPrice,NTaxPrice,CurMTaxPrice,NSaleTotal,NTotal,NTaxTotal,IsCombined ,ItemID,PriceSource ,{1}{6})
	                        SELECT @BillNumberId,@Stypeid,@WhsID,@CargoID,@FPTypeID,1,@FreightTotal,@FPUnitID,1,@FreightTotal,@FPUnitID,1,1,@TaxRate,@TaxMoney,@TaxMoney
					                        ,@FreightTotal,@FreightTotal,@TaxFreightTotal,@TaxFreightTotal,@FreightTotal,@FreightTotal,@TaxFreightTotal,@FreightTotal,@FreightTotal,@FreightTotal
					                        ,@FreightTotal,@TaxFreightTotal,@TaxFreightTotal,@FreightTotal,@FreightTotal,@TaxFreightTotal,0 ,0,'网店商品单价（含税）' ,{2}{7}
                        END
                            ", bills, huosourcetable, huozhi, huosql, tableName, taxsql, isOrder ? string.Empty : ",OutFactoryDate ,ETypeID", isOrder ? string.Empty : ",@OrderDate ,@ETypeID");
                }

            }
            //同步totalqty
            sql += @"UPDATE " + (isOrder ? "OrderIndex" : "BillIndex") + @" SET totalqty=(SELECT SUM(Qty) FROM {1} WHERE BillNumberId=@BillNumberId)" + (espriceHasTax == 1 ? ",Tax=@TaxRate" : string.Empty) + " WHERE BillNumberId=@BillNumberId ";
            // The statement before this has set the header's totalqty to the sum of all line
            // quantities, freight included, and Tax to @TaxRate when prices carry tax. For bills,
            // serials left NULL (no serial matched, or the freight line without a Serial column)
            // are then set to ''.
            if (!isOrder)
            {
                sql += @"                      
                    UPDATE " + tableName + " SET Serial='' WHERE BillNumberId=@BillNumberId AND Serial IS NULL ";
            }
            // @billID is the first order again, as in the preamble.
            Db.AddParameter("@billID", billIDs[0]);
            // The header id read by the preamble and written into every line.
            Db.AddParameter("@billNumberID", billNumberID);
            Db.AddParameter("@BillType", billType);
            // The integer rate read above, or 0 when it was not read.
            Db.AddParameter("@TaxRate", taxRate);
            // Price-source text stored on each goods line: the PriceType display name, with the
            // tax suffix when priPre is 1.
            Db.AddParameter("@PriceTypeName", ((PriceType)pretype).GetFieldDisplay() + (priPre == 1 ? "（含税）" : string.Empty));
            // One Format fills the placeholders left in every appended fragment: {0} IDs, {1}
            // table, {2} batch columns, {3} batch values, {4} batch join, {5} bill-only columns,
            // {6} their values.
            sql = string.Format(sql, bills, tableName, huosourcetable, huos, huojoin, billNumberStr,expStr);
            // Order lines store the unit price in Price. Only the exact text ',SalePrice' is
            // replaced, so MSalePrice, NSalePrice and CurMSalePrice keep their names.
            if (isOrder)
                sql = sql.Replace(",SalePrice", ",Price");
            // All goods inserts, freight, header totals and serial cleanup run as one batch.
            Db.ExecuteNonQuerySQL(sql);
            // Batch splitting applies to bills only; order lines keep the batch chosen at insert
            // time.
            if (!isOrder)
            {
                #region 按批次拆分
                //先进先出或进价优先需要转成批次拆分
                if (SysConfig.AutoReadRule == 0 || SysConfig.AutoReadRule == 1)
                {//先进先出  批次拆分 拆分bill并更新相应属性
                    // Bills with a batch rule and AutoSplit 1 are split across stock batches after
                    // insertion. Rule 1 orders batches by quantity descending before ID, matching
                    // the insert-time ranking.
                    if (SysConfig.AutoSplit == 1)
                        SplitByBatch(billNumberID, tableName, (SysConfig.AutoReadRule == 1 ? "GS.Qty DESC," : string.Empty) + "GS.ID");
                }
                #endregion
            }
        }

        /// <summary>
        /// 汇总模式价格含税
        /// </summary>
        /// <param name="espriceHasTax"></param>
        /// <param name="taxType"></param>
        /// <param name="taxRate"></param>
        /// <param name="priceType"></param>
        /// <param name="taxPre"></param>
        /// <param name="sql"></param>
        /// <param name="giftNoPrice"></param>
        /// <returns></returns>
        private string GetPreCombineSql(int espriceHasTax, int taxType, int taxRate, int priceType, int taxPre, ref string sql, bool giftNoPrice = false)
        {
            // Builds the merged insert from a PType_Price column. Format puts the PriceType
            // value's name in {0}, so that name must match a PType_Price column, and the gift
            // filter in {1}. The doubled braces become {0} to {6} for SaveBillDetail's later
            // Format. Flag combinations not listed below append nothing.
            if (espriceHasTax == 0)
            {
                // List price used as is, with no tax. Base price is price divided by the unit
                // rate. Example: price 20 for a unit of rate 10 and DWQty 30 gives base price 2,
                // MQty 3 and totals 60.
                sql += string.Format(@"INSERT  INTO {{1}}( BillNumberId,Stypeid,KTypeID,CargoID,PtypeId,Qty,SalePrice,UnitID
					                            ,MQty,MSalePrice,MUnitID,MUnitRate,discount,Tax,{{2}}
					                            ,DiscountPrice,MDiscountPrice,TaxPrice,MTaxPrice
					                            ,SaleTotal,total,TaxTotal,NSalePrice,CurMSalePrice,NDiscountPrice
					                            ,CurMDiscountPrice,NTaxPrice,CurMTaxPrice,NSaleTotal,NTotal
					                            ,NTaxTotal,IsCombined ,ItemID,PriceSource,IsGift,comment{{5}})
                            SELECT @BillNumberId,@Stypeid,@WhsID,WhsPtID,ISNULL(p.typeId,''),dwQty,ISNULL(pp.{0},0)/ISNULL(pu.Rate,1),ISNULL(ux.UnitsId,0)
					                            ,dwQty/ISNULL(pu.Rate,1),ISNULL(pp.{0},0),ISNULL(pu.UnitsID,ISNULL(ux.UnitsID,0)),ISNULL(pu.Rate,1),1,0,{{3}}
					                            ,ISNULL(pp.{0},0)/ISNULL(pu.Rate,1),ISNULL(pp.{0},0),ISNULL(pp.{0},0)/ISNULL(pu.Rate,1),ISNULL(pp.{0},0)
					                            ,ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dwQty,2),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dwQty,2),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dwQty,2),ISNULL(pp.{0},0)/ISNULL(pu.Rate,1),ISNULL(pp.{0},0),ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)
					                            ,ISNULL(pp.{0},0),ISNULL(pp.{0},0)/ISNULL(pu.Rate,1),ISNULL(pp.{0},0),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dwQty,2),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*DWQty,2)
					                            ,ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dwQty,2),ItemType ,ND.ItemID,@PriceTypeName,IsGift,Remark{{6}}
                             FROM (SELECT GoodsID,ItemID,ItemType,WhsPtID,UnitID,Remark,IsGift,SUM(d.Qty)Qty,SUM(dw.Qty)DWQty,
			                            RANK()OVER(PARTITION BY GoodsID,ItemID,ItemType,UnitID,Remark,IsGift ORDER BY WhsPtID)RID FROM  dbo.Plu_EShopOrderDetail d 
	                            INNER JOIN dbo.Plu_EShopOrderDetail_WhsPt dw ON d.DID=dw.DID 
	                              WHERE BillID IN ({{0}}) 
	                            GROUP BY GoodsID,ItemID,ItemType,WhsPtID,UnitID,Remark,IsGift) ND
                            LEFT JOIN dbo.ptype p ON ND.GoodsID=p.Pid
                            LEFT JOIN dbo.PType_Units_Ext ux ON p.typeId=ux.PtypeID AND IsDefaultUnit=1
                            LEFT JOIN dbo.PType_Units_Ext pu ON p.TypeID=pu.PtypeID AND ND.UnitID=pu.UnitsID
                            LEFT JOIN PType_Price pp ON p.TypeID=pp.PtypeID AND pp.UnitID=ISNULL(pu.UnitsID,ISNULL(ux.UnitsID,0)) {1}
                            {{4}}
                        ", (PriceType)priceType, giftNoPrice ? " AND ND.IsGift=0" : string.Empty);
            }
            else if (espriceHasTax == 1 && taxType == 0 && taxPre == 0)
            {//零售含税
                // Global rate added on top of the list price. Example: price 100, unit rate 1,
                // DWQty 2 and @TaxRate 13 give Total 200, TaxTotal ROUND(100*1.13*2,2) = 226,
                // TaxMoney 26 and TaxPrice 113.
                sql += string.Format(@"INSERT  INTO {{1}}( BillNumberId,Stypeid,KTypeID,CargoID,PtypeId,Qty,SalePrice,UnitID
					                            ,MQty,MSalePrice,MUnitID,MUnitRate,discount,Tax,TaxMoney,NTaxMoney,{{2}}
					                            ,DiscountPrice,MDiscountPrice,TaxPrice,MTaxPrice
					                            ,SaleTotal,total,TaxTotal,NSalePrice,CurMSalePrice,NDiscountPrice
					                            ,CurMDiscountPrice,NTaxPrice,CurMTaxPrice,NSaleTotal,NTotal
					                            ,NTaxTotal,IsCombined ,ItemID,PriceSource,IsGift,comment{{5}})
                            SELECT @BillNumberId,@Stypeid,@WhsID,WhsPtID,ISNULL(p.typeId,''),dwQty,ISNULL(pp.{0},0)/ISNULL(pu.Rate,1),ISNULL(ux.UnitsId,0)
					                            ,dwQty/ISNULL(pu.Rate,1),ISNULL(pp.{0},0),ISNULL(pu.UnitsID,ISNULL(ux.UnitsID,0)),ISNULL(pu.Rate,1),1,@TaxRate,ROUND(ISNULL(pp.{0},0)*(1+@TaxRate*0.01)/ISNULL(pu.Rate,1)*dwQty,2)-ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dwQty,2),ROUND(ISNULL(pp.{0},0)*(1+@TaxRate*0.01)/ISNULL(pu.Rate,1)*dwQty,2)-ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dwQty,2),{{3}}
					                            ,ISNULL(pp.{0},0)/ISNULL(pu.Rate,1),ISNULL(pp.{0},0),ROUND(ISNULL(pp.{0},0)*(1+@TaxRate*0.01)/ISNULL(pu.Rate,1),2),ROUND(ISNULL(pp.{0},0)*(1+@TaxRate*0.01)/ISNULL(pu.Rate,1),2)
					                            ,ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dwQty,2),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dwQty,2),ROUND(ISNULL(pp.{0},0)*(1+@TaxRate*0.01)/ISNULL(pu.Rate,1)*dwQty,2),ISNULL(pp.{0},0)/ISNULL(pu.Rate,1),ISNULL(pp.{0},0),ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)
					                            ,ISNULL(pp.{0},0),ROUND(ISNULL(pp.{0},0)*(1+@TaxRate*0.01)/ISNULL(pu.Rate,1),2),ROUND(ISNULL(pp.{0},0)*(1+@TaxRate*0.01),2),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dwQty,2),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dwQty,2)
					                            ,ROUND(ISNULL(pp.{0},0)*(1+@TaxRate*0.01)/ISNULL(pu.Rate,1)*dwQty,2),ItemType ,ND.ItemID,@PriceTypeName,IsGift,Remark{{6}}
                             FROM (SELECT GoodsID,ItemID,ItemType,WhsPtID,UnitID,Remark,IsGift,SUM(d.Qty)Qty,SUM(dw.Qty)DWQty,
			                            RANK()OVER(PARTITION BY GoodsID,ItemID,ItemType,UnitID,Remark,IsGift ORDER BY WhsPtID)RID FROM  dbo.Plu_EShopOrderDetail d 
	                            INNER JOIN dbo.Plu_EShopOrderDetail_WhsPt dw ON d.DID=dw.DID 
	                              WHERE BillID IN ({{0}}) 
	                            GROUP BY GoodsID,ItemID,ItemType,WhsPtID,UnitID,Remark,IsGift) ND
                            LEFT JOIN dbo.ptype p ON ND.GoodsID=p.Pid
                            LEFT JOIN dbo.PType_Units_Ext ux ON p.typeId=ux.PtypeID AND IsDefaultUnit=1
                            LEFT JOIN dbo.PType_Units_Ext pu ON p.TypeID=pu.PtypeID AND ND.UnitID=pu.UnitsID
                            LEFT JOIN PType_Price pp ON p.TypeID=pp.PtypeID AND pp.UnitID=ISNULL(pu.UnitsID,ISNULL(ux.UnitsID,0)){1}
                            {{4}}
                        ", (PriceType)priceType, giftNoPrice ? " AND ND.IsGift=0" : string.Empty);
            }
            else if (espriceHasTax == 1 && taxType == 1 && taxPre == 0)
            {//零售不含税
                // As the branch above, but each product's SaleDefaultRate (0 when absent) replaces
                // @TaxRate, both in the Tax column and in every gross value.
                sql += string.Format(@"INSERT  INTO {{1}}( BillNumberId,Stypeid,KTypeID,CargoID,PtypeId,Qty,SalePrice,UnitID
					                            ,MQty,MSalePrice,MUnitID,MUnitRate,discount,Tax,TaxMoney,NTaxMoney,{{2}}
					                            ,DiscountPrice,MDiscountPrice,TaxPrice,MTaxPrice
					                            ,SaleTotal,total,TaxTotal,NSalePrice,CurMSalePrice,NDiscountPrice
					                            ,CurMDiscountPrice,NTaxPrice,CurMTaxPrice,NSaleTotal,NTotal
					                            ,NTaxTotal,IsCombined ,ItemID,PriceSource,IsGift,comment{{5}})
                            SELECT @BillNumberId,@Stypeid,@WhsID,WhsPtID,ISNULL(p.typeId,''),dwQty,ISNULL(pp.{0},0)/ISNULL(pu.Rate,1),ISNULL(ux.UnitsId,0)
					                            ,dwQty/ISNULL(pu.Rate,1),ISNULL(pp.{0},0),ISNULL(pu.UnitsID,ISNULL(ux.UnitsID,0)),ISNULL(pu.Rate,1),1,ISNULL(p.SaleDefaultRate,0),ROUND(ISNULL(pp.{0},0)*(1+ISNULL(p.SaleDefaultRate,0)*0.01)/ISNULL(pu.Rate,1)*dwQty,2)-ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dwQty,2),ROUND(ISNULL(pp.{0},0)*(1+ISNULL(p.SaleDefaultRate,0)*0.01)/ISNULL(pu.Rate,1)*dwQty,2)-ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dwQty,2),{{3}}
					                            ,ISNULL(pp.{0},0)/ISNULL(pu.Rate,1),ISNULL(pp.{0},0),ROUND(ISNULL(pp.{0},0)*(1+ISNULL(p.SaleDefaultRate,0)*0.01)/ISNULL(pu.Rate,1),2),ROUND(ISNULL(pp.{0},0)*(1+ISNULL(p.SaleDefaultRate,0)*0.01)/ISNULL(pu.Rate,1),2)
					                            ,ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dwQty,2),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dwQty,2),ROUND(ISNULL(pp.{0},0)*(1+ISNULL(p.SaleDefaultRate,0)*0.01)/ISNULL(pu.Rate,1)*dwQty,2),ISNULL(pp.{0},0)/ISNULL(pu.Rate,1),ISNULL(pp.{0},0),ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)
					                            ,ISNULL(pp.{0},0),ROUND(ISNULL(pp.{0},0)*(1+ISNULL(p.SaleDefaultRate,0)*0.01)/ISNULL(pu.Rate,1),2),ROUND(ISNULL(pp.{0},0)*(1+ISNULL(p.SaleDefaultRate,0)*0.01),2),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dwQty,2),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dwQty,2)
					                            ,ROUND(ISNULL(pp.{0},0)*(1+ISNULL(p.SaleDefaultRate,0)*0.01)/ISNULL(pu.Rate,1)*dwQty,2),ItemType ,ND.ItemID,@PriceTypeName,IsGift,Remark{{6}}
                             FROM (SELECT GoodsID,ItemID,ItemType,WhsPtID,UnitID,Remark,IsGift,SUM(d.Qty)Qty,SUM(dw.Qty)DWQty,
			                            RANK()OVER(PARTITION BY GoodsID,ItemID,ItemType,UnitID,Remark,IsGift ORDER BY WhsPtID)RID FROM  dbo.Plu_EShopOrderDetail d 
	                            INNER JOIN dbo.Plu_EShopOrderDetail_WhsPt dw ON d.DID=dw.DID 
	                              WHERE BillID IN ({{0}}) 
	                            GROUP BY GoodsID,ItemID,ItemType,WhsPtID,UnitID,Remark,IsGift) ND
                            LEFT JOIN dbo.ptype p ON ND.GoodsID=p.Pid
                            LEFT JOIN dbo.PType_Units_Ext ux ON p.typeId=ux.PtypeID AND IsDefaultUnit=1
                            LEFT JOIN dbo.PType_Units_Ext pu ON p.TypeID=pu.PtypeID AND ND.UnitID=pu.UnitsID
                            LEFT JOIN PType_Price pp ON p.TypeID=pp.PtypeID AND pp.UnitID=ISNULL(pu.UnitsID,ISNULL(ux.UnitsID,0)){1}
                            {{4}}
                        ", (PriceType)priceType, giftNoPrice ? " AND ND.IsGift=0" : string.Empty);
            }
            else if (espriceHasTax == 1 && taxType == 0 && taxPre == 1)
            {//批发含税
                // List price taken as tax-inclusive, with the global rate divided out. Example:
                // price 113, unit rate 1, DWQty 1 and @TaxRate 13 give net price ROUND(113/1.13,2)
                // = 100, TaxTotal 113 and TaxMoney 13.
                sql += string.Format(@"INSERT  INTO {{1}}( BillNumberId,Stypeid,KTypeID,CargoID,PtypeId,Qty,SalePrice,UnitID
					                            ,MQty,MSalePrice,MUnitID,MUnitRate,discount,Tax,TaxMoney,NTaxMoney,{{2}}
					                            ,DiscountPrice,MDiscountPrice,TaxPrice,MTaxPrice
					                            ,SaleTotal,total,TaxTotal,NSalePrice,CurMSalePrice,NDiscountPrice
					                            ,CurMDiscountPrice,NTaxPrice,CurMTaxPrice,NSaleTotal,NTotal
					                            ,NTaxTotal,IsCombined ,ItemID,PriceSource,IsGift,comment{{5}})
                            SELECT @BillNumberId,@Stypeid,@WhsID,WhsPtID,ISNULL(p.typeId,''),dwQty,ROUND(ISNULL(pp.{0},0)/(1+@TaxRate*0.01)/ISNULL(pu.Rate,1),2),ISNULL(ux.UnitsId,0)
					                            ,dwQty/ISNULL(pu.Rate,1),ROUND(ISNULL(pp.{0},0)/(1+@TaxRate*0.01),2),ISNULL(pu.UnitsID,ISNULL(ux.UnitsID,0)),ISNULL(pu.Rate,1),1,@TaxRate,ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dwQty,2)-ROUND(ISNULL(pp.{0},0)/(1+@TaxRate*0.01)/ISNULL(pu.Rate,1)*dwQty,2),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dwQty,2)-ROUND(ISNULL(pp.{0},0)/(1+@TaxRate*0.01)/ISNULL(pu.Rate,1)*dwQty,2),{{3}}
					                            ,ROUND(ISNULL(pp.{0},0)/(1+@TaxRate*0.01)/ISNULL(pu.Rate,1),2),ROUND(ISNULL(pp.{0},0)/(1+@TaxRate*0.01),2),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1),2),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1),2)
					                            ,ROUND(ISNULL(pp.{0},0)/(1+@TaxRate*0.01)/ISNULL(pu.Rate,1)*dwQty,2),ROUND(ISNULL(pp.{0},0)/(1+@TaxRate*0.01)/ISNULL(pu.Rate,1)*dwQty,2),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dwQty,2),ISNULL(pp.{0},0)/(1+@TaxRate*0.01)/ISNULL(pu.Rate,1),ROUND(ISNULL(pp.{0},0)/(1+@TaxRate*0.01),2),ROUND(ISNULL(pp.{0},0)/(1+@TaxRate*0.01)/ISNULL(pu.Rate,1),2)
					                            ,ROUND(ISNULL(pp.{0},0)/(1+@TaxRate*0.01),2),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1),2),ISNULL(pp.{0},0),ROUND(ISNULL(pp.{0},0)/(1+@TaxRate*0.01)/ISNULL(pu.Rate,1)*dwQty,2),ROUND(ISNULL(pp.{0},0)/(1+@TaxRate*0.01)/ISNULL(pu.Rate,1)*dwQty,2)
					                            ,ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dwQty,2),ItemType ,ND.ItemID,@PriceTypeName,IsGift,Remark{{6}}
                             FROM (SELECT GoodsID,ItemID,ItemType,WhsPtID,UnitID,Remark,IsGift,SUM(d.Qty)Qty,SUM(dw.Qty)DWQty,
			                            RANK()OVER(PARTITION BY GoodsID,ItemID,ItemType,UnitID,Remark,IsGift ORDER BY WhsPtID)RID FROM  dbo.Plu_EShopOrderDetail d 
	                            INNER JOIN dbo.Plu_EShopOrderDetail_WhsPt dw ON d.DID=dw.DID 
	                              WHERE BillID IN ({{0}}) 
	                            GROUP BY GoodsID,ItemID,ItemType,WhsPtID,UnitID,Remark,IsGift) ND
                            LEFT JOIN dbo.ptype p ON ND.GoodsID=p.Pid
                            LEFT JOIN dbo.PType_Units_Ext ux ON p.typeId=ux.PtypeID AND IsDefaultUnit=1
                            LEFT JOIN dbo.PType_Units_Ext pu ON p.TypeID=pu.PtypeID AND ND.UnitID=pu.UnitsID
                            LEFT JOIN PType_Price pp ON p.TypeID=pp.PtypeID AND pp.UnitID=ISNULL(pu.UnitsID,ISNULL(ux.UnitsID,0)){1}
                            {{4}}
                        ", (PriceType)priceType, giftNoPrice ? " AND ND.IsGift=0" : string.Empty);
            }
            else if (espriceHasTax == 1 && taxType == 1 && taxPre == 1)
            {//批发不含税
                // As the branch above, dividing by each product's SaleDefaultRate instead of the
                // global rate.
                sql += string.Format(@"INSERT  INTO {{1}}( BillNumberId,Stypeid,KTypeID,CargoID,PtypeId,Qty,SalePrice,UnitID
					                            ,MQty,MSalePrice,MUnitID,MUnitRate,discount,Tax,TaxMoney,NTaxMoney,{{2}}
					                            ,DiscountPrice,MDiscountPrice,TaxPrice,MTaxPrice
					                            ,SaleTotal,total,TaxTotal,NSalePrice,CurMSalePrice,NDiscountPrice
					                            ,CurMDiscountPrice,NTaxPrice,CurMTaxPrice,NSaleTotal,NTotal
					                            ,NTaxTotal,IsCombined ,ItemID,PriceSource,IsGift,comment{{5}})
                            SELECT @BillNumberId,@Stypeid,@WhsID,WhsPtID,ISNULL(p.typeId,''),dwQty,ROUND(ISNULL(pp.{0},0)/(1+ISNULL(p.SaleDefaultRate,0)*0.01)/ISNULL(pu.Rate,1),2),ISNULL(ux.UnitsId,0)
					                            ,dwQty/ISNULL(pu.Rate,1),ROUND(ISNULL(pp.{0},0)/(1+ISNULL(p.SaleDefaultRate,0)*0.01),2),ISNULL(pu.UnitsID,ISNULL(ux.UnitsID,0)),ISNULL(pu.Rate,1),1,ISNULL(p.SaleDefaultRate,0),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dwQty,2)-ROUND(ISNULL(pp.{0},0)/(1+ISNULL(p.SaleDefaultRate,0)*0.01)/ISNULL(pu.Rate,1)*dwQty,2),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dwQty,2)-ROUND(ISNULL(pp.{0},0)/(1+ISNULL(p.SaleDefaultRate,0)*0.01)/ISNULL(pu.Rate,1)*dwQty,2),{{3}}
					                            ,ROUND(ISNULL(pp.{0},0)/(1+ISNULL(p.SaleDefaultRate,0)*0.01)/ISNULL(pu.Rate,1),2),ROUND(ISNULL(pp.{0},0)/(1+ISNULL(p.SaleDefaultRate,0)*0.01),2),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1),2),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1),2)
					                            ,ROUND(ISNULL(pp.{0},0)/(1+ISNULL(p.SaleDefaultRate,0)*0.01)/ISNULL(pu.Rate,1)*dwQty,2),ROUND(ISNULL(pp.{0},0)/(1+ISNULL(p.SaleDefaultRate,0)*0.01)/ISNULL(pu.Rate,1)*dwQty,2),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dwQty,2),ISNULL(pp.{0},0)/(1+ISNULL(p.SaleDefaultRate,0)*0.01)/ISNULL(pu.Rate,1),ROUND(ISNULL(pp.{0},0)/(1+ISNULL(p.SaleDefaultRate,0)*0.01),2),ROUND(ISNULL(pp.{0},0)/(1+ISNULL(p.SaleDefaultRate,0)*0.01)/ISNULL(pu.Rate,1),2)
					                            ,ROUND(ISNULL(pp.{0},0)/(1+ISNULL(p.SaleDefaultRate,0)*0.01),2),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1),2),ISNULL(pp.{0},0),ROUND(ISNULL(pp.{0},0)/(1+ISNULL(p.SaleDefaultRate,0)*0.01)/ISNULL(pu.Rate,1)*dwQty,2),ROUND(ISNULL(pp.{0},0)/(1+ISNULL(p.SaleDefaultRate,0)*0.01)/ISNULL(pu.Rate,1)*dwQty,2)
					                            ,ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dwQty,2),ItemType ,ND.ItemID,@PriceTypeName,IsGift,Remark{{6}} 
                             FROM (SELECT GoodsID,ItemID,ItemType,WhsPtID,UnitID,Remark,IsGift,SUM(d.Qty)Qty,SUM(dw.Qty)DWQty,
			                            RANK()OVER(PARTITION BY GoodsID,ItemID,ItemType,UnitID,Remark,IsGift ORDER BY WhsPtID)RID FROM  dbo.Plu_EShopOrderDetail d 
	                            INNER JOIN dbo.Plu_EShopOrderDetail_WhsPt dw ON d.DID=dw.DID 
	                              WHERE BillID IN ({{0}}) 
	                            GROUP BY GoodsID,ItemID,ItemType,WhsPtID,UnitID,Remark,IsGift) ND
                            LEFT JOIN dbo.ptype p ON ND.GoodsID=p.Pid
                            LEFT JOIN dbo.PType_Units_Ext ux ON p.typeId=ux.PtypeID AND IsDefaultUnit=1
                            LEFT JOIN dbo.PType_Units_Ext pu ON p.TypeID=pu.PtypeID AND ND.UnitID=pu.UnitsID
                            LEFT JOIN PType_Price pp ON p.TypeID=pp.PtypeID AND pp.UnitID=ISNULL(pu.UnitsID,ISNULL(ux.UnitsID,0)){1}
                            {{4}}
                        ", (PriceType)priceType, giftNoPrice ? " AND ND.IsGift=0" : string.Empty);
            }
            // Returns the same text the ref parameter now holds.
            return sql;
        }

        /// <summary>
        /// 汇总模式直接使用网店价格
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="espriceHasTax"></param>
        /// <param name="taxType"></param>
        /// <param name="taxRate"></param>
        /// <returns></returns>
        private string GetEShopCombineSql(ref string sql, int espriceHasTax, int taxType, int taxRate)
        {
            // Merged insert using the shop's own prices. ND keeps Price in the grouping key, so
            // lines at different prices stay separate, and it apportions each line's Total to its
            // cargo split. Example: a line of qty 4 and Total 40 split 3 and 1 gives 30.00 and
            // 10.00. Price fills base-unit columns; Price times unit rate fills unit columns.
            // Braces stay single because nothing is formatted here.
            if (espriceHasTax == 0)
            {
                sql += @"INSERT  INTO {1}( BillNumberId,Stypeid,KTypeID,CargoID,PtypeId,Qty,SalePrice,UnitID,MQty,MSalePrice,MUnitID,MUnitRate,discount,Tax
					         ,DiscountPrice,MDiscountPrice,TaxPrice,MTaxPrice,SaleTotal,total,TaxTotal,NSalePrice,CurMSalePrice,NDiscountPrice,{2}
					         ,CurMDiscountPrice,NTaxPrice,CurMTaxPrice,NSaleTotal,NTotal,NTaxTotal,IsCombined ,ItemID,PriceSource,IsGift,comment{5})
                            SELECT @BillNumberId,@Stypeid,@WhsID,WhsPtID,ISNULL(p.typeId,''),DWQty,Price,ISNULL(ux.UnitsId,0),DWQty/ISNULL(pu.Rate,1),Price*ISNULL(pu.Rate,1),ISNULL(pu.UnitsID,ISNULL(ux.UnitsID,0)),ISNULL(pu.Rate,1),1,0
		                            ,Price,Price*ISNULL(pu.Rate,1),Price,Price*ISNULL(pu.Rate,1),Total,Total,Total,Price,Price*ISNULL(pu.Rate,1),Price,{3}
		                            ,Price*ISNULL(pu.Rate,1),Price,Price*ISNULL(pu.Rate,1),Total,Total,Total,ItemType ,ND.ItemID,@PriceTypeName,IsGift,Remark{6} 
                            FROM(SELECT GoodsID,ItemID,ItemType,WhsPtID,UnitID,Price,Remark,IsGift,SUM(d.Qty)Qty,SUM(dw.Qty)DWQty,ROUND(SUM(Total*dw.Qty/d.Qty),2)Total,
			                            RANK()OVER(PARTITION BY GoodsID,ItemID,ItemType,UnitID,Price,Remark,IsGift ORDER BY WhsPtID)RID FROM  dbo.Plu_EShopOrderDetail d 
	                            INNER JOIN dbo.Plu_EShopOrderDetail_WhsPt dw ON d.DID=dw.DID 
	                            WHERE BillID IN ({0})
	                            GROUP BY GoodsID,ItemID,ItemType,WhsPtID,UnitID,Price,Remark,IsGift) ND
                            LEFT JOIN dbo.ptype p ON ND.GoodsID=p.Pid
                            LEFT JOIN dbo.PType_Units_Ext ux ON p.TypeID=ux.PtypeID AND IsDefaultUnit=1
                            LEFT JOIN dbo.PType_Units_Ext pu ON p.TypeID=pu.PtypeID AND ND.UnitID=pu.UnitsID
                            {4}
                        ";
            }
            else if (espriceHasTax == 1 && taxType == 0)
            {//含税单价
                // Shop price taken as gross at the global rate. The net price is
                // ROUND(Price/(1+@TaxRate*0.01),2), and the net total comes from the rounded gross
                // total. Example: gross total 113.00 at 13 gives Total 100.00 and TaxMoney 13.00.
                sql += @"INSERT  INTO {1}( BillNumberId,Stypeid,KTypeID,CargoID,PtypeId,Qty,SalePrice,UnitID,MQty,MSalePrice,MUnitID,MUnitRate,discount,Tax,TaxMoney,NTaxMoney
					         ,DiscountPrice,MDiscountPrice,TaxPrice,MTaxPrice,SaleTotal,total,TaxTotal,NSalePrice,CurMSalePrice,NDiscountPrice,{2}
					         ,CurMDiscountPrice,NTaxPrice,CurMTaxPrice,NSaleTotal,NTotal,NTaxTotal,IsCombined ,ItemID,PriceSource,IsGift,comment{5})
                            SELECT @BillNumberId,@Stypeid,@WhsID,WhsPtID,ISNULL(p.typeId,''),DWQty,Price,ISNULL(ux.UnitsId,0),DWQty/ISNULL(pu.Rate,1),Price*ISNULL(pu.Rate,1),ISNULL(pu.UnitsID,ISNULL(ux.UnitsID,0)),ISNULL(pu.Rate,1),1,@TaxRate,TaxTotal-Total,TaxTotal-Total
		                            ,Price,Price*ISNULL(pu.Rate,1),TaxPrice,TaxPrice*ISNULL(pu.Rate,1),Total,Total,TaxTotal,Price,Price*ISNULL(pu.Rate,1),Price,{3}
		                            ,Price*ISNULL(pu.Rate,1),TaxPrice,TaxPrice*ISNULL(pu.Rate,1),Total,Total,TaxTotal,ItemType ,ND.ItemID,@PriceTypeName,IsGift,Remark{6}
                            FROM(SELECT GoodsID,ItemID,ItemType,WhsPtID,UnitID,Price TaxPrice,ROUND(Price/(1+@TaxRate*0.01),2)Price,Remark,IsGift,SUM(d.Qty)Qty,SUM(dw.Qty)DWQty,ROUND(SUM(Total*dw.Qty/d.Qty),2)TaxTotal,ROUND(ROUND(SUM(Total*dw.Qty/d.Qty),2)/(1+@TaxRate*0.01),2)Total,
			                            RANK()OVER(PARTITION BY GoodsID,ItemID,ItemType,UnitID,Price,Remark,IsGift ORDER BY WhsPtID)RID FROM  dbo.Plu_EShopOrderDetail d 
	                            INNER JOIN dbo.Plu_EShopOrderDetail_WhsPt dw ON d.DID=dw.DID 
	                            WHERE BillID IN ({0})
	                            GROUP BY GoodsID,ItemID,ItemType,WhsPtID,UnitID,Price,Remark,IsGift) ND
                            LEFT JOIN dbo.ptype p ON ND.GoodsID=p.Pid
                            LEFT JOIN dbo.PType_Units_Ext ux ON p.TypeID=ux.PtypeID AND IsDefaultUnit=1
                            LEFT JOIN dbo.PType_Units_Ext pu ON p.TypeID=pu.PtypeID AND ND.UnitID=pu.UnitsID
                            {4}
                        ";
            }
            else if (espriceHasTax == 1 && taxType == 1)
            {
                // Per-product rates. The inner query joins ptype and groups by SaleDefaultRate so
                // each group divides by its own rate.
                sql += @"INSERT  INTO {1}( BillNumberId,Stypeid,KTypeID,CargoID,PtypeId,Qty,SalePrice,UnitID,MQty,MSalePrice,MUnitID,MUnitRate,discount,Tax,TaxMoney,NTaxMoney
					         ,DiscountPrice,MDiscountPrice,TaxPrice,MTaxPrice,SaleTotal,total,TaxTotal,NSalePrice,CurMSalePrice,NDiscountPrice,{2}
					         ,CurMDiscountPrice,NTaxPrice,CurMTaxPrice,NSaleTotal,NTotal,NTaxTotal,IsCombined ,ItemID,PriceSource,IsGift,comment{5})
                            SELECT @BillNumberId,@Stypeid,@WhsID,WhsPtID,ISNULL(p.typeId,''),DWQty,Price,ISNULL(ux.UnitsId,0),DWQty/ISNULL(pu.Rate,1),Price*ISNULL(pu.Rate,1),ISNULL(pu.UnitsID,ISNULL(ux.UnitsID,0)),ISNULL(pu.Rate,1),1,ISNULL(p.SaleDefaultRate,0),TaxTotal-Total,TaxTotal-Total
		                            ,Price,Price*ISNULL(pu.Rate,1),TaxPrice,TaxPrice*ISNULL(pu.Rate,1),Total,Total,TaxTotal,Price,Price*ISNULL(pu.Rate,1),Price,{3}
		                            ,Price*ISNULL(pu.Rate,1),TaxPrice,TaxPrice*ISNULL(pu.Rate,1),Total,Total,TaxTotal,ItemType ,ND.ItemID,@PriceTypeName,IsGift,Remark{6} 
                            FROM(SELECT GoodsID,ItemID,ItemType,WhsPtID,UnitID,Price TaxPrice,ROUND(Price/(1+ISNULL(p.SaleDefaultRate,0)*0.01),2)Price,Remark,IsGift,SUM(d.Qty)Qty,SUM(dw.Qty)DWQty,ROUND(SUM(Total*dw.Qty/d.Qty),2)TaxTotal,ROUND(ROUND(SUM(Total*dw.Qty/d.Qty),2)/(1+ISNULL(p.SaleDefaultRate,0)*0.01),2)Total,
			                            RANK()OVER(PARTITION BY GoodsID,ItemID,ItemType,UnitID,Price,Remark,IsGift ORDER BY WhsPtID)RID FROM  dbo.Plu_EShopOrderDetail d 
	                            INNER JOIN dbo.Plu_EShopOrderDetail_WhsPt dw ON d.DID=dw.DID 
                                LEFT JOIN dbo.ptype p ON d.GoodsID=p.Pid
	                            WHERE BillID IN ({0})
	                            GROUP BY GoodsID,ItemID,ItemType,WhsPtID,UnitID,Price,Remark,IsGift,p.SaleDefaultRate) ND
                            LEFT JOIN dbo.ptype p ON ND.GoodsID=p.Pid
                            LEFT JOIN dbo.PType_Units_Ext ux ON p.TypeID=ux.PtypeID AND IsDefaultUnit=1
                            LEFT JOIN dbo.PType_Units_Ext pu ON p.TypeID=pu.PtypeID AND ND.UnitID=pu.UnitsID
                            {4}
                        ";
            }
            // Same text as the ref parameter.
            return sql;
        }

        /// <summary>
        /// 单张模式按价格类型取价
        /// </summary>
        /// <param name="priceType"></param>
        /// <param name="sql"></param>
        /// <param name="giftNoPrice"></param>
        /// <returns></returns>
        private string GetPreOneSql(int espriceHasTax, int taxType, int taxRate, int priceType, int taxPre, ref string sql,bool giftNoPrice = false)
        {
            // Single-order insert from PType_Price: one row per detail line and cargo split of
            // @BillID. It offers the same four tax variants as the merged form, with the gift
            // filter on the price join. dw.RID ranks splits by WhsPtID within each line for the
            // serial expression.
            if (espriceHasTax == 0)
            {
                // Tax-free variant; quantity and totals use each split's dw.Qty, so a line split 3
                // and 1 yields two rows priced alike.
                sql += string.Format(@"INSERT  INTO {{1}}( BillNumberId,Stypeid,KTypeID,CargoID,PtypeId,Qty,SalePrice,UnitID
					                            ,MQty,MSalePrice,MUnitID,MUnitRate,discount,Tax,{{2}}
					                            ,DiscountPrice,MDiscountPrice,TaxPrice,MTaxPrice
					                            ,SaleTotal,total,TaxTotal,NSalePrice,CurMSalePrice,NDiscountPrice
					                            ,CurMDiscountPrice,NTaxPrice,CurMTaxPrice,NSaleTotal,NTotal
					                            ,NTaxTotal,IsCombined ,ItemID,PriceSource,IsGift,comment{{5}})
                            SELECT @BillNumberId,@Stypeid,@WhsID,dw.WhsPtID,ISNULL(p.typeId,''),dw.Qty,ISNULL(pp.{0},0)/ISNULL(pu.Rate,1),ISNULL(ux.UnitsId,0)
					            ,dw.Qty/ISNULL(pu.Rate,1),ISNULL(pp.{0},0),ISNULL(pu.UnitsID,ISNULL(ux.UnitsID,0)),ISNULL(pu.Rate,1),1,0,{{3}}
					            ,ISNULL(pp.{0},0)/ISNULL(pu.Rate,1),ISNULL(pp.{0},0),ISNULL(pp.{0},0)/ISNULL(pu.Rate,1),ISNULL(pp.{0},0)
					            ,ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dw.Qty,2),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dw.Qty,2),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dw.Qty,2),ISNULL(pp.{0},0)/ISNULL(pu.Rate,1),ISNULL(pp.{0},0),ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)
					            ,ISNULL(pp.{0},0),ISNULL(pp.{0},0)/ISNULL(pu.Rate,1),ISNULL(pp.{0},0),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dw.Qty,2),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dw.Qty,2)
					            ,ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dw.Qty,2),ItemType ,d.ItemID,@PriceTypeName,IsGift,Remark{{6}}
                            FROM dbo.Plu_EShopOrderDetail d
                            LEFT JOIN dbo.ptype p ON d.GoodsID=p.Pid
                            LEFT JOIN dbo.PType_Units_Ext ux ON p.typeId=ux.PtypeID AND IsDefaultUnit=1
                            LEFT JOIN dbo.PType_Units_Ext pu ON p.TypeID=pu.PtypeID AND d.UnitID=pu.UnitsID
                            LEFT JOIN PType_Price pp ON p.TypeID=pp.PtypeID AND pp.UnitID=ISNULL(pu.UnitsID,ISNULL(ux.UnitsID,0)) {1}
                            INNER JOIN(SELECT dw.*,RANK()OVER(PARTITION BY dw.DID ORDER BY WhsPtID)RID FROM dbo.Plu_EShopOrderDetail_WhsPt dw
                                        INNER JOIN dbo.Plu_EShopOrderDetail d ON dw.DID=d.DID WHERE d.BillID=@BillID)dw ON dw.DID = d.DID
                            {{4}}
                            WHERE BillID =@BillID
                        ", (PriceType)priceType, giftNoPrice ? " AND d.IsGift=0" : string.Empty);
            }
            else if (espriceHasTax == 1 && taxType == 0 && taxPre == 0)
            {//零售含税
                // Global rate added on top of the net list price, computed on each split's
                // quantity.
                sql += string.Format(@"INSERT  INTO {{1}}( BillNumberId,Stypeid,KTypeID,CargoID,PtypeId,Qty,SalePrice,UnitID
					                            ,MQty,MSalePrice,MUnitID,MUnitRate,discount,Tax,TaxMoney,NTaxMoney,{{2}}
					                            ,DiscountPrice,MDiscountPrice,TaxPrice,MTaxPrice
					                            ,SaleTotal,total,TaxTotal,NSalePrice,CurMSalePrice,NDiscountPrice
					                            ,CurMDiscountPrice,NTaxPrice,CurMTaxPrice,NSaleTotal,NTotal
					                            ,NTaxTotal,IsCombined ,ItemID,PriceSource,IsGift,comment{{5}})
                            SELECT @BillNumberId,@Stypeid,@WhsID,dw.WhsPtID,ISNULL(p.typeId,''),dw.Qty,ISNULL(pp.{0},0)/ISNULL(pu.Rate,1),ISNULL(ux.UnitsId,0)
					            ,dw.Qty/ISNULL(pu.Rate,1),ISNULL(pp.{0},0),ISNULL(pu.UnitsID,ISNULL(ux.UnitsID,0)),ISNULL(pu.Rate,1),1,@TaxRate,ROUND(ISNULL(pp.{0},0)*(1+@TaxRate*0.01)/ISNULL(pu.Rate,1)*dw.Qty,2)-ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dw.Qty,2),ROUND(ISNULL(pp.{0},0)*(1+@TaxRate*0.01)/ISNULL(pu.Rate,1)*dw.Qty,2)-ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dw.Qty,2),{{3}}
					            ,ISNULL(pp.{0},0)/ISNULL(pu.Rate,1),ISNULL(pp.{0},0),ROUND(ISNULL(pp.{0},0)*(1+@TaxRate*0.01)/ISNULL(pu.Rate,1),2),ROUND(ISNULL(pp.{0},0)*(1+@TaxRate*0.01)/ISNULL(pu.Rate,1),2)
					            ,ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dw.Qty,2),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dw.Qty,2),ROUND(ISNULL(pp.{0},0)*(1+@TaxRate*0.01)/ISNULL(pu.Rate,1)*dw.Qty,2),ISNULL(pp.{0},0)/ISNULL(pu.Rate,1),ISNULL(pp.{0},0),ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)
					            ,ISNULL(pp.{0},0),ROUND(ISNULL(pp.{0},0)*(1+@TaxRate*0.01)/ISNULL(pu.Rate,1),2),ROUND(ISNULL(pp.{0},0)*(1+@TaxRate*0.01),2),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dw.Qty,2),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dw.Qty,2)
					            ,ROUND(ISNULL(pp.{0},0)*(1+@TaxRate*0.01)/ISNULL(pu.Rate,1)*dw.Qty,2),ItemType ,d.ItemID,@PriceTypeName,IsGift,Remark{{6}}
                            FROM dbo.Plu_EShopOrderDetail d
                            LEFT JOIN dbo.ptype p ON d.GoodsID=p.Pid
                            LEFT JOIN dbo.PType_Units_Ext ux ON p.typeId=ux.PtypeID AND IsDefaultUnit=1
                            LEFT JOIN dbo.PType_Units_Ext pu ON p.TypeID=pu.PtypeID AND d.UnitID=pu.UnitsID
                            LEFT JOIN PType_Price pp ON p.TypeID=pp.PtypeID AND pp.UnitID=ISNULL(pu.UnitsID,ISNULL(ux.UnitsID,0)){1}
                            INNER JOIN(SELECT dw.*,RANK()OVER(PARTITION BY dw.DID ORDER BY WhsPtID)RID FROM dbo.Plu_EShopOrderDetail_WhsPt dw
                                        INNER JOIN dbo.Plu_EShopOrderDetail d ON dw.DID=d.DID WHERE d.BillID=@BillID)dw ON dw.DID = d.DID
                            {{4}}
                            WHERE BillID =@BillID
                        ", (PriceType)priceType, giftNoPrice ? " AND d.IsGift=0" : string.Empty);
            }
            else if (espriceHasTax == 1 && taxType == 1 && taxPre == 0)
            {//零售不含税
                // Per-product rate added on top of the net list price.
                sql += string.Format(@"INSERT  INTO {{1}}( BillNumberId,Stypeid,KTypeID,CargoID,PtypeId,Qty,SalePrice,UnitID
					                            ,MQty,MSalePrice,MUnitID,MUnitRate,discount,Tax,TaxMoney,NTaxMoney,{{2}}
					                            ,DiscountPrice,MDiscountPrice,TaxPrice,MTaxPrice
					                            ,SaleTotal,total,TaxTotal,NSalePrice,CurMSalePrice,NDiscountPrice
					                            ,CurMDiscountPrice,NTaxPrice,CurMTaxPrice,NSaleTotal,NTotal
					                            ,NTaxTotal,IsCombined ,ItemID,PriceSource,IsGift,comment{{5}})
                            SELECT @BillNumberId,@Stypeid,@WhsID,dw.WhsPtID,ISNULL(p.typeId,''),dw.Qty,ISNULL(pp.{0},0)/ISNULL(pu.Rate,1),ISNULL(ux.UnitsId,0)
					            ,dw.Qty/ISNULL(pu.Rate,1),ISNULL(pp.{0},0),ISNULL(pu.UnitsID,ISNULL(ux.UnitsID,0)),ISNULL(pu.Rate,1),1,ISNULL(p.SaleDefaultRate,0),ROUND(ISNULL(pp.{0},0)*(1+ISNULL(p.SaleDefaultRate,0)*0.01)/ISNULL(pu.Rate,1)*dw.Qty,2)-ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dw.Qty,2),ROUND(ISNULL(pp.{0},0)*(1+ISNULL(p.SaleDefaultRate,0)*0.01)/ISNULL(pu.Rate,1)*dw.Qty,2)-ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dw.Qty,2),{{3}}
					            ,ISNULL(pp.{0},0)/ISNULL(pu.Rate,1),ISNULL(pp.{0},0),ROUND(ISNULL(pp.{0},0)*(1+ISNULL(p.SaleDefaultRate,0)*0.01)/ISNULL(pu.Rate,1),2),ROUND(ISNULL(pp.{0},0)*(1+ISNULL(p.SaleDefaultRate,0)*0.01)/ISNULL(pu.Rate,1),2)
					            ,ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dw.Qty,2),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dw.Qty,2),ROUND(ISNULL(pp.{0},0)*(1+ISNULL(p.SaleDefaultRate,0)*0.01)/ISNULL(pu.Rate,1)*dw.Qty,2),ISNULL(pp.{0},0)/ISNULL(pu.Rate,1),ISNULL(pp.{0},0),ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)
					            ,ISNULL(pp.{0},0),ROUND(ISNULL(pp.{0},0)*(1+ISNULL(p.SaleDefaultRate,0)*0.01)/ISNULL(pu.Rate,1),2),ROUND(ISNULL(pp.{0},0)*(1+ISNULL(p.SaleDefaultRate,0)*0.01),2),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dw.Qty,2),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dw.Qty,2)
					            ,ROUND(ISNULL(pp.{0},0)*(1+ISNULL(p.SaleDefaultRate,0)*0.01)/ISNULL(pu.Rate,1)*dw.Qty,2),ItemType ,d.ItemID,@PriceTypeName,IsGift,Remark{{6}}
                            FROM dbo.Plu_EShopOrderDetail d
                            LEFT JOIN dbo.ptype p ON d.GoodsID=p.Pid
                            LEFT JOIN dbo.PType_Units_Ext ux ON p.typeId=ux.PtypeID AND IsDefaultUnit=1
                            LEFT JOIN dbo.PType_Units_Ext pu ON p.TypeID=pu.PtypeID AND d.UnitID=pu.UnitsID
                            LEFT JOIN PType_Price pp ON p.TypeID=pp.PtypeID AND pp.UnitID=ISNULL(pu.UnitsID,ISNULL(ux.UnitsID,0)){1}
                            INNER JOIN(SELECT dw.*,RANK()OVER(PARTITION BY dw.DID ORDER BY WhsPtID)RID FROM dbo.Plu_EShopOrderDetail_WhsPt dw
                                        INNER JOIN dbo.Plu_EShopOrderDetail d ON dw.DID=d.DID WHERE d.BillID=@BillID)dw ON dw.DID = d.DID
                            {{4}}
                            WHERE BillID =@BillID
                        ", (PriceType)priceType, giftNoPrice ? " AND d.IsGift=0" : string.Empty);
            }
            else if (espriceHasTax == 1 && taxType == 0 && taxPre == 1)
            {//批发含税
                // List price treated as gross and divided by the global rate; the gross total uses
                // the list price directly.
                sql += string.Format(@"INSERT  INTO {{1}}( BillNumberId,Stypeid,KTypeID,CargoID,PtypeId,Qty,SalePrice,UnitID
					                            ,MQty,MSalePrice,MUnitID,MUnitRate,discount,Tax,TaxMoney,NTaxMoney,{{2}}
					                            ,DiscountPrice,MDiscountPrice,TaxPrice,MTaxPrice
					                            ,SaleTotal,total,TaxTotal,NSalePrice,CurMSalePrice,NDiscountPrice
					                            ,CurMDiscountPrice,NTaxPrice,CurMTaxPrice,NSaleTotal,NTotal
					                            ,NTaxTotal,IsCombined ,ItemID,PriceSource,IsGift,comment{{5}})
                            SELECT @BillNumberId,@Stypeid,@WhsID,dw.WhsPtID,ISNULL(p.typeId,''),dw.Qty,ROUND(ISNULL(pp.{0},0)/(1+@TaxRate*0.01)/ISNULL(pu.Rate,1),2),ISNULL(ux.UnitsId,0)
					            ,dw.Qty/ISNULL(pu.Rate,1),ROUND(ISNULL(pp.{0},0)/(1+@TaxRate*0.01),2),ISNULL(pu.UnitsID,ISNULL(ux.UnitsID,0)),ISNULL(pu.Rate,1),1,@TaxRate,ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dw.Qty,2)-ROUND(ISNULL(pp.{0},0)/(1+@TaxRate*0.01)/ISNULL(pu.Rate,1)*dw.Qty,2),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dw.Qty,2)-ROUND(ISNULL(pp.{0},0)/(1+@TaxRate*0.01)/ISNULL(pu.Rate,1)*dw.Qty,2),{{3}}
					            ,ROUND(ISNULL(pp.{0},0)/(1+@TaxRate*0.01)/ISNULL(pu.Rate,1),2),ROUND(ISNULL(pp.{0},0)/(1+@TaxRate*0.01),2),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1),2),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1),2)
					            ,ROUND(ISNULL(pp.{0},0)/(1+@TaxRate*0.01)/ISNULL(pu.Rate,1)*dw.Qty,2),ROUND(ISNULL(pp.{0},0)/(1+@TaxRate*0.01)/ISNULL(pu.Rate,1)*dw.Qty,2),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dw.Qty,2),ISNULL(pp.{0},0)/(1+@TaxRate*0.01)/ISNULL(pu.Rate,1),ROUND(ISNULL(pp.{0},0)/(1+@TaxRate*0.01),2),ROUND(ISNULL(pp.{0},0)/(1+@TaxRate*0.01)/ISNULL(pu.Rate,1),2)
					            ,ROUND(ISNULL(pp.{0},0)/(1+@TaxRate*0.01),2),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1),2),ISNULL(pp.{0},0),ROUND(ISNULL(pp.{0},0)/(1+@TaxRate*0.01)/ISNULL(pu.Rate,1)*dw.Qty,2),ROUND(ISNULL(pp.{0},0)/(1+@TaxRate*0.01)/ISNULL(pu.Rate,1)*dw.Qty,2)
					            ,ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dw.Qty,2),ItemType ,d.ItemID,@PriceTypeName,IsGift,Remark{{6}}
                            FROM dbo.Plu_EShopOrderDetail d
                            LEFT JOIN dbo.ptype p ON d.GoodsID=p.Pid
                            LEFT JOIN dbo.PType_Units_Ext ux ON p.typeId=ux.PtypeID AND IsDefaultUnit=1
                            LEFT JOIN dbo.PType_Units_Ext pu ON p.TypeID=pu.PtypeID AND d.UnitID=pu.UnitsID
                            LEFT JOIN PType_Price pp ON p.TypeID=pp.PtypeID AND pp.UnitID=ISNULL(pu.UnitsID,ISNULL(ux.UnitsID,0)){1}
                            INNER JOIN(SELECT dw.*,RANK()OVER(PARTITION BY dw.DID ORDER BY WhsPtID)RID FROM dbo.Plu_EShopOrderDetail_WhsPt dw
                                        INNER JOIN dbo.Plu_EShopOrderDetail d ON dw.DID=d.DID WHERE d.BillID=@BillID)dw ON dw.DID = d.DID
                            {{4}}
                            WHERE BillID =@BillID
                        ", (PriceType)priceType, giftNoPrice ? " AND d.IsGift=0" : string.Empty);
            }
            else if (espriceHasTax == 1 && taxType == 1 && taxPre == 1)
            {//批发不含税
                // List price treated as gross and divided by each product's SaleDefaultRate.
                sql += string.Format(@"INSERT  INTO {{1}}( BillNumberId,Stypeid,KTypeID,CargoID,PtypeId,Qty,SalePrice,UnitID
					                            ,MQty,MSalePrice,MUnitID,MUnitRate,discount,Tax,TaxMoney,NTaxMoney,{{2}}
					                            ,DiscountPrice,MDiscountPrice,TaxPrice,MTaxPrice
					                            ,SaleTotal,total,TaxTotal,NSalePrice,CurMSalePrice,NDiscountPrice
					                            ,CurMDiscountPrice,NTaxPrice,CurMTaxPrice,NSaleTotal,NTotal
					                            ,NTaxTotal,IsCombined ,ItemID,PriceSource,IsGift,comment{{5}})
                            SELECT @BillNumberId,@Stypeid,@WhsID,dw.WhsPtID,ISNULL(p.typeId,''),dw.Qty,ROUND(ISNULL(pp.{0},0)/(1+ISNULL(p.SaleDefaultRate,0)*0.01)/ISNULL(pu.Rate,1),2),ISNULL(ux.UnitsId,0)
					            ,dw.Qty/ISNULL(pu.Rate,1),ROUND(ISNULL(pp.{0},0)/(1+ISNULL(p.SaleDefaultRate,0)*0.01),2),ISNULL(pu.UnitsID,ISNULL(ux.UnitsID,0)),ISNULL(pu.Rate,1),1,ISNULL(p.SaleDefaultRate,0),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dw.Qty,2)-ROUND(ISNULL(pp.{0},0)/(1+ISNULL(p.SaleDefaultRate,0)*0.01)/ISNULL(pu.Rate,1)*dw.Qty,2),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dw.Qty,2)-ROUND(ISNULL(pp.{0},0)/(1+ISNULL(p.SaleDefaultRate,0)*0.01)/ISNULL(pu.Rate,1)*dw.Qty,2),{{3}}
					            ,ROUND(ISNULL(pp.{0},0)/(1+ISNULL(p.SaleDefaultRate,0)*0.01)/ISNULL(pu.Rate,1),2),ROUND(ISNULL(pp.{0},0)/(1+ISNULL(p.SaleDefaultRate,0)*0.01),2),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1),2),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1),2)
					            ,ROUND(ISNULL(pp.{0},0)/(1+ISNULL(p.SaleDefaultRate,0)*0.01)/ISNULL(pu.Rate,1)*dw.Qty,2),ROUND(ISNULL(pp.{0},0)/(1+ISNULL(p.SaleDefaultRate,0)*0.01)/ISNULL(pu.Rate,1)*dw.Qty,2),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dw.Qty,2),ISNULL(pp.{0},0)/(1+ISNULL(p.SaleDefaultRate,0)*0.01)/ISNULL(pu.Rate,1),ROUND(ISNULL(pp.{0},0)/(1+ISNULL(p.SaleDefaultRate,0)*0.01),2),ROUND(ISNULL(pp.{0},0)/(1+ISNULL(p.SaleDefaultRate,0)*0.01)/ISNULL(pu.Rate,1),2)
					            ,ROUND(ISNULL(pp.{0},0)/(1+ISNULL(p.SaleDefaultRate,0)*0.01),2),ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1),2),ISNULL(pp.{0},0),ROUND(ISNULL(pp.{0},0)/(1+ISNULL(p.SaleDefaultRate,0)*0.01)/ISNULL(pu.Rate,1)*dw.Qty,2),ROUND(ISNULL(pp.{0},0)/(1+ISNULL(p.SaleDefaultRate,0)*0.01)/ISNULL(pu.Rate,1)*dw.Qty,2)
					            ,ROUND(ISNULL(pp.{0},0)/ISNULL(pu.Rate,1)*dw.Qty,2),ItemType ,d.ItemID,@PriceTypeName,IsGift,Remark{{6}}
                            FROM dbo.Plu_EShopOrderDetail d
                            LEFT JOIN dbo.ptype p ON d.GoodsID=p.Pid
                            LEFT JOIN dbo.PType_Units_Ext ux ON p.typeId=ux.PtypeID AND IsDefaultUnit=1
                            LEFT JOIN dbo.PType_Units_Ext pu ON p.TypeID=pu.PtypeID AND d.UnitID=pu.UnitsID
                            LEFT JOIN PType_Price pp ON p.TypeID=pp.PtypeID AND pp.UnitID=ISNULL(pu.UnitsID,ISNULL(ux.UnitsID,0)){1}
                            INNER JOIN(SELECT dw.*,RANK()OVER(PARTITION BY dw.DID ORDER BY WhsPtID)RID FROM dbo.Plu_EShopOrderDetail_WhsPt dw
                                        INNER JOIN dbo.Plu_EShopOrderDetail d ON dw.DID=d.DID WHERE d.BillID=@BillID)dw ON dw.DID = d.DID
                            {{4}}
                            WHERE BillID =@BillID
                        ", (PriceType)priceType, giftNoPrice ? " AND d.IsGift=0" : string.Empty);
            }
            // Same text as the ref parameter.
            return sql;
        }

        /// <summary>
        /// 使用网店订单价位比价
        /// </summary>
        /// <param name="espriceHasTax"></param>
        /// <param name="taxType"></param>
        /// <param name="taxRate"></param>
        /// <returns></returns>
        private string GetEShopOneSql(ref string sql, int espriceHasTax, int taxType, int taxRate)
        {
            // Single-order insert with the shop's own prices. Each cargo split takes a share of
            // the line total, ROUND(Total*dw.Qty/d.Qty,2). Example: Total 40 over qty 4 split 3
            // and 1 gives 30.00 and 10.00.
            if (espriceHasTax == 0)
            {
                sql += @"INSERT  INTO {1}( BillNumberId,Stypeid,KTypeID,CargoID,PtypeId,Qty,SalePrice,UnitID,MQty,MSalePrice,MUnitID,MUnitRate,discount,Tax
					    ,DiscountPrice,MDiscountPrice,TaxPrice,MTaxPrice,SaleTotal,total,TaxTotal,NSalePrice,CurMSalePrice,NDiscountPrice,{2}
					    ,CurMDiscountPrice,NTaxPrice,CurMTaxPrice,NSaleTotal,NTotal,NTaxTotal,IsCombined ,ItemID,PriceSource,IsGift,comment{5})
                     SELECT @BillNumberId,@Stypeid,@WhsID,dw.WhsPtID,ISNULL(p.typeId,''),dw.Qty,Price,ISNULL(ux.UnitsId,0),dw.Qty/ISNULL(pu.Rate,1),Price*ISNULL(pu.Rate,1),ISNULL(pu.UnitsID,ISNULL(ux.UnitsID,0)),ISNULL(pu.Rate,1),1,0
                            ,Price,Price*ISNULL(pu.Rate,1),Price,Price*ISNULL(pu.Rate,1),ROUND(Total*dw.Qty/d.Qty,2),ROUND(Total*dw.Qty/d.Qty,2),ROUND(Total*dw.Qty/d.Qty,2),Price,Price*ISNULL(pu.Rate,1),Price,{3}
                            ,Price*ISNULL(pu.Rate,1),Price,Price*ISNULL(pu.Rate,1),ROUND(Total*dw.Qty/d.Qty,2),ROUND(Total*dw.Qty/d.Qty,2),ROUND(Total*dw.Qty/d.Qty,2),ItemType ,d.ItemID,@PriceTypeName,IsGift,Remark{6}
                    FROM dbo.Plu_EShopOrderDetail d
                    LEFT JOIN dbo.ptype p ON d.GoodsID=p.Pid
                    LEFT JOIN dbo.PType_Units_Ext ux ON p.TypeID=ux.PtypeID AND IsDefaultUnit=1
                    LEFT JOIN dbo.PType_Units_Ext pu ON p.TypeID=pu.PtypeID AND d.UnitID=pu.UnitsID
                    INNER JOIN(SELECT dw.*,RANK()OVER(PARTITION BY dw.DID ORDER BY WhsPtID)RID FROM dbo.Plu_EShopOrderDetail_WhsPt dw
                                        INNER JOIN dbo.Plu_EShopOrderDetail d ON dw.DID=d.DID WHERE d.BillID=@BillID)dw ON dw.DID = d.DID
                    {4}
                    WHERE BillID=@BillID
                        ";
            }
            else if (espriceHasTax == 1 && taxType == 0)
            {//含税单价
                // Gross shop price at the global rate; the net price is ROUND(Price/(1+rate%),2),
                // e.g. 11.30 at 13 gives 10.00. MSalePrice rounds after multiplying by the unit
                // rate; MDiscountPrice multiplies the already rounded net price.
                sql += @"INSERT  INTO {1}( BillNumberId,Stypeid,KTypeID,CargoID,PtypeId,Qty,SalePrice,UnitID,MQty,MSalePrice,MUnitID,MUnitRate,discount,Tax,TaxMoney,NTaxMoney
					    ,DiscountPrice,MDiscountPrice,TaxPrice,MTaxPrice,SaleTotal,total,TaxTotal,NSalePrice,CurMSalePrice,NDiscountPrice,{2}
					    ,CurMDiscountPrice,NTaxPrice,CurMTaxPrice,NSaleTotal,NTotal,NTaxTotal,IsCombined ,ItemID,PriceSource ,IsGift,comment{5})
                     SELECT @BillNumberId,@Stypeid,@WhsID,dw.WhsPtID,ISNULL(p.typeId,''),dw.Qty,ROUND(Price/(1+@TaxRate*0.01),2),ISNULL(ux.UnitsId,0),dw.Qty/ISNULL(pu.Rate,1),ROUND(Price/(1+@TaxRate*0.01)*ISNULL(pu.Rate,1),2),ISNULL(pu.UnitsID,ISNULL(ux.UnitsID,0)),ISNULL(pu.Rate,1),1,@TaxRate,ROUND(Total*dw.Qty/d.Qty,2)-ROUND(ROUND(Total*dw.Qty/d.Qty,2)/(1+@TaxRate*0.01),2),ROUND(Total*dw.Qty/d.Qty,2)-ROUND(ROUND(Total*dw.Qty/d.Qty,2)/(1+@TaxRate*0.01),2)
                            ,ROUND(Price/(1+@TaxRate*0.01),2),ROUND(Price/(1+@TaxRate*0.01),2)*ISNULL(pu.Rate,1),Price,Price*ISNULL(pu.Rate,1),ROUND(ROUND(Total*dw.Qty/d.Qty,2)/(1+@TaxRate*0.01),2),ROUND(ROUND(Total*dw.Qty/d.Qty,2)/(1+@TaxRate*0.01),2),ROUND(Total*dw.Qty/d.Qty,2),ROUND(Price/(1+@TaxRate*0.01),2),ROUND(Price/(1+@TaxRate*0.01),2)*ISNULL(pu.Rate,1),ROUND(Price/(1+@TaxRate*0.01),2),{3}
                            ,ROUND(Price/(1+@TaxRate*0.01),2)*ISNULL(pu.Rate,1),Price,Price*ISNULL(pu.Rate,1),ROUND(ROUND(Total*dw.Qty/d.Qty,2)/(1+@TaxRate*0.01),2),ROUND(ROUND(Total*dw.Qty/d.Qty,2)/(1+@TaxRate*0.01),2),ROUND(Total*dw.Qty/d.Qty,2),ItemType ,d.ItemID,@PriceTypeName ,IsGift,Remark{6}
                    FROM dbo.Plu_EShopOrderDetail d
                    LEFT JOIN dbo.ptype p ON d.GoodsID=p.Pid
                    LEFT JOIN dbo.PType_Units_Ext ux ON p.TypeID=ux.PtypeID AND IsDefaultUnit=1
                    LEFT JOIN dbo.PType_Units_Ext pu ON p.TypeID=pu.PtypeID AND d.UnitID=pu.UnitsID
                    INNER JOIN(SELECT dw.*,RANK()OVER(PARTITION BY dw.DID ORDER BY WhsPtID)RID FROM dbo.Plu_EShopOrderDetail_WhsPt dw
                                        INNER JOIN dbo.Plu_EShopOrderDetail d ON dw.DID=d.DID WHERE d.BillID=@BillID)dw ON dw.DID = d.DID
                    {4}
                    WHERE BillID=@BillID
                        ";
            }
            else if (espriceHasTax == 1 && taxType == 1)
            {
                // Same as above with each product's SaleDefaultRate, 0 when the product has none.
                sql += @"INSERT  INTO {1}( BillNumberId,Stypeid,KTypeID,CargoID,PtypeId,Qty,SalePrice,UnitID,MQty,MSalePrice,MUnitID,MUnitRate,discount,Tax,TaxMoney,NTaxMoney
					    ,DiscountPrice,MDiscountPrice,TaxPrice,MTaxPrice,SaleTotal,total,TaxTotal,NSalePrice,CurMSalePrice,NDiscountPrice,{2}
					    ,CurMDiscountPrice,NTaxPrice,CurMTaxPrice,NSaleTotal,NTotal,NTaxTotal,IsCombined ,ItemID,PriceSource,IsGift,comment{5})
                     SELECT @BillNumberId,@Stypeid,@WhsID,dw.WhsPtID,ISNULL(p.typeId,''),dw.Qty,ROUND(Price/(1+ISNULL(p.SaleDefaultRate,0)*0.01),2),ISNULL(ux.UnitsId,0),dw.Qty/ISNULL(pu.Rate,1),ROUND(Price/(1+ISNULL(p.SaleDefaultRate,0)*0.01)*ISNULL(pu.Rate,1),2),ISNULL(pu.UnitsID,ISNULL(ux.UnitsID,0)),ISNULL(pu.Rate,1),1,ISNULL(p.SaleDefaultRate,0),ROUND(Total*dw.Qty/d.Qty,2)-ROUND(ROUND(Total*dw.Qty/d.Qty,2)/(1+ISNULL(p.SaleDefaultRate,0)*0.01),2),ROUND(Total*dw.Qty/d.Qty,2)-ROUND(ROUND(Total*dw.Qty/d.Qty,2)/(1+ISNULL(p.SaleDefaultRate,0)*0.01),2)
                            ,ROUND(Price/(1+ISNULL(p.SaleDefaultRate,0)*0.01),2),ROUND(Price/(1+ISNULL(p.SaleDefaultRate,0)*0.01),2)*ISNULL(pu.Rate,1),Price,Price*ISNULL(pu.Rate,1),ROUND(ROUND(Total*dw.Qty/d.Qty,2)/(1+ISNULL(p.SaleDefaultRate,0)*0.01),2),ROUND(ROUND(Total*dw.Qty/d.Qty,2)/(1+ISNULL(p.SaleDefaultRate,0)*0.01),2),ROUND(Total*dw.Qty/d.Qty,2),ROUND(Price/(1+ISNULL(p.SaleDefaultRate,0)*0.01),2),ROUND(Price/(1+ISNULL(p.SaleDefaultRate,0)*0.01),2)*ISNULL(pu.Rate,1),ROUND(Price/(1+ISNULL(p.SaleDefaultRate,0)*0.01),2),{3}
                            ,ROUND(Price/(1+ISNULL(p.SaleDefaultRate,0)*0.01),2)*ISNULL(pu.Rate,1),Price,Price*ISNULL(pu.Rate,1),ROUND(ROUND(Total*dw.Qty/d.Qty,2)/(1+ISNULL(p.SaleDefaultRate,0)*0.01),2),ROUND(ROUND(Total*dw.Qty/d.Qty,2)/(1+ISNULL(p.SaleDefaultRate,0)*0.01),2),ROUND(Total*dw.Qty/d.Qty,2),ItemType ,d.ItemID,@PriceTypeName,IsGift,Remark{6}
                    FROM dbo.Plu_EShopOrderDetail d
                    LEFT JOIN dbo.ptype p ON d.GoodsID=p.Pid
                    LEFT JOIN dbo.PType_Units_Ext ux ON p.TypeID=ux.PtypeID AND IsDefaultUnit=1
                    LEFT JOIN dbo.PType_Units_Ext pu ON p.TypeID=pu.PtypeID AND d.UnitID=pu.UnitsID
                    INNER JOIN(SELECT dw.*,RANK()OVER(PARTITION BY dw.DID ORDER BY WhsPtID)RID FROM dbo.Plu_EShopOrderDetail_WhsPt dw
                                        INNER JOIN dbo.Plu_EShopOrderDetail d ON dw.DID=d.DID WHERE d.BillID=@BillID)dw ON dw.DID = d.DID
                    {4}
                    WHERE BillID=@BillID
                        ";
            }
            // Same text as the ref parameter.
            return sql;
        }

        /// <summary>
        /// 按批次拆分明细
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <param name="tableName"></param>
        /// <param name="batchOrderBy"></param>
        private void SplitByBatch(long billNumberID, string tableName, string batchOrderBy)
        {
            // First every line is stamped with its first-ranked batch by batchOrderBy. If no line
            // asks for more than its stamped batch holds while another batch with stock exists,
            // the batch returns. Otherwise those lines are collected and a cursor walks each one
            // with every batch holding stock. The first batch shrinks the line to that batch's
            // quantity, with prorated totals and serials. Each later batch inserts a copy taking
            // the smaller of its quantity and the remainder; the last one takes whatever quantity
            // and tax total remain.
            string sql = @"
            UPDATE " + tableName + @" SET GoodsCostPrice=a.GoodsCostPrice,GoodsNumber=a.GoodsNumber
	                    ,ProduceDate=a.ProduceDate,ValidDate=a.ValidDate
                    FROM
                    (SELECT b.ID,ISNULL(gs.GoodsCostPrice,-1)GoodsCostPrice,ISNULL(gs.GoodsNumber,'')GoodsNumber
                    ,ISNULL(gs.ProduceDate,'')ProduceDate,ISNULL(gs.ValidDate,'') ValidDate
                    ,RANK()OVER(PARTITION BY GS.PTypeID,GS.ItemID,GS.CargoID ORDER BY " + batchOrderBy + @")BRID
                    FROM  " + tableName + @" b INNER JOIN dbo.GOODSSTOCKS_QTY gs 
			                    ON gs.PTypeID=b.PtypeId AND gs.ItemID=b.ItemID  AND gs.CargoID=b.CargoID
			                    WHERE BillNumberId=@BillNumberID AND gs.Qty>0 
                    )a WHERE " + tableName + @".ID=a.ID AND BRID=1
            IF NOT EXISTS(SELECT 1 FROM  " + tableName + @" b INNER JOIN dbo.GOODSSTOCKS_QTY gs 
			            ON gs.PTypeID=b.PtypeId AND gs.ItemID=b.ItemID  AND gs.CargoID=b.CargoID  AND gs.ValidDate=b.ValidDate     
			            AND gs.GoodsCostPrice=b.GoodsCostPrice AND gs.GoodsNumber=b.GoodsNumber  AND gs.ProduceDate=b.ProduceDate   
			            WHERE BillNumberId=@BillNumberID AND gs.Qty<b.Qty AND EXISTS(SELECT 1 FROM GOODSSTOCKS_QTY 
				            WHERE PTypeID=gs.PtypeId AND ItemID=gs.ItemID AND CargoID=gs.CargoID AND Qty>0 AND ID<>gs.ID))
	            RETURN
            DECLARE @NeedDetailID TABLE(DetailID INT) 
            INSERT INTO @NeedDetailID
            SELECT B.ID FROM  " + tableName + @" b INNER JOIN dbo.GOODSSTOCKS_QTY gs 
            ON gs.PTypeID=b.PtypeId AND gs.ItemID=b.ItemID  AND gs.CargoID=b.CargoID  AND gs.ValidDate=b.ValidDate     
            AND gs.GoodsCostPrice=b.GoodsCostPrice AND gs.GoodsNumber=b.GoodsNumber  AND gs.ProduceDate=b.ProduceDate   
            WHERE BillNumberId=@BillNumberID AND gs.Qty<b.Qty AND EXISTS(SELECT 1 FROM GOODSSTOCKS_QTY WHERE PTypeID=gs.PtypeId AND ItemID=gs.ItemID  AND CargoID=gs.CargoID AND Qty>0  AND ID<>gs.ID)
            DECLARE @BatchIDs TABLE(BatchID INT) 
            DECLARE @DID INT=0,@OldDID BIGINT=0,@Qty DECIMAL(20,8),@RemainingQty DECIMAL(20,8)=0,@WhsPtID INT,@StockQty DECIMAL(20,8),@Tax INT=0,@Serial VARCHAR(MAX)='',@ReSerial VARCHAR(MAX)=''
	            ,@TaxTotal DECIMAL(20,2)=0,@Total DECIMAL(20,2)=0,@ReTaxTotal DECIMAL(20,2)=0,@UnitRate DECIMAL(24,10)=0,@IsFirst INT=0,@BatchID INT,@BatchCount INT,@BatchQty DECIMAL(20,8)=0
	            ,@CurIndex INT=0
            DECLARE CURSOR_Data CURSOR FOR			
            SELECT b.ID,b.Qty,gs.Qty,b.TaxTotal,gs.ID,b.Tax,b.MUnitRate,b.Serial FROM " + tableName + @" b INNER JOIN dbo.GOODSSTOCKS_QTY gs 
			            ON gs.PTypeID=b.PtypeId AND gs.ItemID=b.ItemID  AND gs.CargoID=b.CargoID 
			            INNER JOIN @NeedDetailID nd ON nd.DetailID=b.ID	
			            WHERE BillNumberId=@BillNumberID AND gs.Qty>0 
			            ORDER BY b.ID," + batchOrderBy + @"
            OPEN CURSOR_Data
            FETCH NEXT FROM CURSOR_Data INTO @DID,@Qty,@BatchQty,@TaxTotal,@BatchID,@Tax,@UnitRate,@Serial			
            WHILE @@FETCH_STATUS=0
            BEGIN
	            IF @OldDID<>@DID
                BEGIN
    	            IF @Qty<=@BatchQty
                        GOTO HasDeal
                    SET @OldDID=@DID 
                    SET @RemainingQty=@Qty
                    SET @ReTaxTotal=@TaxTotal
	                SET @ReSerial=@Serial
	                DELETE FROM @BatchIDs
                    SET @IsFirst=1
                    SET @TaxTotal=ROUND(@TaxTotal*@BatchQty/@Qty,2)
                    SET @Total=ROUND(@TaxTotal/(1+@Tax*0.01),2)
                    IF(ISNULL(@Serial,'')<>'')
                    BEGIN
			            IF(CHARINDEX('я',@Serial,0)=1) 
				            SET @Serial=SUBSTRING(@Serial,2,LEN(@Serial)-1)
			            SELECT @CurIndex=dbo.fn_findindex('я',@Serial,@BatchQty)
			            IF @CurIndex=0 
				            SET @ReSerial=''
			            ELSE
			            BEGIN
				            SET @ReSerial=SUBSTRING(@Serial,@CurIndex+1,LEN(@Serial)-@CurIndex) 
				            SET @Serial=SUBSTRING(@Serial,1,@CurIndex)
			            END	
		            END
                    UPDATE " + tableName + @" SET Qty=@BatchQty,MQty=ROUND(@BatchQty/@UnitRate,2),Total=@Total,NTotal=@Total,SaleTotal=@Total,NSaleTotal=@Total
				            ,TaxTotal=@TaxTotal,NTaxTotal=@TaxTotal,TaxMoney=@TaxTotal-@Total,NTaxMoney=@TaxTotal-@Total,Serial=@Serial
		            WHERE ID=@DID
                    SET @RemainingQty-=@BatchQty
                    SET @ReTaxTotal-=@TaxTotal
                END
                ELSE 
                BEGIN
                    SET @IsFirst=0
                    SET @Serial=''
		            IF @RemainingQty<=0
                        GOTO HasDeal
		            SELECT @BatchCount=COUNT(1) FROM " + tableName + @" b INNER JOIN dbo.GOODSSTOCKS_QTY gs 
		            ON gs.PTypeID=b.PtypeId AND gs.ItemID=b.ItemID  AND gs.CargoID=b.CargoID 
		            WHERE b.ID=@DID AND NOT EXISTS(SELECT 1 FROM @BatchIDs WHERE BatchID=gs.ID)
		            SET @StockQty=@BatchQty
		            IF @BatchCount=1 OR @RemainingQty <@StockQty
			            SET @StockQty=@RemainingQty
		            SET @TaxTotal=ROUND(@TaxTotal*@StockQty/@Qty,2)
		            IF @BatchCount=1 OR @ReTaxTotal <@TaxTotal
			            SET @TaxTotal=@ReTaxTotal
		            SET @Total=ROUND(@TaxTotal/(1+@Tax*0.01),2)
		            IF(ISNULL(@ReSerial,'')<>'')
                    BEGIN
			            SELECT @CurIndex=dbo.fn_findindex('я',@ReSerial,@BatchQty)
			            IF @CurIndex=0 
			            BEGIN
				            SET @Serial=@ReSerial
				            SET @ReSerial=''
			            END
			            ELSE
			            BEGIN
				            SET @Serial=SUBSTRING(@ReSerial,1,@CurIndex)
				            SET @ReSerial=SUBSTRING(@ReSerial,@CurIndex+1,LEN(@ReSerial)-@CurIndex) 
			            END	
		            END
		            INSERT INTO " + tableName + @"( BillNumberId,OutFactoryDate,Stypeid,KTypeID,CargoID,PtypeId,Qty,SalePrice,UnitID
							            ,MQty,MSalePrice,MUnitID,MUnitRate,discount,Tax,GoodsCostPrice,GoodsNumber,ProduceDate,ValidDate
							            ,DiscountPrice,MDiscountPrice,TaxPrice,MTaxPrice,TaxMoney,NTaxMoney
							            ,SaleTotal,total,TaxTotal,NSalePrice,CurMSalePrice,NDiscountPrice
							            ,CurMDiscountPrice,NTaxPrice,CurMTaxPrice,NSaleTotal,NTotal
							            ,NTaxTotal,IsCombined ,ItemID,PriceSource ,ETypeID,IsGift,comment,Serial)
		            SELECT BillNumberId,OutFactoryDate,Stypeid,b.KTypeID,b.CargoID,b.PtypeId,@StockQty,SalePrice,UnitID
			            ,ROUND(@StockQty/@UnitRate,2),MSalePrice,MUnitID,MUnitRate,discount,Tax,gs.GoodsCostPrice,gs.GoodsNumber,gs.ProduceDate,gs.ValidDate
			            ,DiscountPrice,MDiscountPrice,TaxPrice,MTaxPrice,@TaxTotal-@Total,@TaxTotal-@Total
			            ,@Total,@Total,@TaxTotal,NSalePrice,CurMSalePrice,NDiscountPrice
			            ,CurMDiscountPrice,NTaxPrice,CurMTaxPrice,@Total,@Total
			            ,@TaxTotal,b.IsCombined ,b.ItemID,PriceSource ,ETypeID,IsGift,comment,@Serial
		            FROM  " + tableName + @" b, GOODSSTOCKS_QTY gs WHERE b.id=@DID AND gs.ID=@BatchID				                            
		            SET @RemainingQty-=@StockQty
		            SET @ReTaxTotal-=@TaxTotal
                END
	            INSERT INTO @BatchIDs( BatchID )VALUES (@BatchID)
                HasDeal:
		            FETCH NEXT FROM CURSOR_Data INTO @DID,@Qty,@BatchQty,@TaxTotal,@BatchID,@Tax,@UnitRate,@Serial					
            END
            CLOSE CURSOR_Data
            DEALLOCATE CURSOR_Data
            ";
            // Worked split at rate 13: a line of qty 10 and TaxTotal 113.00 over batches of 6 and
            // 8 becomes qty 6 with TaxTotal ROUND(113*6/10,2) = 67.80 and Total 60.00. The copy
            // takes the remaining 4 with TaxTotal 45.20 and Total 40.00. Serials are cut where
            // dbo.fn_findindex points for the batch quantity, and the rest passes to later rows.
            Db.AddParameter("@BillNumberID", billNumberID);
            // Runs as one batch whose cursor is closed and deallocated at the end.
            Db.ExecuteNonQuerySQL(sql);
        }

        /// <summary>
        /// 插入收款单
        /// </summary>
        /// <param name="billIDs"></param>
        /// <param name="billNumberID"></param>
        public void SaveExpenseBillDetail(long billIDs, long billNumberID)
        {
            // Reads the version text from sysdata, keeps the part before the first '-', parses it
            // as a decimal and compares it with 9.9. Example: '10.1-2' gives 10.1, so the
            // department and employee columns are also written.
            bool isversion = Convert.ToDecimal(Db.ExecuteFirstRowSQL("SELECT SubValue FROM dbo.sysdata WHERE SubName='version'")[0].ToString().Split('-')[0])>=(decimal)9.9;
            // Writes one MoneyBill row. The account is the shop's FinanceID and the amount is the
            // order's Total+BuyFreight. Branch, department and employee come from the BillIndex
            // header, which must already exist.
            string sql = @"DECLARE @FinanceID VARCHAR(50)='',@EShopID INT=0 , @Total DECIMAL(20, 2) = 0,@StypeID VARCHAR(50)='',@DTypeID VARCHAR(50)='',@ETypeID VARCHAR(50)=''
                            SELECT @EShopID = EShopID, @Total = Total+BuyFreight FROM dbo.Plu_EShopOrderBill WHERE BillID = @billID
                            SELECT @STypeID=STypeID,@DTypeID=DTypeID,@ETypeID=ETypeID FROM BillIndex WHERE billNumberID=@billNumberID
                            SELECT @FinanceID=FinanceID FROM dbo.Plu_SS_BillCreateCfg WHERE EShopID=@EShopID
                            INSERT INTO MoneyBill(BillNumberId ,AtypeId , total ,ntotal,Stypeid" + (isversion ? ",DTypeID,ETypeID":string.Empty) + ")\r\n" +
                            "VALUES(@billNumberID,@FinanceID,@Total,@Total,@StypeID" + (isversion ? ",@DTypeID,@ETypeID":string.Empty) + ")";
            // Despite its name, billIDs is one order ID.
            Db.AddParameter("@billID", billIDs);
            Db.AddParameter("@billNumberID", billNumberID);
            Db.ExecuteNonQuerySQL(sql);
        }

        /// <summary>
        /// 插入账户
        /// </summary>
        /// <param name="billIDs"></param>
        /// <param name="billNumberID"></param>
        /// <param name="billType"></param>
        public void SaveAccount(List<long> billIDs, long billNumberID, int billType)
        {
            // Used only in the else branch below; any type other than SaleBill reads SaleBackBill.
            string tablename = billType == (int)FXBillType.SaleBill ? "SaleBill" : "SaleBackBill";
            // Account rows are written when the bill type is 36 or the shop uses its own prices.
            // That means PRTypeID '1', which is also the default when no config row exists. There
            // is one BillMulAccount row per account with its Total summed over all listed orders,
            // and totalinmoney is set when the sum is positive. Otherwise the header total becomes
            // the sum of line tax totals and preference money is zeroed.
            string sql = @"DECLARE @PRiceTypeID VARCHAR(20)='1',@AtypeCount INT=0,@Total DECIMAL(24,10),@ATypeID varchar(50)=''
                        SELECT @PRiceTypeID=PRTypeID FROM Plu_SS_BillCreateCfg WHERE EShopID=(SELECT EShopID FROM Plu_EShopOrderBill WHERE BillID=@billID)
                        IF @billType=36 OR @PRiceTypeID='1'
                        BEGIN
                            INSERT INTO dbo.BillMulAccount( BillNumberId ,ATypeID ,Total , NTotalMoney ,BillType )
	                        SELECT @BillNumberID,AccountID,SUM(Total),SUM(Total),@BillType
	                        FROM dbo.Plu_EShopMulAccounts WHERE billID IN({0}) GROUP BY AccountID
                            SELECT @Total=SUM(Total) FROM dbo.BillMulAccount WHERE BillNumberId=@BillNumberID
                            IF @Total>0
                            BEGIN
                                UPDATE BillIndex SET totalinmoney=@Total,NTotalInMoney=@Total WHERE BillNumberId=@BillNumberID                           
                            END
                        END
                        ELSE
                            UPDATE dbo.BillIndex SET totalmoney=a.total,NTotalMoney=a.total,NPreferenceMoney=0,PreferenceMoney=0 FROM (SELECT SUM(taxtotal) total FROM {1} WHERE BillNumberId=@BillNumberID)a WHERE BillIndex.BillNumberId=@BillNumberID";
            Db.AddParameter("@BillID", billIDs[0]);
            Db.AddParameter("@BillNumberID", billNumberID);
            Db.AddParameter("@billType", billType);
            // {0} is the comma-joined ID list and {1} the detail table.
            Db.ExecuteNonQuerySQL(string.Format(sql, string.Join(",", billIDs.ToArray()), tablename));
        }

        /// <summary>
        /// 插入账户
        /// </summary>
        /// <param name="billIDs"></param>
        /// <param name="billNumberID"></param>
        /// <param name="billType"></param>
        public void SaveOrderAccount(List<long> billIDs, long billNumberID, int billType,ref IHashObject orderConfig)
        {
            // For shop-priced orders, the smallest account ID and the summed account totals of all
            // listed orders go on the OrderIndex header when positive, and the two Userconfig
            // flags are read. Otherwise the header total is recomputed from OrderBill tax totals.
            // The last SELECT returns both flags, which stay 0 unless the first branch found a
            // positive total.
            string sql = @"DECLARE @PRiceTypeID VARCHAR(20)='1',@AtypeCount INT=0,@Total DECIMAL(24,10),@ATypeID varchar(50)=''
                                ,@CreateRecBill INT=0,@PostRecBill INT=0
                        SELECT @PRiceTypeID=PRTypeID FROM Plu_SS_BillCreateCfg WHERE EShopID=(SELECT EShopID FROM Plu_EShopOrderBill WHERE BillID=@billID)
                        IF @PRiceTypeID='1'
                        BEGIN
                            SELECT @ATypeID=Min(AccountID), @Total=SUM(Total) FROM dbo.Plu_EShopMulAccounts WHERE billID IN({0})
                            IF @Total>0
                            BEGIN
                                SELECT @CreateRecBill=VALUE FROM Userconfig WHERE ConfigName='allowautocreatsale'
                                SELECT @PostRecBill=VALUE FROM Userconfig WHERE ConfigName='saleorderbilltopreorgathbill_pass'
                                UPDATE OrderIndex SET CustomerTotal=@Total,NCustomerTotal=@Total,ATypeID=@ATypeID WHERE BillNumberId=@BillNumberID     
                            END
                        END
                        ELSE
                            UPDATE dbo.OrderIndex SET totalmoney=a.total,NTotalMoney=a.total FROM (SELECT SUM(taxtotal) total FROM OrderBill WHERE BillNumberId=@BillNumberID)a WHERE OrderIndex.BillNumberId=@BillNumberID
                        SELECT @CreateRecBill CreateRecBill,@PostRecBill PostRecBill";
            Db.AddParameter("@BillID", billIDs[0]);
            Db.AddParameter("@BillNumberID", billNumberID);
            Db.AddParameter("@billType", billType);
            // The returned first row replaces whatever orderConfig referred to; the caller reads
            // CreateRecBill and PostRecBill from it.
            orderConfig=Db.SelectFirstRow(string.Format(sql, string.Join(",", billIDs.ToArray())));
        }

        /// <summary>
        /// 创建虚拟订单
        /// </summary>
        /// <param name="stocks"></param>
        /// <returns></returns>
        public long CreateSaleOrder(List<SellaTix.Model.Api.Callara.Stock> stocks)
        {
            // Creates a placeholder order header (type 300, fixed code STOCKPUSH, branch '00001',
            // state 1) whose lines reserve stock. PostBill and PostWMSBill skip relation rows of
            // type 300 when writing order messages.
            string sql = @"INSERT INTO dbo.OrderIndex(StypeID,BillDate ,Billcode ,billtype,comment ,explain ,BillOver ,OrderState)
                        VALUES  ('00001',@BillDate,'STOCKPUSH',300,'虚拟库存占用订单，勿调用，勿操作','虚拟库存占用订单，勿调用，勿操作',0,1)      
                        SELECT SCOPE_IDENTITY()";
            // Passed as yyyy-MM-dd text of the local date.
            Db.AddParameter("@BillDate", DateTime.Today.ToString("yyyy-MM-dd"));
            // The SCOPE_IDENTITY of that insert is the new header id.
            long billNumberID = Convert.ToInt64(Db.ExecuteFirstRowSQL(sql)[0]);
            if (billNumberID > 0)
            {
                foreach (var stock in stocks)
                {
                    // Stocks without a SKUID add no line.
                    if (!String.IsNullOrEmpty(stock.SKUID))
                    {
                        // SKUID parts are separated by '_'. The first part is the product Pid.
                        // With exactly four parts, the second is IsCombined and the third ItemID;
                        // otherwise both are 0. Example: '123_1_45_7' gives Pid 123, IsCombined 1,
                        // ItemID 45.
                        string[] idvalues=stock.SKUID.Split('_');
                        string ptypeid = idvalues[0];
                        // Convert.ToInt32 throws on non-numeric text; the result is widened to
                        // long.
                        long itemid = idvalues.Length == 4 ? Convert.ToInt32(idvalues[2]) : 0;
                        int iscombied = idvalues.Length == 4 ? Convert.ToInt32(idvalues[1]) : 0;
                        // Product and warehouse come from a cross join filtered to one Pid and one
                        // Kid, so an unknown product or warehouse inserts nothing. The header id
                        // is written into the SQL text; the rest are parameters.
                        sql = string.Format(@"INSERT INTO dbo.OrderBill( billNumberID ,KTypeID, ptypeid ,ItemID ,IsCombined,CargoID, qty ,BillOver)
                                         SELECT  {0},s.typeId,p.typeId,@ItemID,@IsCombined,@CargoID,@LockQty,0 FROM dbo.ptype p,dbo.Stock s   WHERE s.Kid=@KID AND p.pid=@PID", billNumberID);
                        // The same parameter names are added again on every pass, one statement
                        // per stock.
                        Db.AddParameter("@ItemID", itemid);
                        Db.AddParameter("@IsCombined", iscombied);
                        // The stock's cargo location becomes the line's CargoID.
                        Db.AddParameter("@CargoID", stock.WhsPtID);
                        // The locked quantity becomes the line quantity that is reserved.
                        Db.AddParameter("@LockQty", stock.LockQty);
                        Db.AddParameter("@KID", stock.WhsID);
                        Db.AddParameter("@PID", ptypeid);
                        Db.ExecuteNonQuerySQL(sql);
                    }
                }
                // Adds the new header's line quantities, grouped by product, warehouse, cargo
                // location, item and combined flag, to SaleOrderQty in GoodsStocks_Order. Missing
                // rows are created with GoodsCostPrice -1.
                sql = @"MERGE INTO GoodsStocks_Order AS target
                                    USING(SELECT ptypeid,KTypeID,CargoID,ItemID,IsCombined,SUM(Qty)Qty FROM dbo.OrderBill WHERE billNumberID=@billNumberID
                                    GROUP BY ptypeid,KTypeID,CargoID,ItemID,IsCombined) AS source
                                    ON TARGET.ptypeid=SOURCE.ptypeid AND target.KtypeId=source.KTypeID AND target.CargoID=source.CargoID
	                                    AND target.ItemID=source.ItemID AND target.IsCombined=source.IsCombined
                                    WHEN MATCHED THEN UPDATE SET SaleOrderQty+=SOURCE.qty
                                    WHEN NOT MATCHED THEN INSERT(ptypeid,KTypeID,CargoID,ItemID,IsCombined,SaleOrderQty,GoodsCostPrice)
                                    VALUES(ptypeid,KTypeID,CargoID,ItemID,IsCombined,Qty,-1);";
                Db.AddParameter("@BillNumberID", billNumberID);
                Db.ExecuteNonQuerySQL(sql);
            }
            // Returns the placeholder header id, or a non-positive value when no header was
            // inserted; in that case no lines were written.
            return billNumberID;
        }

        /// <summary>
        /// 获取可出库订单
        /// </summary>
        public List<long> GetDeliveryBills(bool isOrder)
        {
            // Order mode only: also sets status 2 on orders whose generated sale order has a
            // SaleBill line, matched by OrderID, whose bill header is posted (draft 0).
            string updateOrderSql = @"UPDATE b SET OrderStatus=2,ErrMsg=''
                                FROM dbo.Plu_EShopOrderBill b
                                INNER JOIN dbo.Plu_EShopBillRelation r ON r.BillID = b.BillID
                                INNER JOIN dbo.OrderIndex bi ON r.LCBillNO = bi.BillNumberId AND r.LCBillType = bi.BillType
                                WHERE b.OrderStatus < 2 AND EXISTS(SELECT 1 FROM dbo.OrderBill b INNER JOIN dbo.SaleBill sb ON sb.OrderID = b.OrderID
                                    INNER JOIN dbo.BillIndex bbi ON bbi.BillNumberId = sb.BillNumberId WHERE b.billNumberID = bi.billNumberId AND bbi.draft = 0)
                            ";
            //业务同步中心生成单据结存可出库
            string updateSql = @"UPDATE b SET OrderStatus=2,ErrMsg=''
                        FROM dbo.Plu_EShopOrderBill b
                        INNER JOIN dbo.Plu_EShopBillRelation r ON r.BillID = b.BillID
                        INNER JOIN dbo.BillIndex bi ON r.LCBillNO=bi.BillNumberId AND r.LCBillType=bi.BillType
                        WHERE b.OrderStatus<2 AND bi.draft=0
                        
                        "+(isOrder?updateOrderSql:string.Empty)+@"
                        DELETE r FROM dbo.Plu_EShopBillRelation r
                        INNER JOIN dbo.Plu_EShopOrderBill b ON r.BillID = b.BillID
                        WHERE NOT EXISTS(SELECT 1 FROM dbo.BillIndex WHERE billnumberID=r.LCBillNO AND r.LCBillType=BillType) "+(isOrder?"AND NOT EXISTS(SELECT 1 FROM dbo.OrderIndex WHERE billnumberID=r.LCBillNO AND r.LCBillType=BillType)":"")+@" AND b.OrderStatus<3 AND OrderStatus>0

                        UPDATE dbo.Plu_EShopOrderBill SET OrderStatus=0,ErrMsg=''
                        WHERE NOT EXISTS(SELECT 1 FROM Plu_EShopBillRelation WHERE BillID=Plu_EShopOrderBill.BillID) AND OrderStatus<3 AND OrderStatus>0

                        SELECT BillID FROM Plu_EShopOrderBill WITH(NOLOCK) WHERE OrderStatus=2";
            // Collects the IDs of every order at status 2, not just the ones changed by this call.
            List<long> list = new List<long>();
            // The batch runs in order. Orders below status 2 linked to a posted BillIndex header
            // get status 2, and in order mode the sale-order rule follows. Relation rows whose
            // header is gone from BillIndex (and from OrderIndex in order mode) are deleted for
            // orders at status 1 or 2. Orders at 1 or 2 left without relations return to 0.
            // Finally all status-2 orders are selected; status 3 is never changed here.
            foreach (DataRow dr in Db.ExecuteSQL(updateSql).Rows)
            {
                // Each value is converted through its text form.
                list.Add(Convert.ToInt64(dr[0].ToString()));
            }
            return list;
        }

        /// <summary>
        /// 更新订单状态为已发货(结存)
        /// </summary>
        /// <param name="successBillIDs"></param>
        public void UpdateOrderDeliveryStatus(List<long> successBillIDs)
        {
            // Marks each listed order as status 3 and logs it. The list becomes VALUES(5),(8) for
            // IDs 5 and 8, as in SaveBillIndex.
            string sql = @"DECLARE @billIDList TABLE(billID BIGINT) INSERT INTO @billIDList VALUES({0})
                            UPDATE e SET OrderStatus=3 FROM Plu_EShopOrderBill e INNER JOIN @billIDList l ON e.billID=l.billID 
                            INSERT INTO dbo.Plu_EShopOrderLog( BillID, LogTime, Content )
                            SELECT billID,@OperateTime,'业务同步中心订单结存' FROM @billIDList";
            Db.AddParameter("@OrderStatus", 3);
            // Log time is the local time of the calling process.
            Db.AddParameter("@OperateTime", DateTime.Now);
            Db.ExecuteNonQuerySQL(string.Format(sql, string.Join("),(", successBillIDs.Select(t => t.ToString()).ToArray())));
        }

        /// <summary>
        /// 获取可出库信息
        /// </summary>
        /// <param name="bills"></param>
        /// <param name="type">0,网店订单号，1，单据编号</param>
        /// <returns></returns>
        public DataTable GetDeliveryInfo(List<long> bills,int type,bool isOrder)
        {
            // Bill mode reads BillIndex only. Order mode searches the union of BillIndex and
            // OrderIndex codes so sale-order headers match too.
            string tableName = "dbo.BillIndex";
            if (isOrder)
            {
                tableName = "(SELECT BillCode,BillType,BillNumberID FROM BillIndex UNION ALL SELECT BillCode,BillType,BillNumberID FROM OrderIndex)";
            }
            // Returns ERP code, order ID, shop order code, and OrderType 'normal' for 1 or
            // 'aftersale' otherwise, only for status-2 orders. type 0 matches the IDs against
            // order BillIDs; any other type matches them against header BillNumberIds.
            string sql = "SELECT ndx.BillCode ErpOrderCode,e.BillID,e.OrderCode,CASE WHEN e.OrderType=1 THEN 'normal' ELSE 'aftersale' END OrderType FROM " + tableName+@" ndx 
                        INNER JOIN dbo.Plu_EShopBillRelation r ON ndx.BillType=r.LCBillType AND ndx.BillNumberId=r.LCBillNO
                        INNER JOIN dbo.Plu_EShopOrderBill e ON e.BillID=r.BillID  WHERE OrderStatus=2 AND " + string.Format("{0} IN ({1})", type == 0 ? "e.BillID" : "ndx.BillNumberId", string.Join(",", bills));
            return Db.ExecuteSQL(sql);
        }


        /// <summary>
        /// 过账
        /// </summary>
        /// <returns></returns>
        public bool PostBill(long draftID,int type=0)
        {
            //-9999  批量过账时由于过滤虚拟库存之后 会产生负库存 报没有序列号或批号  G3允许这样过账 需要进库存流水
            string sql = @" DECLARE @nRet int=-10000,@szPId VARCHAR(50)='',@KTypeID VARCHAR(50)='',@voucherMsg VARCHAR(50)='',@AssetMsg VARCHAR(50)='',@VipCardCode VARCHAR(50)='',@Draft BIT=1
                            ,@VipCentInfo VARCHAR(50)='',@strReturnBillCode VARCHAR(50)='',@Error VARCHAR(500)='',@OperatorID VarChar(50)='',@BillType INT=0,@BATypeID1 VARCHAR(50)='',@BillDate DATETIME 
                            ,@BStypeid VARCHAR(50)='',@Bktypeid VARCHAR(50)='',@Bbtypeid VARCHAR(50)='',@Betypeid VARCHAR(50)='',@BDTypeId VARCHAR(50)='',@aloneusebsys INT=0,@isuseacsystem INT=0
                            SELECT @aloneusebsys=SubValue FROM dbo.sysdata WHERE  SubName='aloneusebsys'                   
                            SELECT @isuseacsystem=SubValue FROM dbo.sysdata WHERE  SubName='isuseacsystem'                   
                            SELECT @OperatorID=checke,@BillType=BillType,@BStypeid=Stypeid,@Bktypeid=ktypeid,@BBtypeid=DealBTypeID,@Betypeid =etypeid,@BDtypeID=DTypeId,@BATypeID1=ATypeID1
                                ,@Draft=Draft,@BillDate=BillDate 
                            FROM dbo.BillIndex b WHERE BillNumberId=@BillNumberId
                            IF @Draft=0
                            BEGIN
                                SELECT 0
                                RETURN
                            END
                            IF EXISTS(SELECT 1 FROM dbo.MonthProc WHERE MonthNo='本期' AND STypeID=@BStypeid AND StartDate>@BillDate)
                            BEGIN
                                SELECT -9527 
                                UPDATE dbo.Plu_EShopOrderBill SET ErrMsg='分支结构已月结存不能过账' where BillID IN (SELECT BillID FROM Plu_EShopBillRelation WHERE LCBillNO=@billNumberID AND LCBillType<>300)
                                RETURN
                            END
                            IF EXISTS(SELECT 1 FROM dbo.FrozeBusiness WHERE STypeID=@BStypeid AND FrozeDate>@BillDate)
                            BEGIN
                                SELECT -9528 
                                UPDATE dbo.Plu_EShopOrderBill SET ErrMsg='分支结构已冻结不能过账' where BillID IN (SELECT BillID FROM Plu_EShopBillRelation WHERE LCBillNO=@billNumberID AND LCBillType<>300)
                                RETURN
                            END
                            IF @BStypeid='' SET @Error='分支机构不存在'
                            ELSE IF @Bktypeid='' AND @BillType<>36 SET @Error='仓库不存在'
                            ELSE IF @BBtypeid='' SET @Error='往来单位不存在'
                            ELSE IF @Betypeid='' SET @Error='经手人不存在'
                            ELSE IF @BDTypeId='' SET @Error='部门不存在'
                            ELSE IF @isuseacsystem=1 AND @aloneusebsys=0 AND @BATypeId1='' SET @Error='往来科目不能为空'
                            IF @Error<>''
                            BEGIN
                                UPDATE dbo.Plu_EShopOrderBill SET ErrMsg=@Error where BillID IN (SELECT BillID FROM Plu_EShopBillRelation WHERE LCBillNO=@billNumberID AND LCBillType<>300)
                                SELECT @nRet
                                RETURN
                            END
                            IF @BillType=11 AND EXISTS(SELECT 1 FROM dbo.SaleBill d LEFT JOIN dbo.ptype p ON p.typeid = d.PtypeId WHERE BillNumberId=@BillNumberId AND ( d.PtypeId='' OR p.typeid IS NULL OR p.deleted=1))
                                OR @BillType=45 AND EXISTS(SELECT 1 FROM dbo.saleBackBill d LEFT JOIN dbo.ptype p ON p.typeid = d.PtypeId WHERE BillNumberId=@BillNumberId AND ( d.PtypeId<>'' AND(p.typeid IS NULL OR p.deleted=1)))
                            BEGIN
                                UPDATE dbo.Plu_EShopOrderBill SET ErrMsg='存在已删除或停用的商品' where BillID IN (SELECT BillID FROM Plu_EShopBillRelation WHERE LCBillNO=@billNumberID AND LCBillType<>300)
                                SELECT @nRet
                                RETURN
                            END

                            IF EXISTS(SELECT 1 FROM BillMulAccount d LEFT JOIN dbo.Ac_Items a ON a.nid = d.atypeid WHERE BillNumberId=@BillNumberId AND (d.atypeid<>''AND (a.nid IS NULL  OR a.deleted=1)))
                            BEGIN
                                UPDATE dbo.Plu_EShopOrderBill SET ErrMsg='存在已删除或停用的账户' where BillID IN (SELECT BillID FROM Plu_EShopBillRelation WHERE LCBillNO=@billNumberID AND LCBillType<>300)
                                SELECT @nRet
                                RETURN
                            END
                            BEGIN TRY
                                EXEC @nRet= Gp_Auditing @nBillID=@billNumberID,@szCheckMan=@OperatorID,@szPId=@szPId output,@chvOpID=@OperatorID,@KTypeID=@KTypeID output,@voucherMsg=@voucherMsg output,@AssetMsg=@AssetMsg output,@billtype=@BillType,@VipCentInfo=@VipCentInfo output,@VipCardCode=@VipCardCode output,@CommissionConfirm=1,@strReturnBillCode=@strReturnBillCode output
							END TRY
							BEGIN CATCH
							    SELECT @Error=ERROR_MESSAGE()
                                IF @@TRANCOUNT>0 ROLLBACK TRANSACTION
							END CATCH
                            IF @nRet=-907
                                  SET @nRet=-90745
                            IF @nRet=0 OR @nRet BETWEEN -230 AND -210
                            BEGIN
	                            UPDATE dbo.Plu_EShopOrderBill SET OrderStatus=2,ErrMsg='' where BillID IN (SELECT BillID FROM Plu_EShopBillRelation WHERE LCBillNO=@billNumberID AND LCBillType<>300)
                                INSERT INTO dbo.Plu_EShopOrderLog( BillID, LogTime, Content ) SELECT billID,@OperateTime,'业务同步中心单据过账' FROM Plu_EShopBillRelation WHERE LCBillNO=@billNumberID  AND LCBillType<>300
                            END
                            ELSE
                            BEGIN
                                IF @Error<>''
                                    UPDATE dbo.Plu_EShopOrderBill SET ErrMsg=@Error where BillID IN (SELECT BillID FROM Plu_EShopBillRelation WHERE LCBillNO=@billNumberID AND LCBillType<>300)
                                IF @Type<>-9999 AND @BillType<>36 --处理虚拟库存
                                   EXEC GP_Deal_DraftQTY @BillNumberID=@BillNumberID,@BillType=@BillType,@EffectFlag='+'
                            END
                            IF @Error<>''
                                RAISERROR(@Error,16,1)
                            SELECT @nRet";
            // The batch returns one code. It is 0 when the header is no longer a draft, and -9527
            // or -9528 when the branch is month-closed or frozen after the bill date. It is -10000
            // when a branch, warehouse (except type 36), trading unit, employee, department or
            // required account is blank, or products or accounts are deleted. Otherwise it is
            // Gp_Auditing's result, with -907 remapped to -90745. Early exits write their message
            // to linked orders first.
            Db.AddParameter("@billNumberID", draftID);
            // Time for the log row written on success.
            Db.AddParameter("@OperateTime", DateTime.Now);
            // @Type -9999 keeps the draft-quantity procedure from running after a failed posting;
            // the default 0 lets it run for every type except 36.
            Db.AddParameter("@Type", type);
            // ExecuteIntSQL reads the single code selected by whichever exit the batch took.
            int ret = Db.ExecuteIntSQL(sql);
            // -10000 already carries a specific message and 0 is success. Any other code outside
            // -230..-210 overwrites ErrMsg of every linked order (type 300 relations excluded)
            // with the dictionary text. A code not in the dictionary, e.g. 12345, gets the generic
            // message with that code.
            if(ret!=0&&ret!=-10000)
                if (ret < -230 || ret > -210)
                {
                    Db.AddParameter("@billNumberID", draftID);
                    // Dictionary text is prefixed; unknown codes get the generic text with the
                    // code number.
                    Db.AddParameter("@Error", PostError.ContainsKey(ret) ? ("过账错误：" + PostError[ret]) : string.Format("其他过账错误：错误码{0}",ret));
                    Db.ExecuteNonQuerySQL(" UPDATE dbo.Plu_EShopOrderBill SET ErrMsg=@Error where BillID IN (SELECT BillID FROM Plu_EShopBillRelation WHERE LCBillNO=@billNumberID AND LCBillType<>300)");
                }
            // Success is 0, which also covers an already posted header, or any code from -230 to
            // -210. Example: -215 returns true and -9527 returns false.
            return ret == 0 || ret >= -230 && ret <= -210;
        }

        /// <summary>
        /// WMS过账
        /// </summary>
        /// <returns></returns>
        public bool PostWMSBill(long draftID)
        {
            // Applies the same month-close and frozen checks as PostBill, then calls Gp_Auditing.
            // It makes no field, product or account checks and writes no status, log row or
            // draft-quantity change.
            string sql = @" DECLARE @nRet int=-10000,@szPId VARCHAR(50)='',@KTypeID VARCHAR(50)='',@voucherMsg VARCHAR(50)='',@AssetMsg VARCHAR(50)='',@VipCardCode VARCHAR(50)=''
                            ,@VipCentInfo VARCHAR(50)='',@strReturnBillCode VARCHAR(50)='',@Error VARCHAR(500)='',@OperatorID VarChar(50)='',@BillType INT=0,@Draft BIT=1,@BillDate DATETIME 
                            ,@Stypeid VARCHAR(50)=''         
                            SELECT @OperatorID=checke,@BillType=BillType,@Draft=Draft,@Stypeid=Stypeid,@BillDate=BillDate FROM dbo.BillIndex b WHERE BillNumberId=@BillNumberId
                            IF @Draft=0
                            BEGIN
                                SELECT 0
                                RETURN
                            END
                            IF EXISTS(SELECT 1 FROM dbo.MonthProc WHERE MonthNo='本期' AND STypeID=@StypeID AND StartDate>@BillDate)
                            BEGIN
                                SELECT -9527 
                                UPDATE dbo.Plu_EShopOrderBill SET ErrMsg='分支结构已月结存不能过账' where BillID IN (SELECT BillID FROM Plu_EShopBillRelation WHERE LCBillNO=@billNumberID AND LCBillType<>300)
                                RETURN
                            END
                            IF EXISTS(SELECT 1 FROM dbo.FrozeBusiness WHERE STypeID=@StypeID AND FrozeDate>@BillDate)
                            BEGIN
                                SELECT -9528 
                                UPDATE dbo.Plu_EShopOrderBill SET ErrMsg='分支结构已冻结不能过账' where BillID IN (SELECT BillID FROM Plu_EShopBillRelation WHERE LCBillNO=@billNumberID AND LCBillType<>300)
                                RETURN
                            END
                            BEGIN TRY
                                EXEC @nRet= Gp_Auditing @nBillID=@billNumberID,@szCheckMan=@OperatorID,@szPId=@szPId output,@chvOpID=@OperatorID,@KTypeID=@KTypeID output,@voucherMsg=@voucherMsg output,@AssetMsg=@AssetMsg output,@billtype=@BillType,@VipCentInfo=@VipCentInfo output,@VipCardCode=@VipCardCode output,@CommissionConfirm=1,@strReturnBillCode=@strReturnBillCode output
							END TRY
							BEGIN CATCH
							    SELECT @Error=ERROR_MESSAGE()
                                IF @@TRANCOUNT>0 ROLLBACK TRANSACTION
							END CATCH
                            IF @Error<>''
                                RAISERROR(@Error,16,1)
                            SELECT @nRet";
            // Only the header id is passed; operator, type and branch are read from BillIndex
            // inside the batch.
            Db.AddParameter("@billNumberID", draftID);
            int ret = Db.ExecuteIntSQL(sql);
            // Same success rule as PostBill: 0, or any code from -230 to -210.
            bool result = ret == 0 || ret >= -230 && ret <= -210;
            if (!result)
            {
                // Failures are only logged with id, code and dictionary text; no order row is
                // updated from here.
                LogUtils.InfoFormat(string.Format("WMS回传过账失败：单据ID:{0};code:{1};错误原因：{2}", draftID, ret, PostError.ContainsKey(ret) ? PostError[ret] : string.Format("其他过账错误：错误码{0}", ret)));
            }
            else {
                LogUtils.InfoFormat(string.Format("{0}WMS回传过账", draftID));
            }
                // Returns whether the posting counted as successful.
                return result;
        }

        /// <summary>
        /// Maps posting return codes to messages for PostBill and PostWMSBill; codes not listed get
        /// a generic text with the number. -9527 and -9528 match the batches' own early exits.
        /// -90745 is PostBill's remapped -907, while PostWMSBill can still return -907 itself.
        /// </summary>
        private static Dictionary<int, string> PostError = new Dictionary<int, string>() { 
        { -1,"过账后会产生负库存"},
		{ 3,"系统还没有开账"},
		{ -18,"本张单据存在这样的商品：它过账后会造成相应批号/货位/自由项/浮动数量等产生负库存！"},
		{ -4,"过账后会产生负库存"},
		{ -5,"单据有商品没有成本单价，或成本单价小于0"},
		{ -15,"单据有商品没有成本单价，或成本单价小于0"},
		{ -16,"单据有商品没有成本单价，或成本单价小于0"},
		{ 1688,"系统中的操作员数，超过了软件狗授权用户数"},
		{ 301,"单据日期必须大于或等于当前会计期间的起始日期"},
		{ 1111,"该单据不存在或已过账"},
		{ 818,"单据过账过程中，在进行数据完整性检测时出现问题"},
		{ 918,"如果过账将会造成单据中的账户余额为负"}
        ,{ -904,"序列号个数与商品数量不一致"}
        ,{ -907,"序列号的批号/效期/生产日期/货位/自由项等与库存序列号不一致"}
        ,{-9527 ,"分支结构已月结存不能过账"}
        ,{-9528 ,"分支结构已冻结不能过账"}
        ,{-90745 ,"序列号已存在"}
        };
    }
}
