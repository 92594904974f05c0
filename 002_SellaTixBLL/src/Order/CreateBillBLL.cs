/*
 * Turns order IDs into ERP bills and, when configured, posts them. CreateBill claims IDs in a
 * static per-order-type registry so concurrent calls skip IDs already in progress. It drops orders
 * that already have bills or whose shop has no creation config, then hands the rest to a creator
 * for the order type, which calls the product-specific IBillHandle from StructureMap and collects
 * post data. BatchPost and WMSPost feed a static queue drained by one DoPost loop at a time,
 * guarded by isPosting. Successful posts are handed in batches to background delivery, stock sync
 * and serial sync.
 */
using SellaTix.BLL.Base.Whs;
using SellaTix.BLL.Stocks;
using SellaTix.BLL.SysSet;
using SellaTix.DAL.Order;
using SellaTix.Interface;
using SellaTix.Model;
using SellaTix.Model.Entity.Order;
using SellaTix.Model.ERPMessage.Order;
using SellaTix.Model.Enumeration;
using SellaTix.Model.SysSet;
using SellaTix.Utils;
using StructureMap;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SellaTix.Model.Model;
using Carpa.Logging;
using Carpa.Web.Script;

namespace SellaTix.BLL.Order
{
    /// <summary>
    /// 单据生成处理类
    /// </summary>
    [AutoCreateDAL]
    public class CreateBillBLL : BLLParent<CreateBillDAL>
    {
        /// <summary>
        /// 是否固定序列号版本
        /// </summary>
        private bool isSerialVersion = false;

