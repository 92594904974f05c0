/*
 * Implements IBillHandle for the "QianFang" plugin. Three create methods turn order bill IDs into
 * an ERP bill inside one database transaction, and Post or WMSPost later posts that bill by the
 * DraftID the create methods return. Each create method copies SysConfig into the DAL, writes the
 * bill index to obtain the main bill id, saves details and accounting entries, and commits. Any
 * exception is logged, reported in CustomData and rolled back. Other methods list deliverable
 * orders, read delivery info and mark orders as delivered, while BatchPost, CreateSaleOrder and
 * CreateSaleOrderBill throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using Carpa;
using Carpa.Web.Script;
using Carpa.Logging;

using SellaTix.Model.Entity;
using SellaTix.Model.Enumeration;
using SellaTix.Utils;
using SellaTix.DAL;
using SellaTix.Model.Model;
using StructureMap;
using SellaTix.DAL.Order;
using SellaTix.Model.Entity.Order;
using SellaTix.Interface;

namespace SellaTix.BLL.Order
{
    [PluggableAttribute("QianFang")]
    [AutoCreateDAL]
    public class QFCreateBill : BLLParent<QFCreateBillDAL>, IBillHandle
    {
        #region 乾坊接口

        /// <summary>
        /// 生成费用单
        /// </summary>
        /// <param name="createModel">生成条件</param>
        public ResultData CreateExpenseBill(BillCreateModel createModel)
        {
            // Bill type 36 is passed to SaveBillIndex and SaveAccount and is returned in
            // BillPostData for the later Post call.
            int billType = 36;
            var result = new ResultData();
            // Set before any DAL call so the DAL works with the current configuration.
            DAL.SysConfig = SysSet.SysConfig.ConfigData;
            CreateDbHelper(db =>
            {
                try
                {
                    db.BeginTransaction();
                    // Without a login session the creator is recorded as "00000".
                    string creator = SessionManager.IsLogin ? SessionManager.UserID : "00000";
                    //主单编号
                    long mainKeyBillID = DAL.SaveBillIndex(new List<long> { createModel.BillID }, billType, creator);
                    // A zero main id ends the lambda here, before the detail saves and the commit,
                    // and this method then fills in nothing on result.
                    if (mainKeyBillID == 0)
                    {
                        return;
                    }
                    //保存分录
                    DAL.SaveAccount(new List<long> { createModel.BillID }, mainKeyBillID, billType);
                    //保存订单明细信息
                    DAL.SaveExpenseBillDetail(createModel.BillID, mainKeyBillID);
                    // The commit comes only after the index, accounts and expense details are all
                    // saved, so a failure in any of them is rolled back together.
                    db.CommitTransaction();
                    result.IsSuccess = true;
                    // DraftID carries the main bill id, which Post reads back as the bill number
                    // to post.
                    result.Data = new BillPostData { BillType = billType, DraftID = mainKeyBillID};
                }
                catch (Exception ex)
                {
                    Log.ErrorFormat("生成费用单失败：billID：{0}，失败原因：{1}", createModel.BillID, ex.Message);
                    result.IsSuccess = false;
                    result.CustomData = ex.Message;
                    // Rollback runs only when a transaction is open, since BeginTransaction itself
                    // may have thrown.
                    if (db.HasBegunTransaction) { db.RollbackTransaction(); }
                }
            });

            return result;
        }

        /// <summary>
        /// 生成销售退货单
        /// </summary>
        /// <param name="createModel">生成条件</param>
        public ResultData CreateSaleBackBill(BillCreateModel createModel)
        {
            // Bill type 45; unlike the expense bill, details are saved with SaveBillDetail before
            // the accounting entries.
            int billType = 45;
            var result = new ResultData();
            DAL.SysConfig = SysSet.SysConfig.ConfigData;
            CreateDbHelper(db =>
            {
                try
                {
                    db.BeginTransaction();
                    string creator = SessionManager.IsLogin ? SessionManager.UserID : "00000";
                    //主单编号
                    long mainKeyBillID = DAL.SaveBillIndex(new List<long> { createModel.BillID }, billType, creator);
                    if (mainKeyBillID == 0)
                    {
                        return;
                    }

                    DAL.SaveBillDetail(new List<long> { createModel.BillID }, mainKeyBillID, billType);
                    //保存分录
                    DAL.SaveAccount(new List<long> { createModel.BillID }, mainKeyBillID, billType);
                    
                    db.CommitTransaction();
                    result.IsSuccess = true;
                    result.Data = new BillPostData { BillType = billType, DraftID = mainKeyBillID }; ;
                }
                catch (Exception ex)
                {
                    Log.ErrorFormat("生成销售单退货单失败：billID：{0}，失败原因：{1}", createModel.BillID, ex.Message);
                    result.IsSuccess = false;
                    result.CustomData = ex.Message;
                    if (db.HasBegunTransaction) { db.RollbackTransaction(); }
                }
            });

            return result;
        }

        /// <summary>
        /// 生成销售单
        /// </summary>
        /// <param name="createModel">生成条件</param>
        /// <returns></returns>
        public ResultData CreateSaleBill(BillCreateModel createModel)
        {
            // Bill type 11. This method takes the whole BillIDs list, so several orders can be
            // combined under one main bill id.
            int billType = 11;
            var result = new ResultData();
            DAL.SysConfig = SysSet.SysConfig.ConfigData;
            CreateDbHelper(db =>
            {
                try
                {
                    db.BeginTransaction();
                    string creator = SessionManager.IsLogin ? SessionManager.UserID : "00000";
                    //主单编号
                    long mainKeyBillID = DAL.SaveBillIndex(createModel.BillIDs, billType, creator);
                    if (mainKeyBillID == 0)
                    {
                        return;
                    }
                     DAL.SaveBillDetail(createModel.BillIDs, mainKeyBillID, billType);
                    //保存分录
                    DAL.SaveAccount(createModel.BillIDs, mainKeyBillID, billType);

                    db.CommitTransaction();
                    result.IsSuccess = true;
                    result.Data = new BillPostData { BillType = billType , DraftID = mainKeyBillID};
                }
                catch (Exception ex)
                {
                    // The log shows "汇总" when more than one order was combined, otherwise the
                    // single order id.
                    Log.ErrorFormat("生成销售单失败：billID：{0}，失败原因：{1}", createModel.BillIDs.Count > 1 ? "汇总" : createModel.BillIDs[0].ToString(), ex.Message);
                    result.IsSuccess = false;
                    result.CustomData = ex.Message;
                    if (db.HasBegunTransaction) { db.RollbackTransaction(); }
                }
            });

            return result;
        }

        /// <summary>
        /// 审核单据
        /// </summary>
        /// <param name="draftBills">单号集合</param>
        /// <param name="billType">单据类型</param>
        public void BatchPost(List<object> draftBills, int billType)
        {
            // Always throws; this handler offers no batch posting.
            throw new NotSupportedException();
        }

        /// <summary>
        /// 审核单据
        /// </summary>
        /// <param name="billPostData">单据信息</param>
        /// <returns>是否审核成功</returns>
        public bool Post(BillPostData billPostData)
        {
            bool re = false;
            // The DraftID returned by a create method is used as the bill number to post, and the
            // DAL's boolean result is passed back.
            long billnumberID = billPostData.DraftID;
            CreateDbHelper(db =>
            {
                re = DAL.PostBill(billnumberID);
            });

            return re;
        }

        ///<summary>
        ///更新订单已发货
        ///</summary>
        public void UpdateOrderDeliveryStatus(List<long> successBillIDs)
        {
            CreateDbHelper(db =>
            {
                // Marks the given orders as delivered through the DAL inside its own database
                // scope.
                DAL.UpdateOrderDeliveryStatus(successBillIDs);
            });
        }

        /// <summary>
        /// 获取出库单信息
        /// </summary>
        /// <param name="bills">订单id</param>
        /// <param name="type">类型</param>
        /// <returns></returns>
        public List<OrderBatchInfo> GetDeliveryInfo(List<long> bills,int type)
        {
            List<OrderBatchInfo> orders = new List<OrderBatchInfo>();
            CreateDbHelper(db =>
            {
                // The DAL table is converted to OrderBatchInfo objects by
                // ConvertUtils.DataTableToList; type is passed to the DAL unchanged.
                orders = ConvertUtils.DataTableToList<OrderBatchInfo>(DAL.GetDeliveryInfo(bills, type));
            });
            return orders;
        }

        /// <summary>
        /// 获取可以生成出库单的订单列表
        /// </summary>
        /// <returns></returns>
        public List<long> GetDeliveryBills()
        {
            List<long> deliveryBills = new List<long>();
            CreateDbHelper(db =>
            {
                // The DAL decides which orders qualify; this method only opens the database scope
                // and returns its list.
                deliveryBills = DAL.GetDeliveryBills();
            });
            return deliveryBills;
        }

        /// <summary>
        /// 生成销售订单
        /// </summary>
        /// <param name="stocks">库存数据</param>
        /// <returns>生成结果</returns>
        public ResultData CreateSaleOrder(List<SellaTix.Model.Api.Callara.Stock> stocks)
        {
            // Always throws NotSupportedException.
            throw new NotSupportedException();
        }

        /// <summary>
        /// WMS审核
        /// </summary>
        /// <param name="billPostData"></param>
        /// <returns></returns>
        public bool WMSPost(BillPostData billPostData)
        {
            bool re = false;
            CreateDbHelper(db =>
            {
                // Same flow as Post, but it calls PostWMSBill.
                re = DAL.PostWMSBill(Convert.ToInt64(billPostData.DraftID));
            });

            return re;
        }

        /// <summary>
        /// 生成销售单
        /// </summary>
        /// <param name="createModel">生成条件</param>
        /// <returns></returns>
        public ResultData CreateSaleOrderBill(BillCreateModel createModel)
        {
            // Always throws NotSupportedException; only the three create methods above build bills
            // in this handler.
            throw new NotSupportedException();
        }

        #endregion
    }
}
