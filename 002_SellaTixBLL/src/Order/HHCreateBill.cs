/*
 * Builds vouchers through HHCreateBillDAL behind the same IBillHandle contract, using fixed
 * numeric bill types. Each Create method opens a database helper and a transaction, calls the DAL,
 * commits, and returns a BillPostData holding the type and the voucher code. The method that uses
 * an index writes it first, and a zero code means nothing was created. After the index comes a
 * single detail call, with no separate amount or quantity step. Exceptions are logged, stored in
 * ResultData.CustomData and rolled back, while posting and delivery lookups run without an
 * explicit transaction.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SellaTix.Model.Entity.Order;
using Carpa.Web.Script;
using StructureMap;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using Carpa.Logging;
using SellaTix.Model.SysSet;
using SellaTix.Utils;
using SellaTix.Interface;
using SellaTix.BLL.SysSet;

namespace SellaTix.BLL.Order
{
    /// <summary>
    /// Registered under the "LorveVia" key as the second back end. Bill types here are plain
    /// numbers passed to HHCreateBillDAL.
    /// </summary>
    [Pluggable("LorveVia")]
    [AutoCreateDAL]
    public class HHCreateBill : BLLParent<SellaTix.DAL.Order.HHCreateBillDAL>, IBillHandle
    {
        /// <summary>
        /// 生成凭证
        /// </summary>
        /// <param name="createModel"></param>
        /// <returns></returns>
        public ResultData CreateExpenseBill(BillCreateModel createModel)
        {
            // The expense voucher is created by one DAL call that returns its code, and this
            // method does not assign DAL.SysConfig first.
            ResultData result = new ResultData();
            CreateDbHelper(db =>
            {
                try
                {
                    db.BeginTransaction();
                    // The fallback operator ID when no session is logged in is "00000" here.
                    long vchCode = DAL.CreateExpenseBill(createModel.BillID, SessionManager.IsLogin ? SessionManager.UserID : "00000");

                    // The bill type returned to the caller is the fixed value 125, while the
                    // voucher code comes from the DAL.
                    db.CommitTransaction();
                    
                    //返回数据
                    result.Data = new BillPostData { BillType = 125, DraftID = vchCode };
                    result.IsSuccess = true;
                }
                catch (Exception ex)
                {
                    Log.ErrorFormat(@"生成退款凭证失败：billID：{0}，失败原因：{1}", createModel.BillID, ex.Message);
                    result.IsSuccess = false;
                    result.CustomData = ex.Message;
                    if (db.HasBegunTransaction)
                    {
                        db.RollbackTransaction();
                    }
                }
            });
            return result;
        }

        /// <summary>
        /// 生成销售退货单
        /// </summary>
        /// <param name="createModel"></param>
        /// <returns></returns>
        public ResultData CreateSaleBackBill(BillCreateModel createModel)
        {
            
            ResultData result = new ResultData();
            // DAL.SysConfig is refreshed before the DAL is used, as in the other index-based
            // methods in this class.
            DAL.SysConfig = SysConfig.ConfigData;
            // The same fixed type 45 is passed to the index and detail calls and is returned in
            // BillPostData.
            int billType = 45;
            CreateDbHelper(db =>
            {
                try
                {
                    db.BeginTransaction();

                    List<long> billIDs = new List<long>();
                    billIDs.Add(createModel.BillID);
                    // The fourth argument is the configured BillCreateSummary text rather than an
                    // operator name.
                    long vchCode = DAL.SaveBillIndex(billIDs, billType, SessionManager.IsLogin ? SessionManager.UserID : "00000", SysConfig.ConfigData.BillCreateSummary);
                    // A zero code rolls back and returns before IsSuccess is set to true or Data
                    // is filled.
                    if (vchCode == 0)
                    {
                        db.RollbackTransaction();
                        return;
                    }
                    //保存明细表
                    DAL.SaveBillDetail(billIDs, vchCode, billType);
                    db.CommitTransaction();

                    //返回数据
                    result.IsSuccess = true;
                    result.Data = new BillPostData { BillType = billType, DraftID = vchCode };
                }
                catch (Exception ex)
                {
                    Log.ErrorFormat(@"生成销售退货单失败：billID：{0}，失败原因：{1}", createModel.BillID, ex.Message);
                    result.IsSuccess = false;
                    result.CustomData = ex.Message;
                    if (db.HasBegunTransaction)
                    {
                        db.RollbackTransaction();
                    }
                }
            });

        
            return result;
        }

        /// <summary>
        /// 生成销售单
        /// </summary>
        /// <param name="createModel"></param>
        /// <returns></returns>
        public ResultData CreateSaleBill(BillCreateModel createModel)
        {
            
            ResultData result = new ResultData();
            DAL.SysConfig = SysConfig.ConfigData;
            // The fixed type 11 goes to both DAL calls and back to the caller.
            int billType = 11;
            CreateDbHelper(db =>
            {
                try
                {
                    db.BeginTransaction();
                    // BillIDs lets several source bills share one voucher.
                    long vchCode = DAL.SaveBillIndex(createModel.BillIDs, billType, SessionManager.IsLogin ? SessionManager.UserID : "00000",
                        SysConfig.ConfigData.BillCreateSummary);
                    if (vchCode == 0)
                    {
                        db.RollbackTransaction();
                        return;
                    }
                    //保存到明细表
                    DAL.SaveBillDetail(createModel.BillIDs, vchCode, billType);
                    db.CommitTransaction();

                    //返回数据
                    result.IsSuccess = true;
                    result.Data = new BillPostData { BillType = billType, DraftID = vchCode };
                }
                catch (Exception ex)
                {
                    // With more than one source bill, the log shows the summary label in place of
                    // a single ID.
                    Log.ErrorFormat(@"生成销售单失败：billID：{0}，失败原因：{1}", createModel.BillIDs.Count>1?"汇总":createModel.BillIDs[0].ToString(), ex.Message);
                    result.IsSuccess = false;
                    result.CustomData = ex.Message;
                    if (db.HasBegunTransaction)
                    {
                        db.RollbackTransaction();
                    }
                }
            });

            return result;
        }
        /// <summary>
        /// 批量过账
        /// </summary>
        /// <param name="draftBills"></param>
        public void BatchPost(List<object> draftBills, int billType)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 过账
        /// </summary>
        /// <param name="billPostData"></param>
        /// <returns></returns>
        public bool Post(BillPostData billPostData)
        {
            //过账结果
            bool success = false;
            long vchCode = billPostData.DraftID;
            //过账
            CreateDbHelper(db =>
            {
                // Posting passes only the voucher code, because this DAL's PostBill takes no bill
                // type.
                success = DAL.PostBill(vchCode);
            });
            return success;
        }

        /// <summary>
        /// 更新销售订单状态
        /// </summary>
        /// <param name="successBillIDs"></param>
        public void UpdateOrderDeliveryStatus(List<long> successBillIDs)
        {
            CreateDbHelper(db =>
            {
                DAL.UpdateOrderDeliveryStatus(successBillIDs);
            });
        }

        /// <summary>
        /// 获取出货单详细
        /// </summary>
        /// <param name="bills"></param>
        /// <returns></returns>
        public List<OrderBatchInfo> GetDeliveryInfo(List<long> bills,int type)
        {
            // isOrder depends on whether the configured sale bill type is SellOrder and is passed
            // to the DAL with the caller's type.
            bool isOrder = SysConfig.ConfigData.SaleBillType == (int)SaleBillType.SellOrder;
            List<OrderBatchInfo> orders = new List<OrderBatchInfo>();
            CreateDbHelper(db =>
            {
                orders = DAL.GetDeliveryInfo(bills, type, isOrder).DataTableToList<OrderBatchInfo>();
            });
            return orders;
        }

        /// <summary>
        /// 获取出货单列表
        /// </summary>
        /// <returns></returns>
        public List<long> GetDeliveryBills()
        {
            bool isOrder = SysConfig.ConfigData.SaleBillType == (int)SaleBillType.SellOrder;
            List<long> deliveryBills = new List<long>();
            CreateDbHelper(db =>
            {
                // The DAL result replaces the empty default list.
                deliveryBills=DAL.GetDeliveryBills(isOrder);
            });
            return deliveryBills;
        }

        /// <summary>
        /// The order ID goes into Data as a bare long rather than a BillPostData.
        /// </summary>
        public ResultData CreateSaleOrder(List<SellaTix.Model.Api.Callara.Stock> stocks)
        {
            ResultData result = new ResultData();

            CreateDbHelper(db =>
            {
                try
                {
                    db.BeginTransaction();

                    long orderID = DAL.CreateSaleOrder(stocks);

                    db.CommitTransaction();

                    //返回数据
                    result.Data = orderID;
                    result.IsSuccess = true;
                }
                catch (Exception ex)
                {
                    Log.ErrorFormat("生成销售订单失败：失败原因：{0}", ex.Message);
                    result.IsSuccess = false;
                    result.CustomData = ex.Message;
                    if (db.HasBegunTransaction)
                    {
                        db.RollbackTransaction();
                    }
                }
            });


            return result;
        }


        /// <summary>
        /// 过账PDA的单据
        /// </summary>
        /// <param name="billPostData"></param>
        /// <returns></returns>
        public bool WMSPost(BillPostData billPostData)
        {

            //过账结果
            bool success = false;
            CreateDbHelper(db =>
            {
                // Only DraftID is used, converted to long.
                success = DAL.PostWMSBill(Convert.ToInt64(billPostData.DraftID));
            });
            return success;
        }

        //处理已创建但未过账的单
        public void UpdateErrorDraftStatus()
        {
            // A failure anywhere in the repair is only logged and never rethrown, so a caller
            // cannot tell success from failure.
            try
            {
                // This step is skipped when no connection string is set, so nothing touches the
                // database before one is configured.
                if (!string.IsNullOrEmpty(DBManager.ConnectString))
                {
                    CreateDbHelper(db =>
                    {
                        DAL.UpdateErrorDraftStatus();
                    });

                }

            }
            catch (Exception ex)
            {
                Log.ErrorFormat("重启IIS执行错误修复程序报错：{0}", ex.Message);
            }
        }

        public ResultData CreateSaleOrderBill(BillCreateModel createModel)
        {

            ResultData result = new ResultData();
            // The fixed type 8 is used for the order index, its detail and the returned
            // BillPostData.
            int billType = 8;
            DAL.SysConfig = SysConfig.ConfigData;
            CreateDbHelper(db =>
            {
                try
                {
                    db.BeginTransaction();
                    
                    // Orders use SaveOrderIndex in place of SaveBillIndex, with the same operator
                    // fallback and summary text arguments.
                    long vchCode = DAL.SaveOrderIndex(createModel.BillIDs, billType, SessionManager.IsLogin ? SessionManager.UserID : "00000", SysConfig.ConfigData.BillCreateSummary);
                    if (vchCode == 0)
                    {
                        db.RollbackTransaction();
                        return;
                    }
                    //保存明细表
                    DAL.SaveBillDetail(createModel.BillIDs, vchCode, billType);
                    db.CommitTransaction();

                    //返回数据
                    result.IsSuccess = true;
                    result.Data = new BillPostData { BillType = billType, DraftID = vchCode };
                }
                catch (Exception ex)
                {
                    Log.ErrorFormat(@"生成销售单失败：billID：{0}，失败原因：{1}", createModel.BillIDs.Count > 1 ? "汇总" : createModel.BillIDs[0].ToString(), ex.Message);
                    result.IsSuccess = false;
                    result.CustomData = ex.Message;
                    if (db.HasBegunTransaction)
                    {
                        db.RollbackTransaction();
                    }
                }
            });

            return result;
        }
    }
}
