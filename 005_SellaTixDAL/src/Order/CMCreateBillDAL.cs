/*
 * Moves e-shop order bills in Plu_EShopOrderBill through ERP bill creation, posting and delivery,
 * tracking each link in Plu_EShopBillRelation (order bills) or Plu_EShopStockBillRelation (stock
 * bills). A bill's OrderStatus or StockOrderStatus goes to 1 when a draft is created, 2 once the
 * linked ERP bill is found posted, and OrderStatus goes to 3 when delivery is recorded;
 * GetDeliveryBills sets statuses back to 0 when their links are gone. Every method works through
 * the inherited Db helper: parameters are added with AddParameter just before the statement that
 * uses them. PostBill and PostWMSBill open and close their own transaction, while the create
 * methods roll back a transaction the caller already opened when the draft fails.
 */
using Carpa.Web.Script;
using SellaTix.DAL.Order;
using System;
using System.Collections.Generic;
using System.Data;

namespace SellaTix.DAL.Order
{
    /// <summary>
    /// Data access for creating, syncing and posting ERP bills made from e-shop orders; all SQL
    /// runs through the Db helper from DALParent.
    /// </summary>
    public class CMCreateBillDAL : DALParent
    {
        public CMCreateBillDAL()
            : base()
        { }

        public CMCreateBillDAL(Carpa.Web.Script.DbHelper db)
            : base(db)
        { }