        /// <summary>
        /// 创建单据锁对象
        /// </summary>
        private static object lockOjb = new object();
        /// <summary>
        /// 正在创建的单据集合
        /// </summary>
        private static Dictionary<int, List<long>> creatingBillIDs = new Dictionary<int, List<long>>();
        /// <summary>
        /// 正在创建的单据集合
        /// </summary>
        public static List<long> CreatingBillIDs
        {
            // This returns a snapshot of the IDs in progress across all order types.
            get 
            {
                List<long> creatings = new List<long>();
                // Copies under lockOjb, so callers get their own list to enumerate while
                // CreateBill keeps adding to and removing from the per-type lists.
                lock (lockOjb)
                {
                    foreach (KeyValuePair<int , List<long>> kv in creatingBillIDs)
                    {
                        creatings.AddRange(kv.Value);
                    }
                }
                return creatings;
            }
        }
        /// <summary>
        /// 操作接口
        /// </summary>
        private IBillHandle create;
        /// <summary>
        /// 处理过账
        /// </summary>
        private IBillHandle postHandle;
        /// <summary>
        /// 过账的单据队列
        /// </summary>
        private static ConcurrentQueue<BillPostData> postBills = new ConcurrentQueue<BillPostData>();
        /// <summary>
        /// 是否正在过账
        /// </summary>
        private static bool isPosting = false;
        /// <summary>
        /// 过账锁对象
        /// </summary>
        private static object locObj = new object();
        /// <summary>
        /// 已经过账的单据集合
        /// </summary>
        private static List<long> postedBills = new List<long>();
        /// <summary>
        /// 创建单据并进行过账
        /// </summary>
        /// <param name="orderType">订单类型</param>
        /// <param name="billIDs">单据s</param>
        /// <param name="isGather">是否汇总</param>
        public ResultData CreateBill(int orderType, List<long> billIDs, bool isGather)
        {
            // Duplicates go first so each ID is claimed once in creatingBillIDs and released
            // cleanly later; e.g. [5,5,7] becomes [5,7].
            billIDs = billIDs.Distinct().ToList(); 

            ResultData data = new ResultData();

            //排除正在创建的单据
            lock (lockOjb)
            {
                // On first use the per-type list is created and stored by reference, so the
                // AddRange below updates the shared registry itself.
                List<long> creatings = new List<long>();
                if(creatingBillIDs.ContainsKey(orderType))
                {
                    creatings = creatingBillIDs[orderType];
                }
                else
                {
                    creatingBillIDs[orderType] = creatings;
                }
                // IDs another call is already creating are dropped from this request, then the
                // remaining ones are claimed; e.g. registry [7] and request [5,7] leave [5] here
                // and the registry becomes [7,5].
                billIDs.RemoveAll(b => creatings.Contains(b));
                creatings.AddRange(billIDs);
            }
            if (billIDs.Count > 0)
            {
                // Asks the DAL which IDs still have no bill. The others are removed and released
                // from the registry, walking backwards so removals do not disturb the indexes
                // still to visit.
                List<long> notCreatedBills = GetNotCreatedBills(billIDs);
                for (int i = billIDs.Count - 1; i >= 0; i--)
                {
                    long billno = billIDs[i];
                    if (!notCreatedBills.Exists(c => c == billno))
                    {
                        billIDs.Remove(billno);
                        lock (lockOjb) creatingBillIDs[orderType].Remove(billno);
                    }
                }
            }
            if (billIDs.Count > 0)
            {
                List<GatherBillInfo> noConfigBills = new List<GatherBillInfo>();
                this.CreateDbHelper(db =>
                {
                    // Loads shop, warehouse, customer, date and order code per bill. Orders whose
                    // shop appears in BillCreateConfig are removed next, leaving only unconfigured
                    // ones in this list.
                    noConfigBills = ConvertUtils.DataTableToList<GatherBillInfo>(DAL.GetBillInfo(billIDs));
                });
                SysSetGridModel config = SysConfig.ConfigData;

                IHashObjectList failReasons = new HashObjectList();
                // When BillCreateConfig is null nothing is removed, so every loaded order is
                // treated as unconfigured and fails.
                noConfigBills.RemoveAll(b => config.BillCreateConfig != null && config.BillCreateConfig.Exists(c => c.EShopID == b.EShopID));
                noConfigBills.ForEach(b =>
                {
                    billIDs.Remove(b.BillID);
                    lock (lockOjb) creatingBillIDs[orderType].Remove(b.BillID);
                    // Each unconfigured order is dropped from this request, released from the
                    // registry and reported by its OrderCode in the fail-reason list returned
                    // through data.Data.
                    failReasons.Add(new HashObject() { { "OrderCode", b.OrderCode }, { "FailReason", "订单网店没有进行单据生成配置" } });
                });
                if (noConfigBills.Count > 0)
                {
                    // The IDs of the unconfigured orders are passed to WriteCreateError in one
                    // call.
                    this.CreateDbHelper(db => { DAL.WriteCreateError(noConfigBills.Select(a => a.BillID).ToList()); });
                }
                data.Data = failReasons;
            }
            // An empty request still returns IsSuccess true, even when every order was skipped or
            // unconfigured; any reasons are in Data.
            if (billIDs.Count == 0)
            {
                data.IsSuccess = true;
                return data;
            }
            List<BillPostData> postBills = new List<BillPostData>();

            // The creator is resolved by the configured product name and kept in an instance field
            // that the Create* helpers read, so it must be set before the switch.
            create = ObjectFactory.GetNamedInstance<IBillHandle>(DefaultSetting.Product.ToString());

            // goPost follows the handle-way option for the order type. An order type not listed
            // leaves it false and postBills empty, so nothing is created or posted.
            bool goPost = false;
            switch (orderType)
            {
                case (int)OrderType.Delivered:
                    goPost = SysConfig.ConfigData.BillCreateHandleWay.Contains(BillCreateHandleWay.SaleBillPost);
                    // For delivered orders, SaleBillType chooses between a sale-order bill and a
                    // sale bill.
                    if(SysConfig.ConfigData.SaleBillType == (int)SaleBillType.SellOrder)
                    {
                        postBills = CreateSaleOrderBill(data, billIDs, isGather, goPost);
                    }
                    else
                    {
                        postBills = CreateSaleBill(data, billIDs, isGather, goPost);
                    }
                    break;
                case (int)OrderType.Return:
                // Return and exchange orders share the sale-back path and its posting option.
                case (int)OrderType.Exchange:
                    goPost = SysConfig.ConfigData.BillCreateHandleWay.Contains(BillCreateHandleWay.RefundBillPost);
                    postBills = CreateSaleBackBill(data, billIDs, goPost);
                    break;
                case (int)OrderType.Refund:
                    goPost = SysConfig.ConfigData.BillCreateHandleWay.Contains(BillCreateHandleWay.RefundFeeBillPost);
                    postBills = CreateExpenseBill(data, billIDs, goPost);
                    break;
            }
            // Claims are released once creation returns, whether or not each bill was created.
            billIDs.ForEach(b =>
            {
                lock (lockOjb) creatingBillIDs[orderType].Remove(b);
            });

            if (goPost)
            {
                // With AutoSplit 1, posting runs on this thread before CreateBill returns;
                // otherwise it starts as a task and the result comes back at once.
                if (SysConfig.ConfigData.AutoSplit == 1)
                {
                    BatchPost(postBills);
                }
                else
                {
                    Task.Factory.StartNew(BatchPost, postBills);
                }
            }
            return data;
        }

