/*
 * Implements the WMS bill handler registered under the plugin name "ValviLixS", forwarding each
 * operation to FuZSCreateBillDAL inside a CreateDbHelper callback. The three create methods share
 * one pattern: the DAL builds a bill from order IDs under a fixed bill type and returns a voucher
 * code, which is wrapped in a BillPostData for a later Post or WMSPost call. Results computed
 * inside each callback are written to outer locals and returned after CreateDbHelper finishes.
 * BatchPost and CreateSaleOrderBill throw NotSupportedException.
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
using SellaTix.BLL.SysSet;


namespace SellaTix.BLL.Order
{
    /// <summary>
    /// 生成WMS单据 - SQLSERVER
    /// </summary>
    [Pluggable("ValviLixS")]
    [AutoCreateDAL]
    public class FUZSCreateBill : BLLParent<FuZSCreateBillDAL>, IBillHandle
    {

        /// <summary>
        /// 生成费用单
        /// </summary>
        public ResultData CreateExpenseBill(BillCreateModel createModel)
        {
            // Fixed bill type handed to DAL.CreateBill and echoed back in BillPostData.BillType,
            // so the posting step knows which kind of draft it received.
            int billType = 36;
            ResultData result = new ResultData();
            // The lambda writes into the outer result, which is returned after CreateDbHelper
            // finishes.
            CreateDbHelper(db =>
            {
                try
                {
                    // The single BillID is wrapped in a one-item list because the DAL takes a list
                    // of order IDs; GoPost is forwarded unchanged.
                    long vchCode = DAL.CreateBill(new List<long>() { createModel.BillID }, createModel.GoPost, billType);
                    // A zero voucher code means no bill was produced, so result is returned as
                    // constructed, without Data.
                    if (vchCode == 0)
                        return;

                    result.IsSuccess = true;
                    // DraftID carries the new voucher code; Post and WMSPost later read it back
                    // through Convert.ToInt64.
                    result.Data = new BillPostData()
                    {
                        BillType = billType,
                        DraftID = vchCode
                    };
                }
                catch (Exception ex)
                {
                    // Exceptions are logged with the order ID and reported through CustomData
                    // rather than rethrown.
                    Log.ErrorFormat("生成费用单失败：billID：{0}，失败原因：{1}", createModel.BillID, ex.Message);
                    result.IsSuccess = false;
                    result.CustomData = ex.Message;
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
            // The current system configuration is placed on the DAL before the bill is built.
            DAL.SysConfig = SysConfig.ConfigData;

            CreateDbHelper(db =>
            {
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
                }
                catch (Exception ex)
                {
                    Log.ErrorFormat("生成销售单退货单失败：billID：{0}，失败原因：{1}", createModel.BillID, ex.Message);
                    result.IsSuccess = false;
                    result.CustomData = ex.Message;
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
                try
                {
                    // Every ID in BillIDs goes to one CreateBill call, and one voucher code comes
                    // back for the whole list.
                    long vchCode = DAL.CreateBill(createModel.BillIDs, createModel.GoPost, billType);
                    if (vchCode == 0)
                        return;

                    result.IsSuccess = true;
                    result.Data = new BillPostData()
                    {
                        BillType = billType,
                        DraftID = vchCode
                    };
                }
                catch (Exception ex)
                {
                    // With more than one order the log shows a fixed summary label instead of an
                    // ID.
                    Log.ErrorFormat("生成销售单失败：billID：{0}，失败原因：{1}", createModel.BillIDs.Count > 1 ? "汇总" : createModel.BillIDs[0].ToString(), ex.Message);
                    result.IsSuccess = false;
                    result.CustomData = ex.Message;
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
            // The draft ID is converted to long because PostBill takes the voucher code by
            // reference.
            long vchCode = Convert.ToInt64(billPostData.DraftID);
            CreateDbHelper(db =>
            {
                // The second argument is 0 here and 1 in WMSPost; otherwise the two methods match.
                result = DAL.PostBill(ref vchCode, 0);
            });
            // PostBill may change vchCode through ref, so the value is copied back for the caller
            // to see.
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
                // The list of order IDs passes straight to the DAL; this method returns nothing to
                // report success.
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
                // The DAL returns a DataTable, which ConvertUtils maps row by row into
                // OrderBatchInfo objects.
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
                // Order IDs eligible for a sale bill; the list starts empty and is replaced by
                // whatever the DAL returns.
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
                    // Rollback is attempted only if a transaction was actually started, so a
                    // failure inside BeginTransaction does not trigger a second error.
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
            bool result = false;
            long vchCode = Convert.ToInt64(billPostData.DraftID);
            CreateDbHelper(db =>
            {
                // Same flow as Post, but passes 1 as PostBill's second argument.
                result = DAL.PostBill(ref vchCode, 1);
            });
            billPostData.DraftID = vchCode;
            return result;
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
