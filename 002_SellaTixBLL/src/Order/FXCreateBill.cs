/*
 * Turns one or more source bills into drafts through FXCreateBillDAL, with one Create method per
 * draft kind plus posting and delivery lookups behind IBillHandle. Each Create method copies the
 * global SysConfig onto the DAL, opens a database helper and a transaction, and calls the DAL in a
 * fixed order: write the index to get a draft ID, then detail and amounts, then optional quantity
 * handling, then commit. Exceptions are caught, logged, stored in ResultData.CustomData and rolled
 * back, so callers read the outcome from ResultData. A sale order can go on to create a receipt
 * bill and post it on a background task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SellaTix.Model.Entity.Order;
using Carpa.Web.Script;
using StructureMap;
using SellaTix.Model.Enumeration;
using System.Data;
using SellaTix.Model.Model;
using Carpa.Logging;
using SellaTix.Model.SysSet;
using SellaTix.Utils;
using SellaTix.Interface;
using SellaTix.BLL.SysSet;

namespace SellaTix.BLL.Order
{
    /// <summary>
    /// DAL is inherited from BLLParent, so every method on one instance works through the same DAL
    /// object, including the SysConfig value each Create method assigns to it.
    /// </summary>
    [Pluggable("FenXiao")]
    [AutoCreateDAL]
    public class FXCreateBill : BLLParent<SellaTix.DAL.Order.FXCreateBillDAL>, IBillHandle
    {
        /// <summary>
        /// 生成费用单
        /// </summary>
        /// <param name="createModel"></param>
        /// <returns></returns>
        public ResultData CreateExpenseBill(BillCreateModel createModel)
        {
            FXBillType billType = FXBillType.ExpenseBill;
            ResultData result = new ResultData();

            // The DAL reads settings from its own SysConfig property, so it is refreshed from the
            // current global config before any DAL call.
            DAL.SysConfig = SysConfig.ConfigData;

            CreateDbHelper(db =>
            {
                try
                {
                    db.BeginTransaction();

                    List<long> billIDs = new List<long>();
                    //创建费用单
                    billIDs.Add(createModel.BillID);
                    // Without a logged-in session, the draft is attributed to a fixed fallback
                    // operator ID and name.
                    string operatorID = SessionManager.IsLogin ? SessionManager.UserID : "00001";
                    string operatorName = SessionManager.IsLogin ? SessionManager.UserName : "超级用户";
                    // SaveBillIndex writes the draft header for the listed source bills and
                    // returns its ID. A result of 0 rolls back and returns before IsSuccess is set
                    // to true or Data is filled.
                    long draftID = DAL.SaveBillIndex(billIDs, billType, operatorID, operatorName);
                    if (draftID == 0)
                    {
                        db.RollbackTransaction();
                        return;
                    }
                    //保存金额
                    DAL.SaveAccount(billIDs, draftID, 36);
                    //保存明细
                    DAL.SaveExpenseBillDetail(createModel.BillID, draftID);

                    // The commit comes before the result is built, so Data holds a draft ID only
                    // once that draft is stored.
                    db.CommitTransaction();

                    //返回数据
                    result.IsSuccess = true;
                    BillPostData post = new BillPostData();
                    post.BillType = (int)billType;
                    post.DraftID = draftID;
                    result.Data = post;
                }
                catch (Exception ex)
                {
                    Log.ErrorFormat(@"生成费用单失败：billID：{0}，失败原因：{1}", createModel.BillID, ex.Message);
                    result.IsSuccess = false;
                    result.CustomData = ex.Message;
                    // Rollback is attempted only while a transaction is still open, for example
                    // when a DAL call throws after BeginTransaction.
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
            FXBillType billType = FXBillType.SaleBackBill;
            ResultData result = new ResultData();
            
            DAL.SysConfig = SysConfig.ConfigData;

            //赠品单价是否为空
            bool giftNoPrice = SysConfig.ConfigData.BillCreateHandleWay.Contains(BillCreateHandleWay.NonPriceAsGift);

            // giftNoPrice is read from BillCreateHandleWay before the transaction opens and tells
            // SaveBillDetail whether lines without a price are handled as gifts.
            CreateDbHelper(db =>
            {
                try
                {
                    db.BeginTransaction();

                    List<long> billIDs = new List<long>();
                    billIDs.Add(createModel.BillID);
                    string operatorID = SessionManager.IsLogin ? SessionManager.UserID : "00001";
                    string operatorName = SessionManager.IsLogin ? SessionManager.UserName : "超级用户";
                    // The return bill wraps its single BillID in a list so it can use the same
                    // index, detail and account calls as the sale bill.
                    long draftID = DAL.SaveBillIndex(billIDs, billType, operatorID, operatorName);
                    if (draftID == 0)
                    {
                        db.RollbackTransaction();
                        return;
                    }
                    //保存明细表
                    DAL.SaveBillDetail(billIDs, draftID, (int)billType, giftNoPrice);
                    // Detail is written before amounts, both keyed by the new draft ID.
                    DAL.SaveAccount(billIDs, draftID, (int)billType);
                    // When the caller intends to post right away (GoPost), DealDraftQty is
                    // skipped. Otherwise quantities are processed on the draft inside the same
                    // transaction.
                    if (!createModel.GoPost)
                    {
                        //处理数量
                        DAL.DealDraftQty(draftID, (int)billType);
                    }
                    db.CommitTransaction();

                    //返回数据
                    result.IsSuccess = true;
                    BillPostData post = new BillPostData();
                    post.BillType = (int)billType;
                    post.DraftID = draftID;
                    result.Data = post;
                }
                catch (Exception ex)
                {
                    Log.ErrorFormat(@"生成销售单退货单失败：billID：{0}，失败原因：{1}", createModel.BillID, ex.Message);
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
            FXBillType billType = FXBillType.SaleBill;
            ResultData result = new ResultData();
            
            DAL.SysConfig = SysConfig.ConfigData;

            //赠品单价是否为空
            bool giftNoPrice = SysConfig.ConfigData.BillCreateHandleWay.Contains(BillCreateHandleWay.NonPriceAsGift);

            CreateDbHelper(db =>
            {
                try
                {
                    db.BeginTransaction();

                    string operatorID = SessionManager.IsLogin ? SessionManager.UserID : "00001";
                    string operatorName = SessionManager.IsLogin ? SessionManager.UserName : "超级用户";

                    // This method takes BillIDs, not BillID, so several source bills can be merged
                    // into one draft.
                    long draftID = DAL.SaveBillIndex(createModel.BillIDs, billType, operatorID, operatorName);
                    if (draftID == 0)
                    {
                        return;
                    }
                    //保存到明细表
                    DAL.SaveBillDetail(createModel.BillIDs, draftID, (int)billType, giftNoPrice);
                    DAL.SaveAccount(createModel.BillIDs, draftID, (int)billType);
                    if (!createModel.GoPost)
                    {
                        //处理数量
                        DAL.DealDraftQty(draftID, (int)billType);
                    }
                    db.CommitTransaction();

                    //返回数据
                    result.IsSuccess = true;
                    BillPostData post = new BillPostData();
                    post.BillType = (int)billType;
                    post.DraftID = draftID;
                    result.Data = post;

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

        public ResultData CreateSaleOrderBill(BillCreateModel createModel)
        {
            FXBillType billType = FXBillType.SaleOrder;
            ResultData result = new ResultData();

            DAL.SysConfig = SysConfig.ConfigData;

            //赠品单价是否为空
            bool giftNoPrice = SysConfig.ConfigData.BillCreateHandleWay.Contains(BillCreateHandleWay.NonPriceAsGift);

            // orderConfig is filled by SaveOrderAccount through ref and read after the helper
            // returns. It stays null if the transaction fails before that call, which skips the
            // receipt step.
            IHashObject orderConfig = null;

            // The operator is resolved outside the lambda because CreateRecBillByOrderID also
            // needs it after the order transaction has finished.
            string operatorID = SessionManager.IsLogin ? SessionManager.UserID : "00001";
            string operatorName = SessionManager.IsLogin ? SessionManager.UserName : "超级用户";
            CreateDbHelper(db =>
            {
                try
                {
                    db.BeginTransaction();

                   
                    // Orders use SaveOrderIndex and SaveOrderAccount rather than the bill
                    // variants, while detail still goes through SaveBillDetail.
                    long draftID = DAL.SaveOrderIndex(createModel.BillIDs, billType, operatorID, operatorName);
                    if (draftID == 0)
                    {
                        return;
                    }
                    //保存到明细表
                    DAL.SaveBillDetail(createModel.BillIDs, draftID, (int)billType, giftNoPrice);
                    DAL.SaveOrderAccount(createModel.BillIDs, draftID, (int)billType,ref orderConfig);


                    // Order quantities are always processed here, because this path has no GoPost
                    // check.
                    DAL.DealOrderQty(draftID, (int)billType);
                   
                    db.CommitTransaction();

                    //返回数据
                    result.IsSuccess = true;
                    BillPostData post = new BillPostData();
                    post.BillType = (int)billType;
                    post.DraftID = draftID;
                    result.Data = post;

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

            // This step runs only after the order has committed. A CreateRecBill value of 1
            // (default 0 when absent) creates a receipt bill in a separate transaction, so a
            // receipt failure does not undo the order.
            if (result.IsSuccess && orderConfig!=null && orderConfig.GetValue<int>("CreateRecBill",0)==1)
            {
                // The cast holds because IsSuccess is only set to true after Data is assigned a
                // BillPostData.
                long orderID = (result.Data as BillPostData).DraftID;
                // 生成订单的预收款
                long RecID=CreateRecBillByOrderID(orderID,operatorID);
                bool IsPostFRecBill = orderConfig.GetValue<int>("PostRecBill", 0) == 1;
                // Posting needs both a positive receipt ID and PostRecBill equal to 1. It runs on
                // a thread-pool task that is not awaited, so the order result returns at once and
                // the posting outcome is not seen here.
                if (RecID > 0 && IsPostFRecBill)
                {
                    //审核生成的预收款单
                    System.Threading.Tasks.Task.Factory.StartNew(RecPost, RecID);
                    
                }


            }
 
            
            return result;
        }

        /// <summary>
        /// 生成订单的预收款
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <param name="operatorID"></param>
        /// <returns></returns>
        private long CreateRecBillByOrderID(long billNumberID, string operatorID)
        {
            // This stays 0 when the DAL call throws, and the caller treats 0 as no receipt bill to
            // post.
            long recBillNumberID = 0;
            CreateDbHelper(db =>
            {
                try
                {
                    db.BeginTransaction();

                    recBillNumberID = DAL.CreateRecBillByOrderID(billNumberID, operatorID);

                    db.CommitTransaction();
                }
                catch (Exception ex)
                {
                    Log.ErrorFormat(string.Format("销售订单{0}生成收款单/预收款单失败，失败原因：{1}", billNumberID, ex.Message));
                    if (db.HasBegunTransaction)
                    {
                        db.RollbackTransaction();
                    }
                }
            });

            return recBillNumberID;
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
            long billnumberID = billPostData.DraftID;

            CreateDbHelper(db =>
            {
                // Posting runs without an explicit transaction and passes both the draft ID and
                // the bill type to the DAL.
                success = DAL.PostBill(billnumberID, billPostData.BillType);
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
                // The list of successfully handled bill IDs is passed unchanged to the DAL inside
                // a database helper.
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
            List<OrderBatchInfo> orders = new List<OrderBatchInfo>();
            // isOrder is true when the configured sale bill type is SellOrder. It is passed to the
            // DAL along with the caller's type.
            bool isOrder = SysConfig.ConfigData.SaleBillType == (int)SaleBillType.SellOrder;

            CreateDbHelper(db =>
            {
                // Rows of the returned table are mapped to OrderBatchInfo objects. The list stays
                // empty if the helper never runs the lambda.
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
            List<long> deliveryBills = new List<long>();
            bool isOrder = SysConfig.ConfigData.SaleBillType == (int)SaleBillType.SellOrder;

            CreateDbHelper(db =>
            {
                // isOrder is passed to the DAL, and the resulting list replaces the empty default.
                deliveryBills = DAL.GetDeliveryBills(isOrder);
            });
            return deliveryBills;
        }


        /// <summary>
        /// Builds a sale order from a stock list. Unlike the Create methods above, Data carries the
        /// bare order ID as a long, not a BillPostData.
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
                    result.IsSuccess = true;
                    result.Data = orderID;
                }
                catch (Exception ex)
                {
                    Log.ErrorFormat("生成销售订单失败：失败原因：{0}",ex.Message);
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
                // Only the draft ID is used here, and BillType is ignored.
                success = DAL.PostWMSBill(Convert.ToInt64(billPostData.DraftID));
            });
            return success;
        }

        /// <summary>
        /// 过账收款单
        /// </summary>
        /// <param name="draftID"></param>
        /// <returns></returns>
        public bool RecPost(object draftID)
        {

            //过账结果
            bool success = false;
            CreateDbHelper(db =>
            {
                // The parameter is object so this method can be passed as the state-taking action
                // to Task.Factory.StartNew. It posts through the same DAL.PostWMSBill call as
                // WMSPost.
                success = DAL.PostWMSBill(Convert.ToInt64(draftID));
            });
            return success;
        }
    }
}
