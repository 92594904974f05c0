/*
 * Implements the WMS bill handler registered under the plugin name "ValviLixNet", using
 * FuZNetCreateBillDAL for data access. The create methods follow the same pattern as the SQL
 * Server handler, but each one runs DAL.CreateBill inside a database transaction. The transaction
 * is committed after the result is filled in and rolled back when an exception is caught. WMSPost
 * posts through OrderLogic.TallyGoodsBill, which builds its own connection from
 * DBManager.ConnectString, instead of DAL.PostBill. When the caller does not supply a bill type,
 * WMSPost first looks it up by draft ID.
 */
using SellaTix.DAL.Order;
using SellaTix.Interface;
using SellaTix.Model.Entity.Order;
using SellaTix.Model.Model;
using SellaTix.Utils;
using Carpa.Logging;
using System;
using System.Collections.Generic;
using StructureMap;
using CommunicationLib.Entitys;
using FZNET_MY_DataTransfer.Entitys;
using SellaTix.BLL.SysSet;
using FZNET_MY_DataTransfer.Logic;


namespace SellaTix.BLL.Order
{
    /// <summary>
    /// 生成WMS单据 - 网络版
    /// </summary>
    [Pluggable("ValviLixNet")]
    [AutoCreateDAL]
    public class FuZNetCreateBill : BLLParent<FuZNetCreateBillDAL>, IBillHandle
    {
        /// <summary>
        /// 生成费用单
        /// </summary>
        public ResultData CreateExpenseBill(BillCreateModel createModel)
        {
            int billType = 36;
            ResultData result = new ResultData();
            CreateDbHelper(db =>
            {
                // The transaction starts before the try block, so an exception from
                // BeginTransaction leaves the lambda rather than reaching the catch.
                db.BeginTransaction();
                try
                {
                    long vchCode = DAL.CreateBill(new List<long>() { createModel.BillID }, createModel.GoPost, billType);
                    // Returning on a zero voucher code skips both the success fields and the
                    // commit below.
                    if (vchCode == 0)
                        return;

                    result.IsSuccess = true;
                    result.Data = new BillPostData()
                    {
                        BillType = billType,
                        DraftID = vchCode
                    };
                    // The commit comes last; if it throws, the catch resets IsSuccess to false
                    // over the earlier true and rolls back.
                    db.CommitTransaction();
                }
                catch (Exception ex)
                {
                    Log.ErrorFormat("生成费用单失败：billID：{0}，失败原因：{1}", createModel.BillID, ex.Message);
                    result.IsSuccess = false;
                    result.CustomData = ex.Message;
                    // Undoes whatever CreateBill wrote before the failure, if a transaction is
                    // still open.
                    if (db.HasBegunTransaction) db.RollbackTransaction();
                }
            });
            return result;
        }

        /// <summary>
        /// 生成销售单退货单
        /// </summary>
        public ResultData CreateSaleBackBill(BillCreateModel createModel)
        {
            int billType = 45;
            ResultData result = new ResultData();
            // The DAL gets the current configuration before the transactional build starts.
            DAL.SysConfig = SysConfig.ConfigData;

            CreateDbHelper(db =>
            {
                db.BeginTransaction();
                try
                {
                    long vchCode = DAL.CreateBill(new List<long>() { createModel.BillID }, createModel.GoPost, billType);
                    if (vchCode == 0)
                        return;

                    result.IsSuccess = true;
                    result.Data = new BillPostData()
                    {
                        BillType = billType,
                        DraftID = vchCode
                    };
                    // The commit follows the same ordering as in CreateExpenseBill: results first,
                    // then commit, so a failed commit still marks the call unsuccessful.
                    db.CommitTransaction();
                }
                catch (Exception ex)
                {
                    Log.ErrorFormat("生成销售单退货单失败：billID：{0}，失败原因：{1}", createModel.BillID, ex.Message);
                    result.IsSuccess = false;
                    result.CustomData = ex.Message;
                    if (db.HasBegunTransaction) db.RollbackTransaction();
                }
            });
            return result;
        }

        /// <summary>
        /// 生成销售单
        /// </summary>
        public ResultData CreateSaleBill(BillCreateModel createModel)
        {
            int billType = 11;
            ResultData result = new ResultData();
            DAL.SysConfig = SysConfig.ConfigData;

            CreateDbHelper(db =>
            {
                db.BeginTransaction();
                try
                {
                    // All BillIDs go into one transaction, so a failure for any of them rolls back
                    // the whole combined bill.
                    long vchCode = DAL.CreateBill(createModel.BillIDs, createModel.GoPost, billType);
                    if (vchCode == 0)
                        return;

                    result.IsSuccess = true;
                    result.Data = new BillPostData()
                    {
                        BillType = billType,
                        DraftID = vchCode
                    };
                    db.CommitTransaction();
                }
                catch (Exception ex)
                {
                    // The log uses a summary label when several orders were combined, otherwise
                    // the single order ID.
                    Log.ErrorFormat("生成销售单失败：billID：{0}，失败原因：{1}", createModel.BillIDs.Count > 1 ? "汇总" : createModel.BillIDs[0].ToString(), ex.Message);
                    result.IsSuccess = false;
                    result.CustomData = ex.Message;
                    if (db.HasBegunTransaction) db.RollbackTransaction();
                }
            });
            return result;
        }


