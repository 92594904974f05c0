/*
 * Moves e-shop orders in Plu_EShopOrderBill through OrderStatus values by calling stored
 * procedures and SQL through the inherited Db helper, and logs each step to Plu_EShopOrderLog.
 * CreateBill asks GenerateQQDBill for one ERP voucher per batch of orders, records the link in
 * Plu_EShopBillRelation and sets status 1. PostBill runs TallyQQDBill in its own transaction and
 * moves the linked orders to 2. GetDeliveryBills reconciles statuses against DlyNdx and returns
 * the orders at 2. GetDeliveryInfo and UpdateOrderDeliveryStatus (status 3) then work on those
 * orders. Parameters are added to Db just before the statement that uses them.
 */
using Carpa.Web.Script;
using System;
using System.Collections.Generic;
using System.Data;

namespace SellaTix.DAL.Order
{
    public class FuZNetCreateBillDAL : DALParent
    {
        public SellaTix.Model.SysSet.SysSetModel SysConfig;
        public FuZNetCreateBillDAL()
        {
        }

        public FuZNetCreateBillDAL(DbHelper db)
            : base(db)
        {
        }

        /// <summary>
        /// Runs one batch of statements and returns the BillIDs left at OrderStatus 2, or an empty
        /// list when there are none.
        /// </summary>
        public List<long> GetDeliveryBills()
        {
            var ls = new List<long>();

            // The order of the statements matters. First, orders below 2 whose linked DlyNdx
            // voucher (matched on code and type) has draft=2 move to 2. Next, relations whose
            // voucher code is gone from DlyNdx are deleted for orders at 1 or 2. Then orders at 1
            // or 2 with no relation left are reset to 0. Only after that are the status-2 IDs
            // read.
            string sql = @"UPDATE b SET OrderStatus=2,ErrMsg=''
                        FROM dbo.Plu_EShopOrderBill b
                        INNER JOIN dbo.Plu_EShopBillRelation r ON r.BillID = b.BillID
                        INNER JOIN dbo.DlyNdx bi ON r.LCBillNO=bi.vchCode AND r.LCBillType=bi.VchType
                        WHERE b.OrderStatus<2 AND bi.draft=2

                        DELETE r FROM dbo.Plu_EShopBillRelation r
                        INNER JOIN dbo.Plu_EShopOrderBill b ON r.BillID = b.BillID
                        WHERE NOT EXISTS(SELECT 1 FROM DlyNdx WHERE vchCode=r.LCBillNO) AND b.OrderStatus<3 AND OrderStatus>0

                        UPDATE dbo.Plu_EShopOrderBill SET OrderStatus=0,ErrMsg=''
                        WHERE NOT EXISTS(SELECT 1 FROM Plu_EShopBillRelation WHERE BillID=Plu_EShopOrderBill.BillID) AND OrderStatus<3 AND OrderStatus>0

                        SELECT BillID FROM Plu_EShopOrderBill WITH(NOLOCK) WHERE OrderStatus=2";
            DataTable dt = Db.ExecuteSQL(sql);

            foreach (DataRow row in dt.Rows)
            {
                // Column 0 of the final SELECT is BillID.
                ls.Add(Convert.ToInt64(row[0]));
            }

            return ls;
        }

        public void UpdateOrderDeliveryStatus(List<long> successBillIDs)
        {
            // {0} gets the IDs joined by "),(", so [5, 8] becomes VALUES(5),(8), one table row per
            // ID. The list must not be empty, because VALUES() is not valid SQL.
            string sql = @"DECLARE @billIDList TABLE(billID BIGINT) INSERT INTO @billIDList VALUES({0})
                            UPDATE e SET OrderStatus=3 FROM Plu_EShopOrderBill e INNER JOIN @billIDList l ON e.billID=l.billID 
                            INSERT INTO dbo.Plu_EShopOrderLog( BillID, LogTime, Content )
                            SELECT billID,@OperateTime,'业务同步中心订单结存' FROM @billIDList";
            Db.AddParameter("@OrderStatus", 3);
            Db.AddParameter("@OperateTime", DateTime.Now);
            Db.ExecuteNonQuerySQL(string.Format(sql, string.Join("),(", successBillIDs)));
        }

