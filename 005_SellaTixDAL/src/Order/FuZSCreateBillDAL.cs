/*
 * Moves e-shop orders in Plu_EShopOrderBill through OrderStatus values by calling stored
 * procedures and SQL through the inherited Db helper, logging steps to Plu_EShopOrderLog.
 * CreateBill calls QQDOnlineDlyCreatedly and stores both the new voucher's code and its Number in
 * Plu_EShopBillRelation, setting status 1. PostBill calls QQDBakdlyCreateDly, which returns a new
 * voucher code. That code replaces the old one in the relations, the orders move to 2, and the
 * caller's draftID is updated. GetDeliveryBills uses the stored Number to re-link relations whose
 * voucher code has vanished, then returns status-2 orders. PostBill opens no transaction of its
 * own.
 */
using Carpa.Web.Script;
using System;
using System.Collections.Generic;
using System.Data;

namespace SellaTix.DAL.Order
{
    public class FuZSCreateBillDAL : DALParent
    {
        public SellaTix.Model.SysSet.SysSetModel SysConfig;
        public FuZSCreateBillDAL()
        {
        }

        public FuZSCreateBillDAL(DbHelper db)
            : base(db)
        {
        }

        /// <summary>
        /// Returns the BillIDs at OrderStatus 2 after the repair and promotion below, or an empty
        /// list.
        /// </summary>
        public List<long> GetDeliveryBills()
        {
            var ls = new List<long>();

            // The first UPDATE handles status-1 orders whose LCBillNO matches no DlyNdx row with
            // draft other than 3. It finds the voucher by the saved Number (LCBillCode) and stores
            // its Vchcode. The second UPDATE matches on that code, so it must run after the repair
            // to promote such orders to 2 when the voucher has draft=2.
            string sql = @"UPDATE r SET r.LCBillNO=d.Vchcode
                FROM dbo.Plu_EShopBillRelation r
                INNER JOIN Plu_EShopOrderBill b ON r.BillID=b.BillID
                INNER JOIN Dlyndx d ON d.Number=r.LCBillCode
                WHERE OrderStatus=1 AND draft<>3  AND NOT EXISTS(SELECT 1 FROM dbo.Dlyndx WHERE Vchcode=r.LCBillNO AND draft<>3 )

                UPDATE b SET OrderStatus=2
                FROM dbo.Plu_EShopBillRelation r
                INNER JOIN Plu_EShopOrderBill b ON r.BillID=b.BillID
                INNER JOIN Dlyndx d ON d.Vchcode=r.LCBillNO
                WHERE OrderStatus=1 AND draft=2

                SELECT BillID FROM Plu_EShopOrderBill WITH(NOLOCK) WHERE OrderStatus=2";
            DataTable dt = Db.ExecuteSQL(sql);

            foreach (DataRow row in dt.Rows)
            {
                ls.Add(Convert.ToInt64(row[0]));
            }

            return ls;
        }

