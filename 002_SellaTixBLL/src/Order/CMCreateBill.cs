/*
 * Turns source bill IDs into draft bills, with one fixed bill type per create method. It also
 * posts drafts and reads or updates order delivery data, always going through the DAL inside a
 * helper scope opened by CreateDbHelper. Each create method runs one transaction: a non-zero draft
 * ID from the DAL marks success and is returned as a BillPostData holding the bill type and that
 * ID. Any exception is logged, its message is copied into CustomData, and the transaction is
 * rolled back. The operator passed to the DAL is the session user when one is logged in, otherwise
 * an ID read once from the database and cached. Sale and sale-return creation can chain a
 * stock-out or stock-in bill after committing their own transaction.
 */
using System;
using System.Collections.Generic;


using SellaTix.Utils;
using SellaTix.BLL.SysSet;
using SellaTix.DAL.Order;
using SellaTix.Interface;

using StructureMap;
using Carpa.Web.Script;
using SellaTix.Model.Entity.Order;
using SellaTix.Model.Api.Callara;
using SellaTix.Model.Model;
using SellaTix.Model.Response;
using SellaTix.Model.SysSet;


namespace SellaTix.BLL.Order
{
    /// <summary>
    /// 财贸单据生成
    /// </summary>
    [PluggableAttribute("CaiMao")]
    [AutoCreateDAL]
    public class CMCreateBill : BLLParent<CMCreateBillDAL>, IBillHandle
    {
        /// <summary>
        /// Static, so one value is shared by all instances; it is filled on the first read of
        /// AdminTypeID and kept for the life of the process.
        /// </summary>
        private static string adminTypeID;

        private static string AdminTypeID
        {
            get
            {
                if (string.IsNullOrEmpty(adminTypeID))
                {
                    // The lookup opens and disposes its own helper on the configured connection
                    // string, separate from any CreateDbHelper scope. A null or empty result
                    // leaves the cache unset, so the query runs again on the next read.
                    using (Carpa.Web.Script.DbHelper helper = new Carpa.Web.Script.DbHelper(DBManager.ConnectString))
                    {
                        adminTypeID = new CMCreateBillDAL(helper).GetAdminTypeID();
                    }
                }
                return adminTypeID;
            }
        }