        /// <summary>
        /// Returns the ERP voucher code created for the whole batch, or 0 when the procedure
        /// reports an error.
        /// </summary>
        public long CreateBill(List<long> billIDs, bool goPost, int billType)
        {
            IHashObject inputPamars = new HashObject();
            // The procedure takes the IDs as one comma-separated string, e.g. [5, 8] becomes
            // "5,8".
            inputPamars["OrderVchCode"] = string.Join(",", billIDs);

            IHashObject resultParams = new HashObject();
            var errNumber = Db.ExecuteOutputParameterProcedureAndReturnValue("GenerateQQDBill", out resultParams, inputPamars);
            // The voucher code is used only when the return value is exactly 0; any other value
            // yields 0 whatever ErpVchCode holds.
            long BillNumberID = errNumber == 0 ? resultParams.GetValue<long>("ErpVchCode", 0) : 0;
            string errmsg = resultParams.GetValue<string>("ErrMsg", string.Empty);

            if (BillNumberID > 0)
            {
                // Each order gets a relation row to the new voucher and billType, moves to
                // OrderStatus 1 with ErrMsg cleared, and gets a log entry.
                string sql = string.Format(
                                    @"DECLARE @billIDList TABLE(billID BIGINT) INSERT INTO @billIDList VALUES({0})
                                     INSERT INTO dbo.Plu_EShopBillRelation( BillID ,LCBillNO ,LCBillType)
                                     SELECT billID,@BillNumberID,@billType FROM @billIDList
                                     UPDATE e SET OrderStatus=1,ErrMsg='' FROM Plu_EShopOrderBill e INNER JOIN @billIDList l ON e.billID=l.billID 
                                     INSERT INTO dbo.Plu_EShopOrderLog( BillID, LogTime, Content )
                                     SELECT billID,@OperateTime,'生成单据' FROM @billIDList
                                    ", string.Join("),(", billIDs));
                Db.AddParameter("@BillNumberID", BillNumberID);
                Db.AddParameter("@BillType", billType);
                Db.AddParameter("@OperateTime", DateTime.Now);
                Db.ExecuteNonQuerySQL(sql);
            }
            else
            {
                //失败回滚
                if (Db.HasBegunTransaction)
                {
                    // A transaction opened by the caller is rolled back before the error text is
                    // written.
                    Db.RollbackTransaction();
                }

                if (!string.IsNullOrEmpty(errmsg))
                {
                    // Only orders still at OrderStatus 0 receive the message; orders already
                    // further along keep their state.
                    string sql = string.Format(
                                                        @"DECLARE @billIDList TABLE(billID BIGINT) INSERT INTO @billIDList VALUES({0})
                                     UPDATE e SET ErrMsg=@ErrMsg FROM Plu_EShopOrderBill e INNER JOIN @billIDList l ON e.billID=l.billID AND OrderStatus=0
                                    ", string.Join("),(", billIDs));
                    Db.AddParameter("@ErrMsg", errmsg);
                    Db.ExecuteNonQuerySQL(sql);
                }
            }

            return BillNumberID;
        }

        public DataTable GetDeliveryInfo(List<long> bills, int type)
        {
            string sql = @"SELECT ndx.Number ErpOrderCode,e.BillID,e.OrderCode,CASE WHEN e.OrderType=1 THEN 'normal' ELSE 'aftersale' END OrderType FROM dbo.Dlyndx ndx 
                        INNER JOIN dbo.Plu_EShopBillRelation r ON ndx.VchType=r.LCBillType AND ndx.Vchcode=r.LCBillNO
                        INNER JOIN dbo.Plu_EShopOrderBill e ON e.BillID=r.BillID  WHERE OrderStatus=2 AND {0}";
            // With type 0 and [5, 8] this gives "e.BillID IN (5,8)"; any other type filters on
            // ndx.VchCode instead. An empty list gives IN (), which is not valid SQL.
            string strWht = string.Format(@"{0} IN ({1})", type == 0 ? "e.BillID" : "ndx.VchCode", string.Join(",", bills));
            return Db.ExecuteSQL(string.Format(sql, strWht));
        }

        /// <summary>
        /// 过账
        /// </summary>
        /// <param name="draftID"></param>
        /// <returns></returns>
        public bool PostBill(ref long draftID, int type = 0)
        {
            // Posting and the status update share this transaction. It commits when TallyQQDBill
            // returns 0 and rolls back otherwise. draftID is not changed by this method.
            Db.BeginTransaction();
            try
            {
                IHashObject inputParams = new HashObject();
                inputParams["ErpVchCode"] = draftID;
                IHashObject resultParams = new HashObject();
                var errNumber = Db.ExecuteOutputParameterProcedureAndReturnValue("TallyQQDBill", out resultParams, inputParams);

                string errmsg = resultParams.GetValue<string>("ErrMsg", string.Empty);

                // Only for type 0: orders linked to this voucher through LCBillNO move to
                // OrderStatus 2 and get a log row, within the posting transaction.
                if (errNumber == 0 && type == 0)
                {
                    Db.AddParameter("@vchCode", draftID);
                    Db.AddParameter("@OperateTime", DateTime.Now);
                    string sql = @"UPDATE dbo.Plu_EShopOrderBill SET OrderStatus=2,ErrMsg='' where BillID IN (SELECT BillID FROM Plu_EShopBillRelation WHERE LCBillNO=@vchCode)
                                INSERT INTO dbo.Plu_EShopOrderLog( BillID, LogTime, Content ) SELECT billID,@OperateTime,'业务同步中心单据过账' FROM Plu_EShopBillRelation WHERE LCBillNO=@vchCode";
                    Db.ExecuteNonQuerySQL(sql);
                }

                if (errNumber == 0)
                {
                    Db.CommitTransaction();
                }
                else
                {
                    Db.RollbackTransaction();
                }

                //过账失败，更新错误信息
                if (errNumber != 0 && type == 0)
                {
                    // This runs after the rollback, so the prefixed error text is kept on every
                    // order linked to the voucher.
                    Db.AddParameter("@vchCode", draftID);
                    Db.AddParameter("@Error", "过账错误：" + errmsg);
                    Db.ExecuteNonQuerySQL(" UPDATE dbo.Plu_EShopOrderBill SET ErrMsg=@Error where BillID IN (SELECT BillID FROM Plu_EShopBillRelation WHERE LCBillNO=@vchCode)");
                }
                else if (errNumber != 0 && type == 1)
                {
                    // For type 1 a failure is only logged; order rows are left untouched.
                    Utils.LogUtils.InfoFormat(string.Format("WMS回传过账失败：单据ID:{0};错误原因：{1}", draftID, errmsg));
                }

                if (errNumber == 0)
                {
                    Utils.LogUtils.InfoFormat(string.Format("{0}过账成功", draftID));
                }

                // True exactly when the procedure returned 0.
                return errNumber == 0;
            }
            catch (Exception ex)
            {
                // Any exception rolls back a still-open transaction and is passed on to the
                // caller.
                if (Db.HasBegunTransaction)
                {
                    Db.RollbackTransaction();
                }
                throw ex;
            }
        }

        /// <summary>
        /// 获取Ndx单据类型
        /// </summary>
        /// <param name="draftID">草拟ID</param>
        /// <returns></returns>
        public int GetBillType(object draftID)
        {
            // Returns the VchType of the DlyNdx row whose Vchcode equals draftID, or 0 when there
            // is no such row.
            Db.AddParameter("@DraftID", draftID);
            var dr = Db.ExecuteFirstRowSQL("select vchtype from dlyndx where Vchcode=@draftID");
            if (dr != null)
            {
                return Convert.ToInt32(dr[0]);
            }
            return 0;
        }
    }
}