        /// <summary>
        /// 处理下单消息
        /// </summary>
        /// <param name="param">消息列表</param>
        /// <returns></returns>
        internal ResultData HandelMessage(List<OrderMessage> param,int type)
        {
            ResultData data = new ResultData();

            try
            {
                // type picks the update: 1 updates post status and starts stock sync and delivery
                // in the background for the message IDs, 2 records draft deletion, 3 stores draft
                // IDs. Any other value changes nothing but still reports success.
                if(type == 1)
                {
                    CreateDbHelper(db =>
                    {
                        DAL.UpdateOrderPostStatus(param);
                    }); 
                    Task.Factory.StartNew(StockSync, param.Select(a => a.ID).ToList());
                    Task.Factory.StartNew(Delivery, param.Select(a => a.ID).ToList());
                }
                else if (type == 2)
                {
                    CreateDbHelper(db =>
                    {
                        DAL.UpdateOrderDeleteDraftStatus(param);
                    });
                }
                else if(type == 3)
                {
                    CreateDbHelper(db =>
                    {
                        DAL.UpdateOrderDraftID(param);
                    });
                }
                data.IsSuccess = true;
            }
            catch (Exception ex)
            {
                // On an exception only the message is stored in CustomData; IsSuccess is not set
                // on this path.
                data.CustomData = ex.Message;
            }
            return data;
        }

        /// <summary>
        /// 获取还未创建单据的单号
        /// </summary>
        /// <param name="billIDs">单号集合</param>
        /// <returns>还未创建单据的单号</returns>
        private List<long> GetNotCreatedBills(List<long> billIDs)
        {
            List<long> notCreatedBills = new List<long>();
            // Runs the DAL query inside CreateDbHelper and returns the list it produced.
            this.CreateDbHelper(db =>
            {
                notCreatedBills = DAL.GetNotCreatedBills(billIDs);
            });
            return notCreatedBills;
        }