        /// <summary>
        /// 批量过账
        /// </summary>
        public void BatchPost(List<object> draftBills, int billType)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 单据过账
        /// </summary>
        public bool Post(BillPostData billPostData)
        {
            bool result = false;
            long vchCode = Convert.ToInt64(billPostData.DraftID);
            CreateDbHelper(db =>
            {
                // Posting uses the DAL directly with flag 0; only WMSPost in this class goes
                // through OrderLogic.
                result = DAL.PostBill(ref vchCode,0);
            });
           // Copies back any voucher code PostBill rewrote through ref.
           billPostData.DraftID = vchCode;
           return result;
        }

        /// <summary>
        /// 更新配送状态
        /// </summary>
        public void UpdateOrderDeliveryStatus(List<long> successBillIDs)
        {
            CreateDbHelper(db =>
            {
                // The IDs pass to the DAL with no transaction and no result value.
                DAL.UpdateOrderDeliveryStatus(successBillIDs);
            });
        }


        /// <summary>
        /// 获取订单配送信息
        /// </summary>
        public List<OrderBatchInfo> GetDeliveryInfo(List<long> bills, int type)
        {
            List<OrderBatchInfo> orders = new List<OrderBatchInfo>();
            CreateDbHelper(db =>
            {
                // The returned DataTable is mapped into OrderBatchInfo objects by ConvertUtils.
                orders = ConvertUtils.DataTableToList<OrderBatchInfo>(DAL.GetDeliveryInfo(bills, type));
            });
            return orders;
        }

        /// <summary>
        /// 获取满足生成销售单据的订单ID
        /// </summary>
        public List<long> GetDeliveryBills()
        {
            List<long> deliveryBills = new List<long>();
            CreateDbHelper(db =>
            {
                deliveryBills = DAL.GetDeliveryBills();
            });
            return deliveryBills;
        }

        /// <summary>
        /// 生成销售订单
        /// </summary>
        public ResultData CreateSaleOrder(List<SellaTix.Model.Api.Callara.Stock> stocks)
        {
            ResultData result = new ResultData();
            CreateDbHelper(db =>
            {
                try
                {
                    db.BeginTransaction();
                    db.CommitTransaction();
                    result.IsSuccess = true;
                }
                catch (Exception ex)
                {
                    Log.ErrorFormat("生成销售订单失败：失败原因：{0}", ex.Message);
                    result.IsSuccess = false;
                    result.CustomData = ex.Message;
                    if (db.HasBegunTransaction) db.RollbackTransaction();
                }
            });
            
            return result;
        }


        /// <summary>
        /// 回调WMS过账
        /// </summary>
        public bool WMSPost(BillPostData billPostData)
        {
            // A BillType of zero or less is treated as unknown and filled in from the database by
            // draft ID before posting.
            if (billPostData.BillType <= 0)
            {
                CreateDbHelper(db =>
                {
                    billPostData.BillType = DAL.GetBillType(billPostData.DraftID);
                });
            }
            // OrderLogic opens its own access from the shared connection string, outside any
            // CreateDbHelper scope.
            OrderLogic valvilix = new OrderLogic(DBManager.ConnectString);
            // Exactly one voucher code is sent, as a string, together with the bill type as a
            // string, so the reply list is read at index 0 below.
            ReplyEntity postResult = valvilix.TallyGoodsBill(billPostData.BillType.ToString(), new TallyRequestEntity { Vchcodes = new List<string>() { billPostData.DraftID.ToString() } });
            // A reply Code of 0 means the call itself succeeded; the per-bill outcome is still
            // checked in Data.
            if (postResult.Code == 0)
            {
                try
                {
                    // If Data is not a List<TallyResponseEntity>, or the list is empty, the
                    // exception is swallowed by the empty catch and the method falls through to
                    // return false without logging.
                    TallyResponseEntity postItem = (postResult.Data as List<TallyResponseEntity>)[0];
                    // A bill reported with this message, meaning it was already processed, counts
                    // as posted, just like Status 0.
                    bool flag = postItem.Status == 0 || postItem.Msg == "单据已被处理";
                    if (!flag)
                    {
                        // Only per-bill failures are logged here, with a null Msg replaced by an
                        // empty string.
                        LogUtils.InfoFormat(string.Format("WMS回传过账失败：单据ID:{0};错误原因：{1}", billPostData.DraftID, postItem.Msg ?? string.Empty), new object[0]);
                    }
                    return flag;
                }
                catch 
                {
                }
            }
            else
            {
                // A non-zero reply code is logged with a fixed reason, since the reply is not
                // inspected further.
                LogUtils.InfoFormat(string.Format("WMS回传过账失败：单据ID:{0};错误原因：过账执行有误", billPostData.DraftID), new object[0]);
            }
            // Reached when the reply code is non-zero or the reply could not be read; both cases
            // report failure.
            return false;
        }

        /// <summary>
        /// 生成发货单据
        /// </summary>
        public ResultData CreateSaleOrderBill(BillCreateModel createModel)
        {
            throw new NotSupportedException();
        }
    }
}