        public void UpdateOrderDeliveryStatus(List<long> successBillIDs)
        {
            // An ID list of [5, 8] expands to VALUES(5),(8); an empty list produces VALUES(),
            // which is not valid SQL.
            string sql = @"DECLARE @billIDList TABLE(billID BIGINT) INSERT INTO @billIDList VALUES({0})
                            UPDATE e SET OrderStatus=3 FROM Plu_EShopOrderBill e INNER JOIN @billIDList l ON e.billID=l.billID 
                            INSERT INTO dbo.Plu_EShopOrderLog( BillID, LogTime, Content )
                            SELECT billID,@OperateTime,'业务同步中心订单结存' FROM @billIDList";
            Db.AddParameter("@OrderStatus", 3);
            Db.AddParameter("@OperateTime", DateTime.Now);
            Db.ExecuteNonQuerySQL(string.Format(sql, string.Join("),(", successBillIDs)));
        }
        /// <summary>
        /// Returns the new voucher code for the batch, or 0 when the procedure's return value is
        /// non-zero.
        /// </summary>
        public long CreateBill(List<long> billIDs, bool goPost, int billType)
        {
            IHashObject inputPamars = new HashObject();
            // IDs are sent as one comma-separated string, e.g. "5,8".
            inputPamars["OrderVchCode"] = string.Join(",", billIDs);

            IHashObject resultParams = new HashObject();
            var errNumber = Db.ExecuteOutputParameterProcedureAndReturnValue("QQDOnlineDlyCreatedly", out resultParams, inputPamars);
            long BillNumberID = errNumber == 0 ? resultParams.GetValue<long>("ErpVchCode", 0) : 0;
            string errmsg = resultParams.GetValue<string>("ErrMsg", string.Empty);

            if (BillNumberID > 0)
            {
                // The voucher's Number is copied into LCBillCode here. GetDeliveryBills relies on
                // it to find the voucher again if its code changes.
                string sql = string.Format(
                                    @"DECLARE @billIDList TABLE(billID BIGINT) INSERT INTO @billIDList VALUES({0})
                                     INSERT INTO dbo.Plu_EShopBillRelation( BillID ,LCBillNO,LCBillCode ,LCBillType)
                                     SELECT billID,@BillNumberID,(SELECT Number FROM dbo.Dlyndx WHERE Vchcode=@BillNumberID),@billType FROM @billIDList
                                     UPDATE e SET OrderStatus=1,ErrMsg='' FROM Plu_EShopOrderBill e INNER JOIN @billIDList l ON e.billID=l.billID 
                                     INSERT INTO dbo.Plu_EShopOrderLog( BillID, LogTime, Content )
                                     SELECT billID,@OperateTime,'生成单据' FROM @billIDList
                                    ", string.Join("),(", billIDs));
                Db.AddParameter("@BillNumberID", BillNumberID);
                Db.AddParameter("@BillType", billType);
                Db.AddParameter("@OperateTime", DateTime.Now);
                Db.ExecuteNonQuerySQL(sql);
            }
            else if (!string.IsNullOrEmpty(errmsg))
            {
                string sql = string.Format(
                                                    @"DECLARE @billIDList TABLE(billID BIGINT) INSERT INTO @billIDList VALUES({0})
                                     UPDATE e SET ErrMsg=@ErrMsg FROM Plu_EShopOrderBill e INNER JOIN @billIDList l ON e.billID=l.billID AND OrderStatus=0
                                    ", string.Join("),(", billIDs));
                Db.AddParameter("@ErrMsg", errmsg);
                Db.ExecuteNonQuerySQL(sql);
            }

            return BillNumberID;
        }

        public DataTable GetDeliveryInfo(List<long> bills, int type)
        {
            string sql = @"SELECT ndx.Number ErpOrderCode,e.BillID,e.OrderCode,CASE WHEN e.OrderType=1 THEN 'normal' ELSE 'aftersale' END OrderType FROM dbo.Dlyndx ndx 
                        INNER JOIN dbo.Plu_EShopBillRelation r ON ndx.VchType=r.LCBillType AND ndx.Vchcode=r.LCBillNO
                        INNER JOIN dbo.Plu_EShopOrderBill e ON e.BillID=r.BillID  WHERE OrderStatus=2 AND {0}";
            // Type 0 filters on e.BillID and any other type on ndx.VchCode, e.g. "ndx.VchCode IN
            // (7)"; an empty list is not valid SQL.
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
            // draftID is the voucher code passed to QQDBakdlyCreateDly; on type 0 success it is
            // replaced by the code of the voucher the procedure created.
            IHashObject inputParams = new HashObject();
            inputParams["BakdlyVchCode"] = draftID;
            IHashObject resultParams = new HashObject();
            var errNumber = Db.ExecuteOutputParameterProcedureAndReturnValue("QQDBakdlyCreateDly", out resultParams, inputParams);
            // Any return value of 0 or more counts as success here; on failure newVchCode stays 0.
            long newVchCode = errNumber >= 0 ? resultParams.GetValue<long>("ErpVchCode", 0) : 0;
            string errmsg = resultParams.GetValue<string>("ErrMsg", string.Empty);

            if (errNumber >= 0 && type == 0)
            {
                Db.AddParameter("@vchCode", draftID);
                Db.AddParameter("@newVchCode", newVchCode);
                Db.AddParameter("@OperateTime", DateTime.Now);
                // The relation is repointed to the new code first, because the next two statements
                // select orders by @newVchCode.
                string sql = @" UPDATE dbo.Plu_EShopBillRelation SET LCBillNO=@newVchCode where LCBillNO =@vchCode
	                            UPDATE dbo.Plu_EShopOrderBill SET OrderStatus=2,ErrMsg='' where BillID IN (SELECT BillID FROM Plu_EShopBillRelation WHERE LCBillNO=@newVchCode)
                                INSERT INTO dbo.Plu_EShopOrderLog( BillID, LogTime, Content ) SELECT billID,@OperateTime,'业务同步中心单据过账' FROM Plu_EShopBillRelation WHERE LCBillNO=@newVchCode";
                Db.ExecuteNonQuerySQL(sql);
                // Because this runs before the success log, that log shows the new code. For type
                // 1, draftID keeps the old code.
                draftID = newVchCode;
            }

            //过账失败，更新错误信息
            if (errNumber < 0 && type == 0)
            {
                // The error text is attached to the orders still linked to the old code, since the
                // relations were not repointed.
                Db.AddParameter("@vchCode", draftID);
                Db.AddParameter("@Error", "过账错误：" + errmsg);
                Db.ExecuteNonQuerySQL(" UPDATE dbo.Plu_EShopOrderBill SET ErrMsg=@Error where BillID IN (SELECT BillID FROM Plu_EShopBillRelation WHERE LCBillNO=@vchCode)");
            }
            else if (errNumber < 0 && type == 1)
            {
                Utils.LogUtils.InfoFormat(string.Format("WMS回传过账失败：单据ID:{0};错误原因：{1}", draftID, errmsg));
            }

            if (errNumber >= 0)
            {
                Utils.LogUtils.InfoFormat(string.Format("{0}过账成功", draftID));
            }

            // Same success rule as above: a return value of 0 or more.
            return errNumber >= 0;
        }
    }
}