        /// <summary>
        /// 创建销售实物出库单
        /// </summary>
        /// <param name="data">单据数据</param>
        /// <param name="billIDs">订单编号集合</param>
        /// <param name="goPost">是否过账</param>
        private List<BillPostData> CreateSaleOrderBill(ResultData data, List<long> billIDs, bool isGather, bool goPost)
        {
            // Gathered mode makes one call with all IDs. Otherwise each ID gets its own call,
            // reusing one createModel with BillIDs replaced each time.
            List<BillPostData> result = new List<BillPostData>();
            BillCreateModel createModel = new BillCreateModel();
            createModel.GoPost = goPost;
            if (isGather)
            {
                createModel.BillIDs = billIDs;
                ResultData bill = create.CreateSaleOrderBill(createModel);
                if(bill.IsSuccess)
                {
                    // Post data is collected only for two product settings. For the rest, bills
                    // are still created, but nothing is returned for BatchPost to post.
                    if (DefaultSetting.Product == ERPProduct.DanaProxy || DefaultSetting.Product == ERPProduct.JShopQian7)
                    result.Add(bill.Data as BillPostData);
                }
            }
            else
            {
                foreach (long id in billIDs)
                {
                    createModel.BillIDs = new List<long>() { id };
                    ResultData bill = create.CreateSaleOrderBill(createModel);
                    if (bill.IsSuccess)
                    {
                        if (DefaultSetting.Product == ERPProduct.DanaProxy || DefaultSetting.Product == ERPProduct.JShopQian7)
                        result.Add(bill.Data as BillPostData);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 创建销售出货单
        /// </summary>
        /// <param name="data">单据数据</param>
        /// <param name="billIDs">订单编号集合</param>
        /// <param name="goPost">是否过账</param>
        private List<BillPostData> CreateSaleBill(ResultData data, List<long> billIDs, bool isGather, bool goPost)
        {
            List<BillPostData> result = new List<BillPostData>();
            BillCreateModel createModel = new BillCreateModel();
            createModel.GoPost = goPost;
            // StockType 3 sets StockBill. The handle then returns a list of post data per call
            // instead of a single item, so it is added with AddRange.
            createModel.StockBill = SysConfig.ConfigData.StockType == 3;
            if (isGather)
            {
                createModel.BillIDs = billIDs;
                ResultData bill = create.CreateSaleBill(createModel);
                if (bill.IsSuccess)
                {
                    if (createModel.StockBill)
                    {
                        result.AddRange(bill.Data as List<BillPostData>);
                    }
                    else
                    {
                        result.Add(bill.Data as BillPostData);
                    }
                }
            }
            else
            {
                foreach (long id in billIDs)
                {
                    createModel.BillIDs = new List<long>() { id };
                    ResultData bill = create.CreateSaleBill(createModel);
                    if (bill.IsSuccess)
                    {
                        if (createModel.StockBill)
                        {
                            result.AddRange(bill.Data as List<BillPostData>);
                        }
                        else
                        {
                            result.Add(bill.Data as BillPostData);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 创建销售退货入库单
        /// </summary>
        /// <param name="data">单据数据</param>
        /// <param name="billIDs">订单编号集合</param>
        /// <param name="goPost">是否过账</param>
        private List<BillPostData> CreateSaleBackBill(ResultData data, List<long> billIDs, bool goPost)
        {
            List<BillPostData> result = new List<BillPostData>();
            BillCreateModel createModel = new BillCreateModel();
            createModel.GoPost = goPost;
            createModel.StockBill = SysConfig.ConfigData.StockType == 3;
            // Return and exchange orders are always handled one at a time through BillID, with no
            // gathering.
            foreach (long id in billIDs)
            {
                createModel.BillID = id;
                ResultData bill = create.CreateSaleBackBill(createModel);
                if (bill.IsSuccess)
                {
                    if (createModel.StockBill)
                    {
                        result.AddRange(bill.Data as List<BillPostData>);
                    }
                    else
                    {
                        result.Add(bill.Data as BillPostData);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 创建费用单
        /// </summary>
        /// <param name="data">生成结果</param>
        /// <param name="billIDs">订单编号集合</param>
        /// <param name="goPost">是否过账</param>
        private List<BillPostData> CreateExpenseBill(ResultData data, List<long> billIDs, bool goPost)
        {
            List<BillPostData> result = new List<BillPostData>();
            BillCreateModel createModel = new BillCreateModel();
            createModel.GoPost = goPost;
            foreach (long id in billIDs)
            {
                createModel.BillID = id;
                // Each refund order becomes one expense-bill call, and unsuccessful calls add
                // nothing to the result.
                ResultData bill = create.CreateExpenseBill(createModel);
                if (bill.IsSuccess)
                {
                    result.Add(bill.Data as BillPostData);
                }
            }
            return result;
        }

        /// <summary>
        /// 进行批量步骤过账
        /// </summary>
        /// <param name="bills">需要进行步骤过账的单据集合</param>
        private void BatchPost(object bills)
        {
            // Takes object so it can be passed to Task.Factory.StartNew. An empty list returns
            // before touching isSerialVersion or the queue.
            List<BillPostData> draftIDs = bills as List<BillPostData>;
            if(draftIDs.Count == 0)
            {
                return;
            }
            List<ERPProduct> WMSProduct = new List<ERPProduct>() { ERPProduct.WMSClient, ERPProduct.WMSAPI, ERPProduct.Inovasi };
            // isSerialVersion decides whether serial-number sync follows posting. For two product
            // settings it depends on the version check returning 3, for the listed warehouse
            // products it is off, and for all others it is on.
            if (DefaultSetting.Product == ERPProduct.KingDeeBase || DefaultSetting.Product == ERPProduct.KingDeeFast)
            {
                isSerialVersion = ProductUtils.CheckLorveViaVersion() == 3;
            }
            else if (WMSProduct.Contains(DefaultSetting.Product))
            {
                isSerialVersion = false;
            }
            else
            {
                isSerialVersion = true;
            }
            ResultData data = new ResultData();
            foreach (BillPostData draftID in draftIDs)
            {
                // Bills are queued before the flag check, so when a loop is already draining the
                // shared queue it also picks these up, and this call just returns.
                postBills.Enqueue(draftID);
            }
            lock (locObj)
            {
                if (isPosting)
                {
                    return;
                }
                else
                {
                    isPosting = true;
                }
            }

            // Only the call that set isPosting resolves the posting handle and runs DoPost on its
            // own thread.
            postHandle = ObjectFactory.GetNamedInstance<IBillHandle>(DefaultSetting.Product.ToString());

            DoPost();
        }

        /// <summary>
        /// 执行过账
        /// </summary>
        private void DoPost()
        {
            try
            {
                // Drains the shared queue until it is empty, including bills other callers add
                // while it runs.
                while (postBills.Count > 0)
                {
                    BillPostData draftID;
                    postBills.TryDequeue(out draftID);
                    bool result = false;
                    // OpType 0 is a normal post and 1 a WMS post set by WMSPost. Only normal posts
                    // feed the follow-up delivery and sync batches.
                    if (draftID.OpType == 0)
                    {
                        try
                        {
                            // A throwing post is logged and counted as not posted, so the loop
                            // moves on to the next bill.
                            result = postHandle.Post(draftID);
                        }
                        catch (Exception ex)
                        {
                            Log.ErrorFormat("自动批量过账错误，草稿ID：{0}，错误原因：{1}", draftID.DraftID, ex.Message);
                        }
                        if (result)
                        {
                            postedBills.Add(draftID.DraftID);
                            // Every 100 successful posts, the IDs go to delivery and, if
                            // PushGoodsInfo stock sync is on, to stock sync and optionally serial
                            // sync. The list is then cleared. For example, 250 posts give two
                            // batches of 100 here and 50 after the loop.
                            if (postedBills.Count == 100)
                            {
                                // Each task gets its own copy made by ToList, because postedBills
                                // is cleared right after the tasks start.
                                Task.Factory.StartNew(Delivery, postedBills.Take(postedBills.Count).ToList());
                                if (SysConfig.ConfigData.StockSyncWay.Contains(StockSyncWay.PushGoodsInfo))
                                {
                                    Log.ErrorFormat("自动调同步库存002!");
                                    Task.Factory.StartNew(StockSync, postedBills.Take(postedBills.Count).ToList());
                                    if (isSerialVersion)
                                    {
                                        Task.Factory.StartNew(SerialSync, postedBills.Take(postedBills.Count).ToList());
                                    }
                                }
                                postedBills.Clear();
                            }
                        }
                    }
                    else if (draftID.OpType == 1)
                    {
                        try
                        {
                            result = postHandle.WMSPost(draftID);
                        }
                        catch (Exception ex)
                        {
                            Log.ErrorFormat("WMS自动批量过账错误，草稿ID：{0}，错误原因：{1}", draftID.DraftID, ex.Message);
                        }
                    }
                    else
                    {
                        Log.ErrorFormat("自动批量过账错误，数据：{0}，错误原因：未知操作类型", draftID.DraftID.SerializeJson());
                    }
                }
                // Whatever remains below 100 is flushed the same way once the queue is empty.
                if (postedBills.Count > 0)
                {
                    Task.Factory.StartNew(Delivery, postedBills.Take(postedBills.Count).ToList());
                    if (SysConfig.ConfigData.StockSyncWay.Contains(StockSyncWay.PushGoodsInfo))
                    {
                        Log.ErrorFormat("自动调同步库存003!");
                        Task.Factory.StartNew(StockSync, postedBills.Take(postedBills.Count).ToList());
                        if (isSerialVersion)
                        {
                            Task.Factory.StartNew(SerialSync, postedBills.Take(postedBills.Count).ToList());
                        }
                    }
                    postedBills.Clear();
                }
                // Clearing the flag lets the next BatchPost or WMSPost call start a new loop.
                isPosting = false;
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("自动批量过账错误：{0}", ex.Message);
                // If the message contains either timeout text, the loop restarts as a new task
                // with isPosting still set. Other errors clear the flag so a later call can start
                // over.
                if(ex.Message.Contains("超时") || ex.Message.ToLower().Contains("timeout"))
                {
                    Task.Factory.StartNew(DoPost);
                }
                else
                {
                    isPosting = false;
                }
            }
        }

        /// <summary>
        /// 过账单据(直接过账)
        /// </summary>
        /// <param name="bill">过账的单据</param>
        public bool DirectPost(BillPostData bill)
        {
            // A bill already queued for the background posting loop is refused here. The lock
            // below refuses one already being posted directly, so that two callers cannot both
            // add the same bill.
            if(postBills.Contains(bill))
            {
                return false;
            }
            lock(directLockObj)
            {
                if (directdraftIDs.Contains(bill))
                {
                    return false;
                }
                directdraftIDs.Add(bill);
            }

            try
            {
                // The handle is resolved once per instance and reused by later direct posts on it.
                if(postbill == null)
                {
                    postbill = ObjectFactory.GetNamedInstance<IBillHandle>(DefaultSetting.Product.ToString());
                }
                return postbill.Post(bill);
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("自动批量过账错误，草稿ID：{0}，错误原因：{1}", bill.DraftID , ex.Message);
                return false;
            }
            finally
            {
                // The claim is released on success, failure and exception alike, so the same bill
                // can be posted directly again later.
                lock (directLockObj) directdraftIDs.Remove(bill);
            }
        }
        /// <summary>
        /// WMS过账单据
        /// </summary>
        /// <param name="billdata">过账的单据</param>
        /// <param name="sync">是否同步过账</param>
        public bool WMSPost(BillPostData billdata, bool sync = false)
        {
            // OpType 1 makes DoPost send this bill through WMSPost when it is dequeued.
            billdata.OpType = 1;
            postHandle = ObjectFactory.GetNamedInstance<IBillHandle>(DefaultSetting.Product.ToString());
            // With sync, the bill is posted at once and the handle's result returned. Otherwise it
            // is queued, a loop starts only if none is running, and true comes back before any
            // posting happens.
            if (sync)
            {
                return postHandle.WMSPost(billdata);
            }
            else
            {
                postBills.Enqueue(billdata);
                lock (locObj)
                {
                    if (isPosting)
                    {
                        return true;
                    }
                    else
                    {
                        isPosting = true;
                    }
                    Task.Factory.StartNew(DoPost);
                }
                return true;
            }
        }
        /// <summary>
        /// Bills being posted by DirectPost right now, guarded by directLockObj and checked before
        /// each direct post.
        /// </summary>
        private static List<BillPostData> directdraftIDs = new List<BillPostData>();
        private static object directLockObj = new object();
        private IBillHandle postbill;

        /// <summary>
        /// 处理下单单据编号数据
        /// </summary>
        /// <param name="data">单据编号</param>
        /// <returns></returns>
        public List<List<long>> DealGatherBillID(HashObject data)
        {
            List<long> billIDs = new List<long>();
            // BillIDs is read as an object array, and each item is converted to long.
            foreach (var item in data["BillIDs"] as object[])
            {
                billIDs.Add(Convert.ToInt64(item));
            }
            List<GatherBillInfo> bills = new List<GatherBillInfo>();
            this.CreateDbHelper(db =>
            {
                bills = ConvertUtils.DataTableToList<GatherBillInfo>(DAL.GetBillInfo(billIDs));
            });
            // Orders with the same shop, warehouse, customer and bill date form one group, so each
            // inner list can become one gathered bill. For example, IDs 1 and 2 in shop 10 and ID
            // 3 in shop 11, with the same other keys, give [[1,2],[3]].
            var gatherBills = from c in bills
                              group c by new { c.EShopID, c.WhsID, c.BTypeID, c.BillDate };

            List<List<long>> gatherBillIDs = new List<List<long>>();
            foreach (var item in gatherBills)
            {
                gatherBillIDs.Add(item.Select(c => c.BillID).ToList());
            }
            return gatherBillIDs;
        }

        /// <summary>
        /// 配货
        /// </summary>
        public void Delivery(object param)
        {
            try
            {
                List<long> billIDs = param as List<long>;
                ResultData data = new ResultData();
                //配货
                IBillHandle handle = ObjectFactory.GetNamedInstance<IBillHandle>(DefaultSetting.Product.ToString());
                var deliveryInfo = handle.GetDeliveryInfo(billIDs, 1);
                if (deliveryInfo != null)
                {
                    // Delivery info is sent in chunks of 100; e.g. 230 entries go as 100, 100 and
                    // 30.
                    for (int i = 0; i < deliveryInfo.Count; i += 100)
                    {
                        new OrderDeliveryBLL().Delivery(deliveryInfo.Skip(i).Take(100).ToList());
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so the background task ends without a fault.
                Log.ErrorFormat("自动结存错误：{0}", ex.Message);
            }
        }
        /// <summary>
        /// 进行库存同步
        /// </summary>
        /// <param name="param">消息ID</param>
        private void StockSync(object param)
        {
            LogUtils.Info("过账调用同步库存.");
            try
            {
                List<long> paramID = param as List<long>;
                // An argument that is not a List<long> becomes null, and ?. passes a null array on
                // to the stock sync.
                new StockSyncBLL().ErpGoodsStockSync(paramID?.ToArray());
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("过账调用同步库存错误：{0}", ex.Message);
            }
        }

        /// <summary>
        /// 序列号同步
        /// </summary>
        /// <param name="param">消息编号</param>
        private void SerialSync(object param)
        {
            try
            {
                List<long> paramID = param as List<long>;
                // Passes the posted IDs to WhsSyncBLL.DeleteSerialNum; errors are only logged.
                new WhsSyncBLL().DeleteSerialNum(paramID);
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("自动同步序列号错误：{0}", ex.Message);
            }
        }

        /// <summary>
        /// 自动下载单据并生成
        /// </summary>
        /// <param name="billIDs"></param>
        public void AutoDownCreateBill(List<long> billIDs,int orderType)
        {
            if (orderType == (int)OrderType.Delivered)
            {
                // With BillReport, delivered orders are grouped by shop, warehouse, customer and
                // date. Each group goes to CreateBill in gathered mode, in chunks of at most 200;
                // e.g. a group of 450 gives 200, 200 and 50.
                if (SysConfig.ConfigData.BillCreateHandleWay.Contains(BillCreateHandleWay.BillReport))
                {
                    List<GatherBillInfo> bills = new List<GatherBillInfo>();
                    this.CreateDbHelper(db =>
                    {
                        bills = ConvertUtils.DataTableToList<GatherBillInfo>(DAL.GetBillInfo(billIDs));
                    });
                    var gatherBills = from c in bills
                                      group c by new { c.EShopID, c.WhsID, c.BTypeID, c.BillDate };
                    foreach (var item in gatherBills)
                    {
                        List<long> gatherBillIDs = item.Select(c => c.BillID).ToList();
                        if (gatherBillIDs.Count <= 200)
                        {
                            CreateBill((int)OrderType.Delivered, gatherBillIDs, true);
                        }
                        else
                        {
                            for (int i = 0; i < gatherBillIDs.Count; i += 200)
                            {
                                List<long> list = gatherBillIDs.Skip(i).Take(200).ToList();
                                if (list.Count == 0)
                                {
                                    break;
                                }
                                CreateBill((int)OrderType.Delivered, list, true);
                            }
                        }
                    }
                }
                else if (SysConfig.ConfigData.AutoSplit == 1 && SysConfig.ConfigData.BillCreateHandleWay.Contains(BillCreateHandleWay.SaleBillPost))
                {
                    // With AutoSplit 1 and sale posting on, each order is created alone, so each
                    // CreateBill call also posts it on this thread before the next begins.
                    foreach (long id in billIDs)
                    {
                        CreateBill((int)OrderType.Delivered, new List<long>() { id }, false);
                    }
                }
                else
                {
                    CreateBill((int)OrderType.Delivered, billIDs, false);
                }
            }
            else
            {
                // Other order types are read per bill and grouped by their stored OrderType, so
                // one call can mix returns, exchanges and refunds, and each group goes to
                // CreateBill under its own type.
                List<BillTypeInfo> typeinfo = new List<BillTypeInfo>();
                this.CreateDbHelper(db =>
                {
                    typeinfo = ConvertUtils.DataTableToList<BillTypeInfo>(DAL.GetBillType(billIDs));
                });
                var types = from c in typeinfo
                            group c by c.OrderType;
                foreach (var item in types)
                {
                    // Splitting into one call per order depends on AutoSplit and the
                    // RefundBillPost option for every group.
                    if (SysConfig.ConfigData.AutoSplit == 1 && SysConfig.ConfigData.BillCreateHandleWay.Contains(BillCreateHandleWay.RefundBillPost))
                    {
                        foreach (long id in item.Select(b => b.BillID).ToList())
                        {
                            CreateBill(item.Key, new List<long>() { id }, false);
                        }
                    }
                    else
                    {
                        CreateBill(item.Key, item.Select(b => b.BillID).ToList(), false);
                    }
                }
            }
        }
        /// <summary>
        /// 获取网店单据信息
        /// </summary>
        public class GatherBillInfo
        {
            /// <summary>
            /// 单据ID
            /// </summary>
            public long BillID { get; set; }
            /// <summary>
            /// 单据日期
            /// </summary>
            public string BillDate { get; set; }
            /// <summary>
            /// 网店ID
            /// </summary>
            public int EShopID { get; set; }
            /// <summary>
            /// 仓库ID
            /// </summary>
            public string WhsID
            {
                get;
                set;
            }
            /// <summary>
            /// 客户ID
            /// </summary>
            public string BTypeID
            {
                get;
                set;
            }
            /// <summary>
            /// 订单编号
            /// </summary>
            public string OrderCode
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Row shape for GetBillType results, used by AutoDownCreateBill to group bills by their
        /// order type.
        /// </summary>
        class BillTypeInfo
        {
            /// <summary>
            /// 订单类型
            /// </summary>
            public int OrderType { get; set; }
            /// <summary>
            /// 单据ID
            /// </summary>
            public long BillID { get; set; }
        }
    }
}