        /// <summary>
        /// 生成单据
        /// </summary>
        /// <param name="billIDs"></param>
        /// <param name="billType"></param>
        /// <param name="operatorID"></param>
        public long CreateBill(List<long> billIDs, int billType, string operatorID)
        {
            // This instance is replaced by the procedure call's out argument, so it only gives the
            // variable a starting value.
            IHashObject outPar = new Carpa.Web.Script.HashObject();
            IHashObject inPar = new Carpa.Web.Script.HashObject();
            // IDs are passed as one comma-separated string, e.g. [101, 102] becomes "101,102".
            inPar["BillCodeStr"] = string.Join(",", billIDs);
            inPar["Vchtype"] = billType;

			inPar["OperatorID"] = operatorID;

            inPar["outErrormsg"] = "";

			//调用订单接口
			int ret = Db.ExecuteOutputParameterProcedureAndReturnValue("P_Inf_QQDInterface_BillDraft_25821", out outPar, inPar);
            // The procedure's return value is the created draft number; zero or a negative value
            // means no draft and is turned into 0, e.g. ret = -1 gives number = 0.
            long number = ret > 0 ? ret : 0;

            // An empty string is the default when the procedure gives no message, so the error
            // branch below is skipped in that case.
            string error = outPar.GetValue<string>("outErrormsg", string.Empty);

            if (number > 0)
            {
                // Joining with "),(" turns the IDs into row constructors, e.g. [101, 102] gives
                // VALUES(101),(102); billIDs must hold at least one ID or the VALUES list is
                // empty. Each bill then gets a relation row to the new draft, OrderStatus 1 with
                // ErrMsg cleared, and a log entry.
                string sql = string.Format(@"DECLARE @billIDList TABLE(billID BIGINT) INSERT INTO @billIDList VALUES({0})
                                     INSERT INTO dbo.Plu_EShopBillRelation( BillID ,LCBillNO ,LCBillType)
                                     SELECT billID,@BillNumberID,@billType FROM @billIDList
                                     UPDATE e SET OrderStatus=1,ErrMsg='' FROM Plu_EShopOrderBill e INNER JOIN @billIDList l ON e.billID=l.billID 
                                     INSERT INTO dbo.Plu_EShopOrderLog( BillID, LogTime, Content )
                                     SELECT billID,@OperateTime,'生成单据' FROM @billIDList
                                    ", string.Join("),(", billIDs));
                Db.AddParameter("@BillNumberID", number);
                Db.AddParameter("@BillType", billType);
                // Local server time is stored as the log time.
                Db.AddParameter("@OperateTime", DateTime.Now);
                Db.ExecuteNonQuerySQL(sql);
            }
            else if (!string.IsNullOrEmpty(error))
            {
                // Rolling back first means the ErrMsg update below runs outside the caller's
                // transaction, so the message is kept rather than undone with it.
                if (Db.HasBegunTransaction)
                    Db.RollbackTransaction();

                // Only bills still at OrderStatus 0 get the message, so a bill that already has a
                // draft keeps its cleared ErrMsg.
                string sql = string.Format(@"DECLARE @billIDList TABLE(billID BIGINT) INSERT INTO @billIDList VALUES({0})
                                     UPDATE e SET ErrMsg=@ErrMsg FROM Plu_EShopOrderBill e INNER JOIN @billIDList l ON e.billID=l.billID AND OrderStatus=0
                                    ", string.Join("),(", billIDs));
                Db.AddParameter("@ErrMsg", error);
                Db.ExecuteNonQuerySQL(sql);
            }

            // Returns 0 on failure. When the procedure fails without a message, nothing is written
            // and no transaction is rolled back.
            return number;
        }

        /// <summary>
        /// 生成单据
        /// </summary>
        /// <param name="billIDs"></param>
        /// <param name="billType"></param>
        /// <param name="operatorID"></param>
        /// <returns></returns>
        public long CreateStockBill(List<long> billIDs, int billType, string operatorID)
        {
            // Same flow as CreateBill, but the links go to Plu_EShopStockBillRelation and the
            // status used is StockOrderStatus.
            IHashObject outPar = new Carpa.Web.Script.HashObject();
            IHashObject inPar = new Carpa.Web.Script.HashObject();
            inPar["BillCodeStr"] = string.Join(",", billIDs);
            inPar["Vchtype"] = billType;

            inPar["OperatorID"] = operatorID;

            inPar["outErrormsg"] = "";

            //调用订单接口
            int ret = Db.ExecuteOutputParameterProcedureAndReturnValue("P_Inf_QQDInterface_BillDraft_25821", out outPar, inPar);
            // A non-positive return is treated as no stock draft, e.g. ret = 0 gives 0.
            long number = ret > 0 ? ret : 0;

            string error = outPar.GetValue<string>("outErrormsg", string.Empty);

            if (number > 0)
            {
                // On success each bill gets a stock relation row, StockOrderStatus 1 and a log
                // entry; the VALUES list is built from the IDs as in CreateBill.
                string sql = string.Format(@"DECLARE @billIDList TABLE(billID BIGINT) INSERT INTO @billIDList VALUES({0})
                                     INSERT INTO dbo.Plu_EShopStockBillRelation( BillID ,LCBillNO ,LCBillType)
                                     SELECT billID,@BillNumberID,@billType FROM @billIDList
                                     UPDATE e SET StockOrderStatus=1,ErrMsg='' FROM Plu_EShopOrderBill e INNER JOIN @billIDList l ON e.billID=l.billID 
                                     INSERT INTO dbo.Plu_EShopOrderLog( BillID, LogTime, Content )
                                     SELECT billID,@OperateTime,'生成实仓单据' FROM @billIDList
                                    ", string.Join("),(", billIDs));
                Db.AddParameter("@BillNumberID", number);
                Db.AddParameter("@BillType", billType);
                Db.AddParameter("@OperateTime", DateTime.Now);
                Db.ExecuteNonQuerySQL(sql);
            }
            else if (!string.IsNullOrEmpty(error))
            {
                // The caller's transaction is rolled back before the error is stored, so the
                // stored error survives.
                if (Db.HasBegunTransaction)
                    Db.RollbackTransaction();

                // The stored message is prefixed so it can be told apart from order-bill errors in
                // the same ErrMsg column, and only bills at StockOrderStatus 0 are touched.
                string sql = string.Format(@"DECLARE @billIDList TABLE(billID BIGINT) INSERT INTO @billIDList VALUES({0})
                                     UPDATE e SET ErrMsg='实仓单据生成失败：'+@ErrMsg FROM Plu_EShopOrderBill e INNER JOIN @billIDList l ON e.billID=l.billID AND StockOrderStatus=0
                                    ", string.Join("),(", billIDs));
                Db.AddParameter("@ErrMsg", error);
                Db.ExecuteNonQuerySQL(sql);
            }
            return number;
        }

        /// <summary>
        /// 获取超管的TypeID
        /// </summary>
        /// <returns></returns>
        public string GetAdminTypeID()
        {
            // TOP 1 without ORDER BY, so with several managers any one of their etypeid values can
            // be returned.
            DataRow dr = Db.ExecuteFirstRowSQL("SELECT TOP 1 etypeid FROM T_GBL_LoginUser WHERE ismanager=1");
            // Having no manager row is treated as an error rather than returning an empty ID.
            if (dr == null)
                throw new Exception("未查询到超级用户");
            // The first column is returned as text whatever its database type.
            return dr[0].ToString();
        }

        /// <summary>
        /// 同步单据状态并获取已生成单据的BillID
        /// </summary>
        /// <param name="isOrder"></param>
        /// <returns></returns>
        public List<long> GetDeliveryBills(bool isOrder)
        {
            // Filled from the final SELECT of the batch below.
            List<long> bills = new List<long>();
            // Added only when isOrder is true. For LCBillType 151 it re-links relations whose
            // LCBillNO is missing from DlyndxOrder to the DlyndxOrder row whose Number equals the
            // order code, then sets OrderStatus 2 where the linked row has draft 2 or 4.
            string orderERP = @"UPDATE r SET r.LCBillNO=d.Vchcode
                FROM dbo.Plu_EShopBillRelation r
                INNER JOIN Plu_EShopOrderBill b ON r.BillID=b.BillID
                INNER JOIN DlyndxOrder d ON d.Number=b.OrderCode
                WHERE OrderStatus<2 AND LCBillType=151 AND NOT EXISTS(SELECT 1 FROM dbo.DlyndxOrder WHERE Vchcode=r.LCBillNO)

                UPDATE b SET OrderStatus=2,ErrMsg=''
                FROM dbo.Plu_EShopBillRelation r
                INNER JOIN Plu_EShopOrderBill b ON r.BillID=b.BillID
                INNER JOIN DlyndxOrder d ON d.Vchcode=r.LCBillNO
                WHERE  LCBillType=151 AND OrderStatus=1 AND draft IN(2,4) ";
            // Runs in order: re-link order and stock relations to Dlyndx rows by Number, mark
            // matching bills as status 2, delete relations whose bill number and type no longer
            // match a Dlyndx row (and, with isOrder, no DlyndxOrder row either), and reset
            // statuses to 0 where no relation is left. Re-linking comes before deleting so a
            // renumbered bill with the same Number stays linked. Status 3 bills are never deleted
            // or reset. The batch ends by selecting every bill at OrderStatus 2.
            string ERP = @"UPDATE r SET r.LCBillNO=d.Vchcode
                FROM dbo.Plu_EShopBillRelation r
                INNER JOIN Plu_EShopOrderBill b ON r.BillID=b.BillID
                INNER JOIN Dlyndx d ON d.Number=b.OrderCode
                WHERE OrderStatus<2 AND LCBillType NOT IN(151) AND NOT EXISTS(SELECT 1 FROM dbo.Dlyndx WHERE Vchcode=r.LCBillNO)

                UPDATE b SET OrderStatus=2,ErrMsg=''
                FROM dbo.Plu_EShopBillRelation r
                INNER JOIN Plu_EShopOrderBill b ON r.BillID=b.BillID
                INNER JOIN Dlyndx d ON d.Vchcode=r.LCBillNO
                WHERE  LCBillType NOT IN(151) AND OrderStatus=1 AND draft IN(2,4)  

                UPDATE r SET r.LCBillNO=d.Vchcode
                FROM dbo.Plu_EShopStockBillRelation r
                INNER JOIN Plu_EShopOrderBill b ON r.BillID=b.BillID
                INNER JOIN Dlyndx d ON d.Number=b.OrderCode
                WHERE StockOrderStatus<2 AND NOT EXISTS(SELECT 1 FROM dbo.Dlyndx WHERE Vchcode=r.LCBillNO)

                UPDATE b SET StockOrderStatus=2
                FROM dbo.Plu_EShopStockBillRelation r
                INNER JOIN Plu_EShopOrderBill b ON r.BillID=b.BillID
                INNER JOIN Dlyndx d ON d.Vchcode=r.LCBillNO
                WHERE StockOrderStatus=1 AND draft IN(2,4)  

                DELETE r FROM dbo.Plu_EShopStockBillRelation r
                INNER JOIN dbo.Plu_EShopOrderBill b ON r.BillID = b.BillID
                WHERE NOT EXISTS(SELECT 1 FROM dbo.Dlyndx WHERE Vchcode=r.LCBillNO AND r.LCBillType=VchType) AND b.StockOrderStatus<3 AND StockOrderStatus>0

                " + (isOrder ? orderERP : string.Empty) + @"
                DELETE r FROM dbo.Plu_EShopBillRelation r
                INNER JOIN dbo.Plu_EShopOrderBill b ON r.BillID = b.BillID
                WHERE NOT EXISTS(SELECT 1 FROM dbo.Dlyndx WHERE Vchcode=r.LCBillNO AND r.LCBillType=VchType) AND b.OrderStatus<3 AND OrderStatus>0
                        " + (isOrder ? "AND NOT EXISTS(SELECT 1 FROM dbo.DlyndxOrder WHERE Vchcode=r.LCBillNO AND r.LCBillType=VchType)" : string.Empty) + @" 

                DELETE r FROM dbo.Plu_EShopStockBillRelation r
                INNER JOIN dbo.Plu_EShopOrderBill b ON r.BillID = b.BillID
                WHERE NOT EXISTS(SELECT 1 FROM dbo.Dlyndx WHERE Vchcode=r.LCBillNO AND r.LCBillType=VchType) AND b.StockOrderStatus<3 AND StockOrderStatus>0

                UPDATE dbo.Plu_EShopOrderBill SET OrderStatus=0,ErrMsg=''
                WHERE NOT EXISTS(SELECT 1 FROM Plu_EShopBillRelation WHERE BillID=Plu_EShopOrderBill.BillID) AND OrderStatus<3 AND OrderStatus>0   

                UPDATE dbo.Plu_EShopOrderBill SET StockOrderStatus=0
                WHERE NOT EXISTS(SELECT 1 FROM Plu_EShopStockBillRelation WHERE BillID=Plu_EShopOrderBill.BillID) AND StockOrderStatus<3 AND StockOrderStatus>0    

                SELECT BillID FROM Plu_EShopOrderBill WITH(NOLOCK) WHERE OrderStatus=2";

            // Only the closing SELECT returns rows; the updates and deletes before it just change
            // data.
            DataTable orders = Db.ExecuteSQL(ERP);
            foreach (DataRow item in orders.Rows)
            {
                // The BillID column is read as a long.
                bills.Add(Convert.ToInt64(item[0]));
            }
            return bills;
        }

        /// <summary>
        /// 更新订单状态
        /// </summary>
        /// <param name="successBillIDs"></param>
        public void UpdateOrderDeliveryStatus(List<long> successBillIDs)
        {
            // Sets OrderStatus 3 on the given bills and logs each one; the IDs go into VALUES the
            // same way as in CreateBill, so the list must not be empty.
            string sql = @"DECLARE @billIDList TABLE(billID BIGINT) INSERT INTO @billIDList VALUES({0})
                            UPDATE e SET OrderStatus=3 FROM Plu_EShopOrderBill e INNER JOIN @billIDList l ON e.billID=l.billID 
                            INSERT INTO dbo.Plu_EShopOrderLog( BillID, LogTime, Content )
                            SELECT billID,@OperateTime,'业务同步中心订单结存' FROM @billIDList";
            Db.AddParameter("@OrderStatus", 3);
            Db.AddParameter("@OperateTime", DateTime.Now);
            // The IDs fill {0}, e.g. [7, 8] gives VALUES(7),(8).
            Db.ExecuteNonQuerySQL(string.Format(sql, string.Join("),(", successBillIDs)));
        }
        /// <summary>
        /// 获取送货信息
        /// </summary>
        /// <param name="bills">单据</param>
        /// <param name="type">类型（0：对应BillID,1：对应单据编号）</param>
        public DataTable GetDeliveryInfo(List<long> bills, int type, bool isOrder)
        {
            // By default only Dlyndx is searched; with isOrder the union below also covers
            // DlyndxOrder.
            string vchcode = "dbo.Dlyndx";
            if (isOrder)
            {
                vchcode = "(SELECT Number,VchType,VchCode FROM Dlyndx UNION ALL SELECT Number,VchType,VchCode FROM DlyndxOrder )";
            }
            // {1} is the bill source and {0} the ID filter. Only bills at OrderStatus 2 with a
            // relation that matches both bill type and code are returned; OrderType 1 is reported
            // as 'normal' and any other value as 'aftersale'.
            string sql = @"SELECT ndx.Number ErpOrderCode,e.BillID,e.OrderCode,CASE WHEN e.OrderType=1 THEN 'normal' ELSE 'aftersale' END OrderType 
                        FROM {1} ndx 
                        INNER JOIN dbo.Plu_EShopBillRelation r ON ndx.VchType=r.LCBillType AND ndx.Vchcode=r.LCBillNO
                        INNER JOIN dbo.Plu_EShopOrderBill e ON e.BillID=r.BillID  WHERE OrderStatus=2 AND {0}";
            // type 0 filters on BillID, any other value on the ERP VchCode, e.g. type 0 with [5,
            // 6] gives "e.BillID IN (5,6)".
            return Db.ExecuteSQL(string.Format(sql, string.Format("{0} IN ({1})", type == 0 ? "e.BillID" : "ndx.VchCode", string.Join(",", bills)), vchcode));
        }


		/// <summary>
		/// Posts one draft and re-points its relation rows to the posted bill code; returns true on
		/// success and puts the new code in billPostData.DraftID.
		/// </summary>
		public bool PostBill(Model.Entity.Order.BillPostData billPostData)
		{
			// The transaction is opened here and is committed or rolled back on every path,
			// including exceptions.
			Db.BeginTransaction();
			try
			{
				// A non-positive VchType is looked up from Dlyndx first. A positive @Ret is the
				// posted bill code: the stock relation is checked first, and only when no stock
				// link exists is the order relation updated. Either way the links move from the
				// draft code to @Ret, the status becomes 2 and a log row is written. The final
				// SELECT returns the code and the message.
				string sql = @" DECLARE @Ret BIGINT=0,@ErrorMsg VARCHAR(max)=''
                            IF @VchType<=0
                                SELECT @VchType=VchType FROM dbo.Dlyndx WHERE Vchcode=@VchCode
                            EXEC @Ret= P_Inf_QQDInterface_BillProcess_25821 @VchCode=@VchCode,@VchType=@VchType,@outErrormsg=@ErrorMsg OUTPUT
                            IF @Ret>0
                            BEGIN
                                IF EXISTS(SELECT 1 FROM Plu_EShopStockBillRelation WHERE LCBillNO=@VchCode AND LCBillType=@VchType)
                                BEGIN
                                    UPDATE Plu_EShopStockBillRelation SET LCBillNO=@Ret WHERE LCBillNO=@VchCode
	                                UPDATE dbo.Plu_EShopOrderBill SET StockOrderStatus=2 where BillID IN (SELECT BillID FROM Plu_EShopStockBillRelation WHERE LCBillNO=@Ret AND LCBillType=@VchType)
                                    INSERT INTO dbo.Plu_EShopOrderLog( BillID, LogTime, Content ) SELECT billID,@OperateTime,'业务同步中心实仓单据过账' FROM Plu_EShopStockBillRelation WHERE LCBillNO=@Ret AND LCBillType=@VchType
                                END
                                ELSE
                                BEGIN
                                    UPDATE Plu_EShopBillRelation SET LCBillNO=@Ret WHERE LCBillNO=@VchCode
	                                UPDATE dbo.Plu_EShopOrderBill SET OrderStatus=2,ErrMsg='' where BillID IN (SELECT BillID FROM Plu_EShopBillRelation WHERE LCBillNO=@Ret AND LCBillType=@VchType)
                                    INSERT INTO dbo.Plu_EShopOrderLog( BillID, LogTime, Content ) SELECT billID,@OperateTime,'业务同步中心单据过账' FROM Plu_EShopBillRelation WHERE LCBillNO=@Ret AND LCBillType=@VchType
                                END
                            END
                            SELECT @Ret,@ErrorMsg";
				Db.AddParameter("@VchCode", billPostData.DraftID);
				Db.AddParameter("@VchType", billPostData.BillType);
				Db.AddParameter("@OperateTime", DateTime.Now);
				System.Data.DataTable[] tables = Db.ExecuteSQLEx(sql);
				// The code and message come from the last result set, which is the batch's closing
				// SELECT.
				System.Data.DataRow dr = tables[tables.Length - 1].Rows[0];

				int vchCode = Convert.ToInt32(dr[0]);
				bool ret = vchCode > 0;
				if (vchCode > 0)
				{
					Db.CommitTransaction();
					// The caller sees the posted code in place of the draft ID.
					billPostData.DraftID = vchCode;
				}
				else
				{
					Db.RollbackTransaction();
				}

				// DraftID is still the draft code here, so the error is matched to order relations
				// by the draft code and type; it is written after the rollback, so it is kept.
				if (!ret)
				{
					string errorMsg = dr[1].ToString();
					Db.AddParameter("@vchCode", billPostData.DraftID);
					Db.AddParameter("@VchType", billPostData.BillType);
					Db.AddParameter("@Error", "过账错误：" + errorMsg);
					Db.ExecuteNonQuerySQL(@" UPDATE dbo.Plu_EShopOrderBill SET ErrMsg=@Error where BillID IN (SELECT BillID FROM Plu_EShopBillRelation WHERE LCBillNO=@vchCode AND LCBillType=@VchType)");
				}

				return ret;
			}
			catch (Exception ex)
			{
				// Rolls back only if the failure came before commit or rollback, then rethrows.
				if (Db.HasBegunTransaction)
					Db.RollbackTransaction();
				throw ex;
			}
		}

        /// <summary>
        /// 修改单据编号
        /// </summary>
        /// <param name="oldVchCode"></param>
        /// <param name="newVchCode"></param>
        public void UpdateBillvchCode(long oldVchCode, long newVchCode)
        {
            try
            {
                // The bill type is read from the new code, which must already exist in Dlyndx.
                string VchCdoeSql = @" SELECT Vchtype AS BillType FROM Dlyndx WHERE Vchcode = @Vchcode  ";
                Db.AddParameter("@Vchcode", newVchCode);
                int BillType = Convert.ToInt32(Db.SelectFirstRow(VchCdoeSql)["BillType"]);
                // Renames the bill number in the WMS in-order tables and the WMS log.
                string SaleSql = @"  update Plu_WMSInOrder set BillNO = @NewVchcode where BillNO = @OldVchcode
                                         update Plu_WMSInOrderDetail set BillNO = @NewVchcode where BillNO = @OldVchcode
                                         update Plu_WMSOrderLog set BillNO = @NewVchcode where BillNO = @OldVchcode ";
                // Renames the bill number in the WMS out-order, log, package and buy-info tables.
                string PurcSql = @" 
                                         update Plu_WMSOutOrder set BillNO = @NewVchcode where BillNO = @OldVchcode
                                         update Plu_WMSOutOrderDetail set BillNO = @NewVchcode where BillNO = @OldVchcode 
                                         update Plu_WMSOrderLog set BillNO = @NewVchcode where BillNO = @OldVchcode 
                                         update Plu_OrderPackage set BillNO = @NewVchcode where BillNO = @OldVchcode 
                                         update Plu_WMSBuyInfo set Vchcode = @NewVchcode where Vchcode = @OldVchcode ";
                Db.AddParameter("@OldVchcode", oldVchCode);
                Db.AddParameter("@NewVchcode", newVchCode);
                // Type 21 runs both batches. The log table is updated in both, but the second pass
                // finds no rows left with the old number. Types 11, 6 and 9 use only the out-order
                // batch, and every other type only the in-order batch.
                if(BillType == 21)
                {
                    Db.ExecuteNonQuerySQL(SaleSql + PurcSql);
                }
                else if(BillType == 11 || BillType == 6 || BillType == 9)
                {
                    Db.ExecuteNonQuerySQL(PurcSql);
                }
                else
                {
                    Db.ExecuteNonQuerySQL(SaleSql); 
                }
            }
            catch (Exception ex)
            {
                // The message is logged before rethrowing, so the caller still has to handle the
                // failure.
                Utils.LogUtils.ErrorFormat("财贸-修改WMS的Vchcode单据编号异常信息：{0}", ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// WMS回传单据过账
        /// </summary>
        /// <param name="draftID"></param>
        /// <returns></returns>
        public bool PostWMSBill(ref long draftID)
        {
            // Posts a bill sent back from WMS; on success draftID is replaced with the posted code
            // through ref.
            Db.BeginTransaction();
            try
            {
                // A bill whose draft flag is already 2 is not processed again: its own code is
                // returned as the result, so it counts as success and draftID stays the same. With
                // no Dlyndx row, @VchType stays 0 and the procedure is still called.
                string sql = @" DECLARE @VchType INT=0,@Ret BIGINT=0,@ErrorMsg VARCHAR(max)='',@Draft INT=1
                            SELECT @VchType=VchType,@Draft=draft FROM dbo.Dlyndx WHERE Vchcode=@VchCode
                            IF @Draft=2
                            BEGIN
                                SELECT @VchCode
                                RETURN
                            END
                            EXEC @Ret= P_Inf_QQDInterface_BillProcess_25821 @VchCode=@VchCode,@VchType=@VchType,@outErrormsg=@ErrorMsg OUTPUT
                            SELECT @Ret Ret ,@ErrorMsg ErrorMsg ";
                Db.AddParameter("@VchCode", draftID);
                Db.AddParameter("@OperateTime", DateTime.Now);
                DataTable[] tables = Db.ExecuteSQLEx(sql);
                DataRow dr = tables[tables.Length - 1].Rows[0];

                // Any positive value is success, whether it is a newly posted code or the
                // unchanged code from the draft 2 path.
                int vchCode = Convert.ToInt32(dr[0]);
                bool ret = vchCode > 0;

                if (ret)
                {
                    // draftID is updated before commit, so the caller gets the posted code.
                    draftID = vchCode;
                    Db.CommitTransaction();
                }
                else
                {
                    // On failure the procedure's message and the original code are logged, and no
                    // ErrMsg is written.
                    Utils.LogUtils.ErrorFormat("WMS回传过账失败：{0}，VchCode：{1}", dr[1], draftID);
                    Db.RollbackTransaction();
                }
                return ret;
            }
            catch (Exception ex)
            {
                // Any transaction still open is rolled back before the exception is rethrown.
                if (Db.HasBegunTransaction)
                    Db.RollbackTransaction();
                throw ex;
            }
        }
    }
}