        /// <summary>
        /// 生成支出单
        /// </summary>
        /// <param name="createModel"></param>
        /// <returns></returns>
        public ResultData CreateExpenseBill(BillCreateModel createModel)
        {
            int billType = 36; //支出单
            ResultData result = new ResultData();

            CreateDbHelper((db) =>
            {
                try
                {
                    db.BeginTransaction();

                    // The single BillID is wrapped in a list because CreateBill takes a list of
                    // source bills. The operator falls back to the cached admin ID when no session
                    // is logged in.
                    long draftID = DAL.CreateBill(new System.Collections.Generic.List<long>() { createModel.BillID }, billType, SessionManager.IsLogin ? SessionManager.UserID : AdminTypeID);
                    // A zero draft ID means no bill was made. The delegate returns before setting
                    // the result or committing, so the caller gets the ResultData as it was
                    // constructed.
                    if (draftID == 0) return;

                    result.IsSuccess = true;
                    result.Data = new BillPostData() { BillType = billType, DraftID = draftID };

                    db.CommitTransaction();
                }
                catch (Exception e)
                {
                    // Any failure, including one thrown by BeginTransaction itself, is logged with
                    // the source bill ID and returned as message text in CustomData. Rollback runs
                    // only when a transaction was actually begun.
                    Carpa.Logging.Log.ErrorFormat("生成退款凭证失败：billID：{0}，失败原因：{1}", createModel.BillID, e.Message);
                    result.IsSuccess = false;
                    result.CustomData = e.Message;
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
            int billType = 45; //销售退货单
            ResultData result = new ResultData();
            // Holds the return bill and, when stock bills are requested, the stock-in bill. Data
            // is this list in that case and a single BillPostData otherwise.
            List<BillPostData> billDatas = new List<BillPostData>();

            CreateDbHelper((db) =>
            {
                try
                {
                    db.BeginTransaction();

                    long draftID = DAL.CreateBill(new System.Collections.Generic.List<long>() { createModel.BillID }, billType, SessionManager.IsLogin ? SessionManager.UserID : AdminTypeID);
                    if (draftID == 0) return;

                    result.IsSuccess = true;
                    // The return bill is committed before any stock-in bill is made, so a failed
                    // stock-in does not undo it. IsSuccess then stays true and the list holds only
                    // the return bill.
                    db.CommitTransaction();

                    BillPostData billdata = new BillPostData() { BillType = billType, DraftID = draftID };
                    if (createModel.StockBill)
                    {
                        billDatas.Add(billdata);
                        // CreateStockInBill opens its own helper scope and transaction and uses
                        // the same createModel.BillID. Example: with StockBill set and both bills
                        // created, Data is a two-item list with the type 45 draft first and the
                        // type 46 draft second.
                        ResultData resultCreateStockIn = CreateStockInBill(createModel);
                        if (resultCreateStockIn.IsSuccess)
                        {
                            //入库单
                            billDatas.Add(resultCreateStockIn.Data as BillPostData);
                        }
                        result.Data = billDatas;
                    }
                    else
                    {
                        result.Data = billdata;
                    }
                }
                catch (Exception e)
                {
                    Carpa.Logging.Log.ErrorFormat("生成销售退货单失败：billID：{0}，失败原因：{1}", createModel.BillID, e.Message);
                    result.IsSuccess = false;
                    result.CustomData = e.Message;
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
            int billType = 11; //销售单
            ResultData result = new ResultData();
            List<BillPostData> billDatas = new List<BillPostData>();

            CreateDbHelper((db) =>
            {
                try
                {
                    db.BeginTransaction();

                    // The whole BillIDs list is passed, so several source bills can be merged into
                    // one sale bill draft.
                    long draftID = DAL.CreateBill(createModel.BillIDs, billType, SessionManager.IsLogin ? SessionManager.UserID : AdminTypeID);
                    if (draftID == 0) return;

                    result.IsSuccess = true;
                    db.CommitTransaction();

                    BillPostData billdata = new BillPostData() { BillType = billType, DraftID = draftID };
                    if (createModel.StockBill)
                    {
                        billDatas.Add(billdata);
                        // The stock-out bill runs in a separate transaction after the commit above
                        // and uses the same BillIDs. If it fails, Data is a one-item list with
                        // only the sale bill and IsSuccess stays true.
                        ResultData resultCreateStockOut = CreateStockOutBill(createModel);
                        if (resultCreateStockOut.IsSuccess)
                        {
                            //出库单
                            billDatas.Add(resultCreateStockOut.Data as BillPostData);
                        }
                        result.Data = billDatas;
                    }
                    else
                    {
                        result.Data = billdata;
                    }
                }
                catch (Exception e)
                {
                    // When more than one source bill was merged, the log shows a summary word
                    // instead of the IDs.
                    Carpa.Logging.Log.ErrorFormat("生成销售单失败：billID：{0}，失败原因：{1}", createModel.BillIDs.Count > 1 ? "汇总" : createModel.BillIDs[0].ToString(), e.Message);
                    result.IsSuccess = false;
                    result.CustomData = e.Message;
                    if (db.HasBegunTransaction)
                    {
                        db.RollbackTransaction();
                    }
                }
            });

            return result;
        }

        /// <summary>
        /// 生成仓库出库单
        /// </summary>
        /// <param name="createModel"></param>
        /// <returns></returns>
        public ResultData CreateStockOutBill(BillCreateModel createModel)
        {
            int billType = 47; //仓库出库
            ResultData result = new ResultData();

            CreateDbHelper((db) =>
            {
                try
                {
                    db.BeginTransaction();

                    // CreateStockBill is used instead of CreateBill, with every ID in BillIDs, so
                    // the stock-out covers the same source bills as the merged sale bill.
                    long draftID = DAL.CreateStockBill(createModel.BillIDs, billType, SessionManager.IsLogin ? SessionManager.UserID : AdminTypeID);
                    if (draftID == 0) return;

                    result.IsSuccess = true;
                    result.Data = new BillPostData() { BillType = billType, DraftID = draftID };

                    db.CommitTransaction();
                }
                catch (Exception e)
                {
                    Carpa.Logging.Log.ErrorFormat("生成仓库出库单失败：billID：{0}，失败原因：{1}", createModel.BillIDs.Count > 1 ? "汇总" : createModel.BillIDs[0].ToString(), e.Message);
                    result.IsSuccess = false;
                    result.CustomData = e.Message;
                    if (db.HasBegunTransaction)
                    {
                        db.RollbackTransaction();
                    }
                }
            });

            return result;
        }

        /// <summary>
        /// 生成仓库入库单
        /// </summary>
        /// <param name="createModel"></param>
        /// <returns></returns>
        public ResultData CreateStockInBill(BillCreateModel createModel)
        {
            int billType = 46; //仓库入库
            ResultData result = new ResultData();

            CreateDbHelper((db) =>
            {
                try
                {
                    db.BeginTransaction();

                    // Only the single BillID is used, matching the one source bill of a sale
                    // return.
                    long draftID = DAL.CreateStockBill(new List<long> { createModel.BillID }, billType, SessionManager.IsLogin ? SessionManager.UserID : AdminTypeID);
                    if (draftID == 0) return;

                    result.IsSuccess = true;
                    result.Data = new BillPostData() { BillType = billType, DraftID = draftID };

                    db.CommitTransaction();
                }
                catch (Exception e)
                {
                    Carpa.Logging.Log.ErrorFormat("生成仓库入库单失败：billID：{0}，失败原因：{1}", createModel.BillID, e.Message);
                    result.IsSuccess = false;
                    result.CustomData = e.Message;
                    if (db.HasBegunTransaction)
                    {
                        db.RollbackTransaction();
                    }
                }
            });

            return result;
        }

        public void BatchPost(List<object> draftBills, int billType)
        {
            throw new NotSupportedException();
        }

        public bool Post(BillPostData billdata)
        {
            bool result = false;
            // No transaction is begun here. The result is whatever PostBill returns and stays
            // false unless PostBill sets it.
            CreateDbHelper((db) =>
                {
                    result = DAL.PostBill(billdata);
                });
            return result;
        }

        public void UpdateOrderDeliveryStatus(List<long> successBillIDs)
        {
            // Runs in one helper scope without a transaction and hands the whole ID list to the
            // DAL in a single call.
            CreateDbHelper((db) =>
                {
                    DAL.UpdateOrderDeliveryStatus(successBillIDs);
                });
        }

        public List<OrderBatchInfo> GetDeliveryInfo(List<long> bills, int type)
        {
            // The flag is true only when the configured sale bill type equals SellOrder, and it is
            // read before the helper scope opens.
            bool isOrder = SysConfig.ConfigData.SaleBillType == (int)SaleBillType.SellOrder;
            List<OrderBatchInfo> orders = new List<OrderBatchInfo>();
            CreateDbHelper((db) =>
            {
                // The DAL returns a DataTable, which ConvertUtils maps into a list of
                // OrderBatchInfo.
                orders = ConvertUtils.DataTableToList<OrderBatchInfo>(DAL.GetDeliveryInfo(bills, type, isOrder));
            });
            return orders;
        }


        public List<long> GetDeliveryBills()
        {
            // The same SellOrder test as in GetDeliveryInfo, so both calls pass the DAL the same
            // flag for a given setting.
            bool isOrder = SysConfig.ConfigData.SaleBillType == (int)SaleBillType.SellOrder;
            List<long> deliveryBills = new List<long>();
            
            CreateDbHelper((db) =>
            {
                deliveryBills = DAL.GetDeliveryBills(isOrder);
            });
            return deliveryBills;
        }


        //创建线上订单
        public ResultData CreateSaleOrder(List<Stock> stocks)
        {
            ResultData result = new ResultData();
            return result;
        }

        /// <summary>
        /// WMS过账
        /// </summary>
        /// <param name="billdata"></param>
        /// <returns></returns>
        public bool WMSPost(BillPostData billdata)
        {
            // vchCode starts as the draft ID and is passed by reference, so PostWMSBill can
            // replace it with a new code.
            long vchCode = Convert.ToInt64(billdata.DraftID);
            bool result = false;
            CreateDbHelper((db) =>
            {
                result = DAL.PostWMSBill(ref vchCode);
                // On success the bill record is updated from the draft ID to the returned code,
                // and both values are logged. Example: draft 1001 returned as 2050 logs
                // "1001,2050" and updates bill 1001 to 2050.
                if (result)
                {
                    long id = Convert.ToInt64(billdata.DraftID);
                    LogUtils.InfoFormat("财贸-修改WMS的Vchcode单据编号：{0},{1}", id, vchCode);
                    DAL.UpdateBillvchCode(id, vchCode);
                }
            });
            // DraftID is overwritten whether or not posting succeeded. Callers get the new code on
            // success, and otherwise whatever value PostWMSBill left in vchCode.
            billdata.DraftID = vchCode;
            return result;
        }

        /// <summary>
        /// 创建线下单
        /// </summary>
        /// <param name="createModel"></param>
        /// <returns></returns>
        public ResultData CreateSaleOrderBill(BillCreateModel createModel)
        {
            int billType = 151; //线下发货通知
            ResultData result = new ResultData();

            CreateDbHelper((db) =>
            {
                try
                {
                    db.BeginTransaction();

                    // Like CreateSaleBill, this merges every ID in BillIDs into one draft. It
                    // never chains a stock bill, and it sets Data before committing.
                    long draftID = DAL.CreateBill(createModel.BillIDs, billType, SessionManager.IsLogin ? SessionManager.UserID : AdminTypeID);
                    if (draftID == 0) return;
                    result.IsSuccess = true;
                    result.Data = new BillPostData() { BillType = billType, DraftID = draftID };
                    db.CommitTransaction();
                }
                catch (Exception e)
                {
                    Carpa.Logging.Log.ErrorFormat("生成销售订单失败：billID：{0}，失败原因：{1}", createModel.BillIDs.Count > 1 ? "汇总" : createModel.BillIDs[0].ToString(), e.Message);
                    result.IsSuccess = false;
                    result.CustomData = e.Message;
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
