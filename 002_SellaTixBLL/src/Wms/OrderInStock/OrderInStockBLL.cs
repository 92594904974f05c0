/*
 * Connects ERP inbound and sales-return documents with a warehouse management system (WMS) reached
 * through gateway methods called by HttpHelper.DoPost. Query methods pick a product-specific DAL
 * call from DefaultSetting.Product. The upload and cancel methods build batch requests from grid
 * rows (HashObject), post them, then record or delete local WMS links according to the per-order
 * errors and successes in the response. OrderInStock applies a WMS confirmation: it maps reported
 * quantities onto ERP detail lines, records them, and posts the bill when every line matches,
 * while UpdateStaus polls the WMS and feeds each returned status into it. Static lists guarded by
 * a lock keep the same rows from being uploaded by two concurrent calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SellaTix.Interface;
using SellaTix.Model.WMS.OrderInStock;
using SellaTix.Model.Base.Whs;
using System.Data;
using SellaTix.Utils;
using Carpa.Web.Script;
using SellaTix.Model.Enumeration.WMS;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Response.Wms;
using SellaTix.Model.Entity.Wms;
using SellaTix.Model.Model;
using Newtonsoft.Json;
using SellaTix.Model.WMS.WhsConfig;
using SellaTix.Model.WMS;
using System.Data.SqlClient;
using SellaTix.BLL.SysSet;
using SellaTix.Model.SysSet;
using System.Linq.Expressions;

namespace SellaTix.BLL.Wms.OrderInStock
{
    /// <summary>
    /// Registered with StructureMap under the plugin name OrderInStockManage and marked
    /// AutoCreateDAL; the generic arguments name the DAL type and the query model that
    /// QueryListData receives.
    /// </summary>
    [StructureMap.Pluggable("OrderInStockManage")]
    [AutoCreateDAL]
    public class OrderInStockBLL : Report.SpReportBLLParent<SellaTix.DAL.Wms.OrderInStock.OrderInStockDAL, SellaTix.Model.WMS.OrderInStock.OrderInStockQueryModel>
    {
        /// <summary>
        /// 获取WMS入库单数据
        /// </summary>
        /// <param name="queryParams"></param>
        /// <param name="result"></param>
        public override void QueryListData(OrderInStockQueryModel queryParams, ResultData result)
        {
            // The AftWMSFree system setting is copied onto the query model on every call, so the
            // DAL query sees the current configuration rather than whatever the caller set.
            queryParams.AftWMSFree = SysConfig.ConfigData.AftWMSFree;
            if (String.IsNullOrEmpty(queryParams.WhsErpIDList))
            {
                // An empty warehouse list is replaced with the same quoted literal QueryWhsConfig
                // returns when it finds nothing, so the DAL always receives a non-empty list in
                // the quoted, comma-separated form.
                queryParams.WhsErpIDList = "'00000'";
            }
            // One DAL list query runs for the current product; LorveVia/BC and CaiMao/CMB each
            // share a query. If DefaultSetting.Product matches none of these branches, result.Data
            // is left as the caller passed it.
            if (DefaultSetting.Product == ERPProduct.LorveVia || DefaultSetting.Product == ERPProduct.BC)
            {
                result.Data = this.DAL.QueryHHListData(queryParams);
            }
            else if (DefaultSetting.Product == ERPProduct.FenXiao)
            {
                result.Data = this.DAL.QueryFXListData(queryParams);
            }
            else if (DefaultSetting.Product == ERPProduct.FZT)
            {
                result.Data = this.DAL.QueryFZNETListData(queryParams);
            }
            else if (DefaultSetting.Product == ERPProduct.FZ)
            {
                result.Data = this.DAL.QueryFZSListData(queryParams);
            }
            else if (DefaultSetting.Product == ERPProduct.CaiMao || DefaultSetting.Product == ERPProduct.CMB)
            {
                result.Data = this.DAL.QueryCMListData(queryParams);
            }
            else if (DefaultSetting.Product == ERPProduct.QianFang)
            {
                result.Data = this.DAL.QueryQFListData(queryParams);
            }
        }

        /// <summary>
        /// 获取wms建议入库单
        /// </summary>
        /// <param name="inOrderCode"></param>
        /// <returns></returns>
        public System.Data.DataTable QueryWMSDetail(string inOrderCode)
        {
            // Starts as an empty table, and inside one CreateDbHelper scope the branch for the
            // current product replaces it. Unlike QueryListData, the final else catches every
            // unlisted product, so FenXiao and any other value use the FX query.
            System.Data.DataTable dt = new DataTable();
            CreateDbHelper(db =>
            {
                if (DefaultSetting.Product == ERPProduct.LorveVia || DefaultSetting.Product == ERPProduct.BC)
                {
                    dt = this.DAL.QueryHHWMSDetail(inOrderCode);
                }
                else if (DefaultSetting.Product == ERPProduct.FZT)
                {
                    dt = this.DAL.QueryFZNETWMSDetail(inOrderCode);
                }
                else if (DefaultSetting.Product == ERPProduct.FZ)
                {
                    dt = this.DAL.QueryFZSWMSDetail(inOrderCode);
                }
                else if (DefaultSetting.Product == ERPProduct.CaiMao || DefaultSetting.Product == ERPProduct.CMB)
                {
                    dt = this.DAL.QueryCMWMSDetail(inOrderCode);
                }
                else if (DefaultSetting.Product == ERPProduct.QianFang)
                {
                    dt = this.DAL.QueryQFWMSDetail(inOrderCode);
                }
                else
                {
                    dt = this.DAL.QueryFXWMSDetail(inOrderCode);
                }
            });
            return dt;
        }

        /// <summary>
        /// ERP入库单详情
        /// </summary>
        /// <param name="vchcode"></param>
        /// <param name="vchtype"></param>
        /// <param name="draft"></param>
        /// <param name="kTypeID"></param>
        /// <returns></returns>
        public System.Data.DataTable QueryDetail(long vchcode, int vchType, int draft, string kTypeID)
        {
            // Same product dispatch as QueryWMSDetail, but the DAL variants take different
            // arguments: the FZNET query ignores draft, and the QF and FX queries use only vchcode
            // and vchType. Callers in this class read columns such as DetailID, Qty, GoodsCode,
            // SKUCode, SKUName and Sku_ErpID from the returned rows, so a new product branch must
            // return them under the same names.
            System.Data.DataTable dt = new DataTable();
            CreateDbHelper(db =>
            {
                if (DefaultSetting.Product == ERPProduct.LorveVia || DefaultSetting.Product == ERPProduct.BC)
                {
                    dt = this.DAL.QueryHHDetail(vchcode, vchType, draft, kTypeID);
                }
                else if (DefaultSetting.Product == ERPProduct.FZT)
                {
                    dt = this.DAL.QueryFZNETDetail(vchcode, vchType, kTypeID);
                }
                else if (DefaultSetting.Product == ERPProduct.FZ)
                {
                    dt = this.DAL.QueryFZSDetail(vchcode, vchType, draft,kTypeID);
                }
                else if (DefaultSetting.Product == ERPProduct.CaiMao || DefaultSetting.Product == ERPProduct.CMB)
                {
                    dt = this.DAL.QueryCMDetail(vchcode, vchType, draft, kTypeID);
                }
                else if (DefaultSetting.Product == ERPProduct.QianFang)
                {
                    dt = this.DAL.QueryQFDetail(vchcode, vchType);
                }
                else
                {
                    dt = this.DAL.QueryFXDetail(vchcode, vchType);
                }
            });
            return dt;
        }

        /// <summary>
        /// Asks the gateway method "erp.wms.warehouse.get" for one page of 100 warehouses and
        /// returns their ERP ids as a comma-separated list of single-quoted values, e.g. 'K1','K2'.
        /// When the reported Total exceeds the rows covered so far, it calls itself for the next
        /// page and appends that result. Example: Total 250 from page 1 gives 100 ids, recurses to
        /// page 2 (250 &gt; 100), then to page 3 (250 &gt; 200), where 250 &gt; 300 is false and
        /// recursion stops, for 250 ids in three requests.
        /// </summary>
        public string QueryWhsConfig(int page)
        {
            var enity = new WmsWhsConfigGetEntity
            {
                Page = page,
                PageSize = 100,
                QueryStr = String.Empty,
                WhsErpID = String.Empty,
                Stt = 1,
            };
            // The company info from LoginHelper is sent with the request, and the JSON answer is
            // deserialised with Newtonsoft into the typed response before WmsWhsList and Total are
            // read.
            string result = HttpHelper.DoPost(JsonConvert.SerializeObject(enity), "erp.wms.warehouse.get", LoginHelper.GetCompanyInfo(true));
            var response = JsonConvert.DeserializeObject<WmsWhsConfigGetResponse>(result);
            var whsErpIds = String.Empty;
            if (response.WmsWhsList != null && response.WmsWhsList.Any())
            {
                foreach (var item in response.WmsWhsList)
                {
                    // The comma is added only once whsErpIds already holds something, so the first
                    // id gets no leading separator.
                    whsErpIds += (String.IsNullOrEmpty(whsErpIds) ? "" : ",") + String.Format("'{0}'", item.WhsErpID);
                }
                // The page is measured against a fixed size of 100, which has to match PageSize in
                // the request above, or pages would be skipped or fetched twice.
                if (response.Total > page * 100)
                {
                    page++;
                    var subIds = QueryWhsConfig(page);
                    whsErpIds += "," + subIds;
                }
            }
            // With no warehouses at all the quoted placeholder literal is returned instead of an
            // empty string, matching the default QueryListData applies.
            return String.IsNullOrEmpty(whsErpIds) ? "'00000'" : whsErpIds;
        }
        /// <summary>
        /// Applies one WMS inbound confirmation to the ERP bill. Steps run in a fixed order: look
        /// up the order record (and optionally rewrite the bill date), stop if it is missing or
        /// already confirmed, load the ERP detail lines, turn the reported lines into ERP DetailID
        /// quantities, record them with a log entry, and post the bill only when every ERP line was
        /// confirmed with its exact quantity. Exceptions after the early checks are logged and
        /// swallowed, so the caller sees only the returned ResultData.
        /// </summary>
        public ResultData OrderInStock(OrderStatus orderStatus, int type)
        {
            ResultData result = new ResultData();
            IHashObject orderinfo = null;
            // The order lookup and the optional bill-date update share one database scope; the
            // date is rewritten only when InStockUpdateDate is 1 and the WMS sent a ConfirmTime,
            // through the product's own DAL method, and products without a branch keep their date.
            CreateDbHelper(db =>
            {
                //修改log2008的入库确认记录
                orderinfo = this.DAL.OrderInStock(orderStatus.ErpOrderCode);
                //是否允许更新WMS确认后修改入库时间
                if (SysConfig.ConfigData.InStockUpdateDate == 1 && !String.IsNullOrEmpty(orderStatus.ConfirmTime))
                {
                    if (DefaultSetting.Product == ERPProduct.LorveVia || DefaultSetting.Product == ERPProduct.BC)
                    {
                        this.DAL.WMSUpdateHHBillDate(orderStatus.ConfirmTime, orderStatus.ErpOrderCode);
                    }
                    else if (DefaultSetting.Product == ERPProduct.FenXiao)
                    {
                        this.DAL.WMSUpdateFXBillDate(orderStatus.ConfirmTime, orderStatus.ErpOrderCode);
                    }
                    else if (DefaultSetting.Product == ERPProduct.FZT)
                    {
                        this.DAL.WMSUpdateFZNETBillDate(orderStatus.ConfirmTime, orderStatus.ErpOrderCode);
                    }
                    else if (DefaultSetting.Product == ERPProduct.FZ)
                    {
                        this.DAL.WMSUpdateFZSBillDate(orderStatus.ConfirmTime, orderStatus.ErpOrderCode);
                    }
                    else if (DefaultSetting.Product == ERPProduct.CaiMao || DefaultSetting.Product == ERPProduct.CMB)
                    {
                        this.DAL.WMSUpdateCMBillDate(orderStatus.ConfirmTime, orderStatus.ErpOrderCode);
                    }
                    else if (DefaultSetting.Product == ERPProduct.QianFang)
                    {
                        this.DAL.WMSUpdateQFBillDate(orderStatus.ConfirmTime, orderStatus.ErpOrderCode);
                    }
                }
            });
            // A missing record, or one whose BillNO is 0, ends here with only a message; IsSuccess
            // is not set on this path.
            if (orderinfo == null || orderinfo.GetValue<long>("BillNO") == 0)
            {
                result.CustomData = "入库单不存在";
                return result;
            }
            // Status 1 marks a confirmation already applied, so a repeated callback for the same
            // order returns success without recording quantities or posting again.
            if (orderinfo.GetValue<int>("Status") == 1)//入库单已确认过 说明wms确认过了
            {
                result.IsSuccess = true;
                result.CustomData = "入库单已经WMS入库";
                return result;
            }
            // BillNO serves as the ERP draft id for every later DAL call and for posting, with
            // BillType passed alongside it as the voucher type.
            long draftID = orderinfo.GetValue<long>("BillNO");
            int billType = orderinfo.GetValue<int>("BillType");
            // Starts true and is cleared by any ERP detail row whose confirmed quantity is missing
            // or different; it alone decides whether the bill is posted automatically at the end.
            bool isDetailQtyEqual = true;
            try
            {
                string ktypeid = String.Empty;
                // The ktypeid value is read first because QueryDetail needs it; QueryDetail opens
                // its own CreateDbHelper scope, so it is called between the two lambdas rather
                // than inside one, with draft passed as 1.
                CreateDbHelper(db =>
                {
                    ktypeid = this.DAL.GetKtypeID(draftID, billType);
                });
                System.Data.DataTable dt = QueryDetail(draftID, billType, 1, ktypeid);
                
                CreateDbHelper(db =>
                {
                    // WMSType and WMSVendor are cast straight from the stored integers; values
                    // outside the enums still cast and simply match none of the comparisons below.
                    WMSType wmsType = (WMSType)orderinfo.GetValue<int>("WMSType");
                    WMSVendor wmsVendor = (WMSVendor)orderinfo.GetValue<int>("WMSVendor");
                    // Only for the listed WMS types or vendor, and only on the LorveVia, BC,
                    // CaiMao and FenXiao products, are the reported OrderLineNo values treated as
                    // goods codes that must be turned into ERP DetailIDs; elsewhere they are
                    // compared with DetailID as they arrive.
                    bool updateSkuDetail = orderStatus.DetailInfo != null &&
                                           (wmsType == WMSType.飞驰 || wmsType == WMSType.捷康 || wmsVendor == WMSVendor.贰拾叁云)
                        && (DefaultSetting.Product == ERPProduct.LorveVia || DefaultSetting.Product == ERPProduct.BC || DefaultSetting.Product == ERPProduct.CaiMao || DefaultSetting.Product == ERPProduct.FenXiao);
                    //处理确认明细中的行号问题
                    if (updateSkuDetail)
                    {
                        // Extra lines produced when one goods code spans several ERP rows are
                        // collected here and appended after the loop, because adding to DetailInfo
                        // while enumerating it would throw.
                        var newDetails = new List<OrderDetail>();
                        foreach (var dti in orderStatus.DetailInfo)
                        {
                            if (String.IsNullOrEmpty(dti.OrderLineNo)) continue;
                            // The goods code is matched against the GoodsCode column with
                            // DataTable.Select; single quotes are doubled so a code containing a
                            // quote still forms a valid filter expression.
                            System.Data.DataRow[] goodsLines = dt.Select("GoodsCode='" + dti.OrderLineNo.Replace("'", "''") + "'");
                            // With no matching row, or a reported quantity of zero or less, the
                            // line number is cleared so the line matches no DetailID later and
                            // cannot count toward the quantity check.
                            if (goodsLines == null || goodsLines.Length == 0 || dti.ActualQty <= 0)
                            {
                                dti.OrderLineNo = "";
                            }
                            // Spreads the reported quantity over the matching ERP rows in table
                            // order: each row takes up to its own Qty, and the last row takes
                            // whatever remains, even above its Qty. Example: 10 reported over rows
                            // of 4, 3 and 5 gives 4, 3 and 3; 12 reported over rows of 4 and 3
                            // gives 4 and 8.
                            int surplus = dti.ActualQty;
                            for (int i = 0; i < goodsLines.Length; i++)
                            {
                                var detailRow = goodsLines[i];
                                int qty = Convert.ToInt32(detailRow["Qty"]);
                                var rowQty = i == goodsLines.Length - 1 ? surplus : qty >= surplus ? surplus : qty;
                                var detailId = detailRow["DetailID"].ToString();
                                // The first matching row reuses the incoming detail object,
                                // overwriting its goods code with the DetailID; later rows become
                                // new detail objects.
                                if (i == 0)
                                {
                                    dti.OrderLineNo = detailId;
                                    dti.ActualQty = rowQty;
                                }
                                else
                                {
                                    newDetails.Add(new OrderDetail
                                    {
                                        OrderLineNo = detailId,
                                        ActualQty = rowQty,
                                    });
                                }
                                // Once a row can absorb the remainder the loop stops and later
                                // rows get nothing; e.g. 3 reported over rows of 4 and 5 puts 3 on
                                // the first row only.
                                if (qty >= surplus)
                                {
                                    break;
                                }
                                surplus -= qty;
                            }
                        }
                        orderStatus.DetailInfo.AddRange(newDetails);
                    }
                    // A confirmation without lines becomes an empty list so the merge, recording
                    // and comparison loops below need no null checks; every ERP row then counts as
                    // unconfirmed.
                    if (orderStatus.DetailInfo == null)
                        orderStatus.DetailInfo = new List<OrderDetail>();
                    //合并相同行号的确认明细
                    if (orderStatus.DetailInfo.Any())
                    {
                        // Merges lines sharing an OrderLineNo into one line with the summed
                        // quantity, keeping the order of first appearance. Example: A:2, B:1, A:3
                        // becomes A:5, B:1. Lines cleared to an empty line number also merge into
                        // one empty entry.
                        var mergedDetails = new List<OrderDetail>();
                        foreach (var detail in orderStatus.DetailInfo)
                        {
                            // A line number already merged is skipped, so each distinct
                            // OrderLineNo is summed exactly once from all its occurrences through
                            // the Where below.
                            if (mergedDetails.Exists(d => d.OrderLineNo == detail.OrderLineNo)) continue;
                            var sameLines = orderStatus.DetailInfo.Where(d => d.OrderLineNo == detail.OrderLineNo);
                            mergedDetails.Add(new OrderDetail
                            {
                                OrderLineNo = detail.OrderLineNo,
                                ActualQty = sameLines.Sum(x => x.ActualQty),
                            });
                        }
                        orderStatus.DetailInfo = mergedDetails;
                    }
                    // Logs the confirmation after mapping and merging, which is exactly the data
                    // the following loops write.
                    LogUtils.InfoFormat("WMS入库接口信息：{0}", StringHelper.SerializeJson(orderStatus));
                    //先更新CRemark、CComment到入库明细表
                    foreach (var detail in orderStatus.DetailInfo)
                    {
                        //确认之前先更新备注
                        this.DAL.RecordDetail4Confirm(draftID, billType, detail,orderStatus.ErpOrderCode);
                    }
                    // Walks the ERP rows, not the confirmation lines: each row looks up its
                    // DetailID among the merged lines. Example: rows D1 (Qty 4) and D2 (Qty 3)
                    // with only D1:4 confirmed leave D2 missing, so isDetailQtyEqual becomes false
                    // and no automatic posting follows, though D1 is still recorded.
                    foreach (System.Data.DataRow dr in dt.Rows)
                    {
                        LogUtils.InfoFormat("WMS入库datatable：{0}", StringHelper.SerializeJson(dr));
                        // Confirmation lines whose number matches no DetailID never reach
                        // RecordDetail; only the RecordDetail4Confirm loop above sees them.
                        OrderDetail otd = orderStatus.DetailInfo.Find(c => c.OrderLineNo == dr["DetailID"].ToString());
                        if (otd == null || otd.ActualQty != Convert.ToInt32(dr["Qty"]))
                        {
                            isDetailQtyEqual = false;
                        }
                        if (otd != null)
                        {
                            this.DAL.RecordDetail(draftID, billType, otd, orderStatus.ErpOrderCode);
                        }
                    }
                    // The id passed to SaveWMSLog and WMSCode2BillReamrk depends only on the
                    // product group, and products in neither group pass an empty string. The same
                    // selection is repeated before posting below, so both copies must change
                    // together.
                    string id = String.Empty;
                    if (DefaultSetting.Product == ERPProduct.LorveVia || DefaultSetting.Product == ERPProduct.BC
                        || DefaultSetting.Product == ERPProduct.QianFang || DefaultSetting.Product == ERPProduct.FZT
                        || DefaultSetting.Product == ERPProduct.FZ)
                    {
                        id = "00000";
                    }
                    if (DefaultSetting.Product == ERPProduct.FenXiao || DefaultSetting.Product == ERPProduct.CaiMao
                        || DefaultSetting.Product == ERPProduct.CMB)
                    {
                        id = "00001";
                    }
                    this.DAL.SaveWMSLog(draftID, billType, id, "WMS入库单回传更新明细数量订单状态");
                    // With WMSToBillNoSummary set to 1 the WMS order code is written onto the ERP
                    // bill, keyed by the draft id, the id chosen above and the bill type.
                    if (SysConfig.ConfigData.WMSToBillNoSummary == 1)//操作WMS单号将单号匹配到retockin的CConvertInfo字段里面
                    {
                        this.DAL.WMSCode2BillReamrk(orderStatus.ErpOrderCode, draftID.ToString(), id, billType);
                    }
                });
                // Posting runs in a separate CreateDbHelper scope after all recording has
                // finished, and only when isDetailQtyEqual survived every ERP row; WMSPost is
                // called with false as its second argument.
                CreateDbHelper(db =>
                {
                    if (isDetailQtyEqual)
                    {
                        string id = String.Empty;
                        if (DefaultSetting.Product == ERPProduct.LorveVia || DefaultSetting.Product == ERPProduct.BC
                            || DefaultSetting.Product == ERPProduct.QianFang || DefaultSetting.Product == ERPProduct.FZT
                            || DefaultSetting.Product == ERPProduct.FZ)
                        {
                            id = "00000";
                        }
                        if (DefaultSetting.Product == ERPProduct.FenXiao || DefaultSetting.Product == ERPProduct.CaiMao
                            || DefaultSetting.Product == ERPProduct.CMB)
                        {
                            id = "00001";
                        }
                        //确认成功直接过账错误不影响确认成功
                        bool isSuccessWMSPost = new Order.CreateBillBLL().WMSPost(new SellaTix.Model.Entity.Order.BillPostData { BillType = billType, DraftID = draftID }, false);
                        // The automatic-posting log entry is written only when WMSPost reports
                        // success; a false result leaves the bill unposted without touching
                        // result.
                        if (isSuccessWMSPost)
                            this.DAL.SaveWMSLog(draftID, billType, id, "WMS入库单回传更新后自动过账");
                    }
                });

            }
            catch (Exception ex)
            {
                // Only the exception message is logged; the caller receives the same result object
                // as on the normal path, so a failure here shows up only in the log.
                LogUtils.ErrorFormat("WMS入库确认本地订单过账错误：{0}", ex.Message);
            }
            return result;
        }
        /// <summary>
        /// Rows currently being sent by Upload, shared by all instances and requests because the
        /// field is static; every access goes through lockOjb.
        /// </summary>
        private static List<HashObject> syncingList = new List<HashObject>();
        /// <summary>
        /// Lock object for syncingList, also taken by UploadReturn around syncingReturnList.
        /// </summary>
        private static object lockOjb = new object();

        /// <summary>
        /// 同步数据到WMS系统中
        /// </summary>
        /// <param name="obj"></param>
        public ResultData Upload(List<HashObject> objList)
        {
            // Under the lock, rows already being uploaded by another call are removed from
            // objList, which changes the caller's own list, and the rest are registered; the
            // finally block unregisters them. List.Contains is used, so HashObject equality
            // decides what counts as the same row.
            lock (lockOjb)
            {
                objList.RemoveAll(b => syncingList.Contains(b));
                syncingList.AddRange(objList);
            }
            // Each row is checked, turned into an EntryOrderCreateModel with its detail lines, and
            // collected; all collected orders then go to "wms.entryorder.create" in one request,
            // and the response decides which are recorded locally. errorList gathers both rows
            // rejected before sending and orders the WMS rejected.
            ResultData re = new ResultData();
            List<BatchErrorMessage> errorList = new List<BatchErrorMessage>();
            try
            {
                List<EntryItem> itemList = new List<EntryItem>();
                EntryItem entryItem = new EntryItem();
                WmsEntryOrderCreateEntity request = new WmsEntryOrderCreateEntity();
                EntryOrderCreateModel createModel = new EntryOrderCreateModel();
                List<EntryOrderCreateModel> orderList = new List<EntryOrderCreateModel>();
                foreach (HashObject obj in objList)
                {
                    string wmsOrderCode = string.Empty;
                    var checkResult = new ResultData();
                    CreateDbHelper(db =>
                    {
                        // CheckIsSync returns IsSuccess true when the voucher is already linked to
                        // the WMS; otherwise its Data carries the WMS order code to send, used
                        // below as EntryOrderCode.
                        checkResult = this.DAL.CheckIsSync(new SellaTix.Model.WMS.WMSCheckSyncModel { Vchcode = obj["vchcode"].ToString(), VchType = Convert.ToInt32(obj["vchType"]), OperatorID = SessionManager.UserID, WhsID = Convert.ToInt32(obj["WhsID"]), WmsType = Convert.ToInt32(obj["WMSTypeID"]), WMSVendor = Convert.ToInt32(obj["WMSVendorID"]) });
                    });
                    if (checkResult.IsSuccess)
                    {
                        errorList.Add(new BatchErrorMessage { ErrCode = obj["Number"].ToString(), Message = "订单已经同步到WMS,不能再次同步" });
                        continue;
                    }
                    else
                    {
                        wmsOrderCode = checkResult.Data.ToString();
                    }
                    // DraftStr equal to "是" marks a posted bill, which is reported as an error and
                    // not sent.
                    if (obj["DraftStr"].ToString() == "是")
                    {
                        errorList.Add(new BatchErrorMessage { ErrCode = obj["Number"].ToString(), Message = "订单已过账" });
                        continue;
                    }
                    // Fields come straight from the row's columns; OperateTime falls back to the
                    // current time when ECreateTime is empty and is formatted as yyyy-MM-dd
                    // HH:mm:ss either way. WhsErpID and BTypeErpID are filled only for LorveVia
                    // with WMSTypeID 5 and are empty otherwise.
                    createModel = new EntryOrderCreateModel
                    {
                        Number = obj["Number"].ToString(),
                        Vchcode = obj["vchcode"].ToString(),
                        EntryOrderCode = wmsOrderCode,
                        LogisticsCode = "123456789",
                        OperateTime = String.IsNullOrEmpty(obj["ECreateTime"].ToString()) ? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") : Convert.ToDateTime(obj["ECreateTime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"),
                        WmsWhsCode = obj["WmsWhsCode"].ToString(),
                        ShipperCode = obj["ShipperCode"].ToString(),
                        UserID = obj["UserID"].ToString(),
                        WmsType = (WMSType)System.Enum.ToObject(typeof(WMSType), Convert.ToInt32(obj["WMSTypeID"])),
                        WMSVendor = (WMSVendor)Convert.ToInt32(obj["WMSVendorID"]),
                        WhsID = Convert.ToInt32(obj["WhsID"]),
                        Receiver = "示例商贸",
                        ReceiverCity = "示例市",
                        ReceiverDetailAddress = "示例路1号示例园区A1",
                        ReceiverMobile = "13800000000",
                        ReceiverProvince = "示例省",
                        Sender = "示例商贸",
                        SenderCity = "示例市",
                        SenderDetailAddress = "示例路1号示例园区A1",
                        SenderMobile = "13800000000",
                        SenderProvince = "示例省",
                        SupplierCode = obj["BTypeCode"].ToString(),
                        SupplierName = obj["BTypeName"].ToString(),
                        VchType = Convert.ToInt32(obj["vchType"]),
                        Remark = obj["Remark"].ToString(),
                        Def1 = "0",
                        WhsErpID = (DefaultSetting.Product == ERPProduct.LorveVia && Convert.ToInt32(obj["WMSTypeID"]) == 5) ? obj["KTypeID"].ToString() : "",
                        BTypeErpID = (DefaultSetting.Product == ERPProduct.LorveVia && Convert.ToInt32(obj["WMSTypeID"]) == 5) ? obj["BTypeID"].ToString() : "",
                        WMSToBillNoSummary = SysConfig.ConfigData.WMSToBillNoSummary,
                        Supplier = obj["Supplier"].ToString()
                    };
                    // When the InStock setting lists remark sources, Remark is rebuilt from them
                    // in the setting's order, each followed by a full-width semicolon, replacing
                    // the Remark set above. Example: a setting of InStockSummary then
                    // InStockElyName yields the Summary value, a semicolon, the ElyName value and
                    // a semicolon.
                    if (SysConfig.ConfigData.InStock.Count > 0)
                    {
                        string tmp = string.Empty;
                        foreach (var item_2 in SysConfig.ConfigData.InStock)
                        {
                            if (item_2 == InStockRemark.InStockElyName)
                            {
                                tmp += obj["ElyName"].ToString() + "；";
                            }
                            if (item_2 == InStockRemark.InStockExplain)
                            {
                                tmp += obj["Remark"].ToString() + "；";
                            }
                            if (item_2 == InStockRemark.InStockSummary)
                            {
                                tmp += obj["Summary"].ToString() + "；";
                            }
                        }
                        createModel.Remark = tmp;
                    }
                    // The voucher type picks the WMS order type, first match wins: 34 or 201 give
                    // SFC; 234, 187, 188, 17 or 21 give PFC; 14 gives OTR; 45 gives RTW only with
                    // the Rio WMS type; anything else gets SFC. Example: vchType 45 with a non-Rio
                    // type falls through to SFC.
                    if (Convert.ToInt32(obj["vchType"]) == 34 || Convert.ToInt32(obj["vchType"]) == 201)
                    {
                        createModel.OrderType = WMSOrderType.SFC;
                    }
                    else if (Convert.ToInt32(obj["vchType"]) == 234 || Convert.ToInt32(obj["vchType"]) == 187 || Convert.ToInt32(obj["vchType"]) == 188)
                    {
                        createModel.OrderType = WMSOrderType.PFC;
                    }
                    else if (Convert.ToInt32(obj["vchType"]) == 17 || Convert.ToInt32(obj["vchType"]) == 21)
                    {
                        createModel.OrderType = WMSOrderType.PFC;
                    }
                    else if (Convert.ToInt32(obj["vchType"]) == 14)
                    {
                        createModel.OrderType = WMSOrderType.OTR;
                    }
                    else if (((WMSType)System.Enum.ToObject(typeof(WMSType), Convert.ToInt32(obj["WMSTypeID"]))) == WMSType.Rio && Convert.ToInt32(obj["vchType"]) == 45)
                    {
                        createModel.OrderType = WMSOrderType.RTW;
                    }
                    else
                    {
                        createModel.OrderType = WMSOrderType.SFC;
                    }
                    // The 飞驰 WMS type always sends SFC, overriding whatever the voucher type chose
                    // above.
                    if (((WMSType)System.Enum.ToObject(typeof(WMSType), Convert.ToInt32(obj["WMSTypeID"]))) == WMSType.飞驰)
                    {
                        createModel.OrderType = WMSOrderType.SFC;
                    }

                    // Detail lines are read with the row's own draft flag and ktypeid, and each
                    // ERP row becomes one item whose OrderLineNo is its DetailID. Product-specific
                    // fields are filled only for their product (batch and dates for LorveVia,
                    // KWTypeID for BC and LorveVia, colour and size for FZT and FZ, item id and
                    // combined flag for FenXiao), so those columns need exist only for that
                    // product; others get empty strings or 0.
                    DataTable dt = QueryDetail(Convert.ToInt64(obj["vchcode"]), Convert.ToInt32(obj["vchType"]), Convert.ToInt32(obj["draft"]), obj["KTypeID"].ToString());
                    foreach (DataRow dr in dt.Rows)
                    {
                        itemList.Add(entryItem = new EntryItem
                        {
                            OrderLineNo = dr["DetailID"].ToString(),
                            ItemCode = dr["SKUCode"].ToString(),
                            ItemName = dr["SKUName"].ToString(),
                            GoodsErpID = dr["Sku_ErpID"].ToString(),
                            PlanQty = dr["Qty"].ToString(),
                            Remark = dr["Comment"].ToString(),
                            Blockno = DefaultSetting.Product == ERPProduct.LorveVia ? dr["Blockno"].ToString() : "",
                            ProDate = DefaultSetting.Product == ERPProduct.LorveVia ? dr["ProDate"].ToString() : "",
                            UsefulEndDate = (DefaultSetting.Product == ERPProduct.LorveVia) ? dr["UsefulEndDate"].ToString() : "",
                            PTypeID = dr["GoodsErpID"].ToString(),
                            KWTypeID = (DefaultSetting.Product == ERPProduct.BC || DefaultSetting.Product == ERPProduct.LorveVia) ? dr["KWTypeID"].ToString() : "",
                            ColorID = (DefaultSetting.Product == ERPProduct.FZT || DefaultSetting.Product == ERPProduct.FZ) ? dr["ColorID"].ToString() : "",
                            SizeID = (DefaultSetting.Product == ERPProduct.FZT || DefaultSetting.Product == ERPProduct.FZ) ? dr["SizeID"].ToString() : "",
                            FXItemID = DefaultSetting.Product == ERPProduct.FenXiao?Convert.ToInt32(dr["ItemID"]):0,
                            IsCombined =  DefaultSetting.Product == ERPProduct.FenXiao?Convert.ToInt32(dr["IsCombined"]):0
                        });
                    }
                    createModel.Items = itemList;
                    orderList.Add(createModel);
                    // A fresh list is started after each order so no two orders share one Items
                    // list.
                    itemList = new List<EntryItem>();
                }
                request.orders = orderList;
                // Responses are matched back to orders by Number: the response's EntryOrderCode is
                // compared with the ERP Number rather than with the WMS code sent in the request.
                var response = StringHelper.DeserializeJson<WmsEntryOrderCreateResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(request), "wms.entryorder.create", LoginHelper.GetCompanyInfo(true)));
                CreateDbHelper(db =>
                {
                    // A non-zero Code means some orders failed. Successes are applied only when
                    // orderErrors is present: failed orders are dropped from the request,
                    // successful ones get their EntryOrderID, and the remainder is stored with
                    // InsWmsInfo. The overall result is false however many succeeded.
                    if (response.Code != 0)
                    {
                        var updateList = new List<EntryOrderCreateModel>();
                        if (response.orderErrors != null)
                        {
                            foreach (var item in response.orderErrors)
                            {
                                foreach (var order in request.orders)
                                {
                                    if (order.Number == item.EntryOrderCode)
                                    {
                                        updateList.Add(order);
                                    }
                                }
                                errorList.Add(new BatchErrorMessage { ErrCode = item.EntryOrderCode, Message = item.Msg });
                                LogUtils.InfoFormat("【WMS入库单同步*请求*参数】：{0}", item.RequestInfo);
                                LogUtils.InfoFormat("【WMS入库单同步&响应&参数】：{0}", item.ResponseInfo);
                            }
                            if (response.successOrders != null)
                            {
                                foreach (var item in response.successOrders)
                                {
                                    foreach (var order in request.orders)
                                    {
                                        if (order.Number == item.EntryOrderCode)
                                        {
                                            order.EntryOrderID = item.EntryOrderID;
                                        }
                                    }
                                    LogUtils.InfoFormat("【WMS入库单同步*请求*参数】：{0}", item.RequestInfo);
                                    LogUtils.InfoFormat("【WMS入库单同步&响应&参数】：{0}", item.ResponseInfo);
                                }
                            }
                            // The request object itself is what InsWmsInfo stores, so removing
                            // failed orders here is what keeps them from being linked locally.
                            request.orders.RemoveAll(o => updateList.Contains(o));
                            this.DAL.InsWmsInfo(request, SessionManager.UserID);
                        }
                        re.IsSuccess = false;
                        re.Data = errorList;
                    }
                    else
                    {
                        // Code 0: every sent order succeeded, and each gets its EntryOrderID
                        // before the whole request is stored. IsSuccess still ends false if any
                        // row was rejected before sending.
                        foreach (var sucorder in response.successOrders)
                        {
                            foreach (var order in request.orders)
                            {
                                if (order.Number == sucorder.EntryOrderCode)
                                {
                                    order.EntryOrderID = sucorder.EntryOrderID;
                                }
                            }
                            LogUtils.InfoFormat("【WMS入库单同步*请求*参数】：{0}", sucorder.RequestInfo);
                            LogUtils.InfoFormat("【WMS入库单同步&响应&参数】：{0}", sucorder.ResponseInfo);
                        }
                        this.DAL.InsWmsInfo(request, SessionManager.UserID);
                        re.IsSuccess = errorList.Count > 0 ? false : true;
                        re.Data = errorList;
                    }
                });
            }
            catch (Exception ex)
            {
                // The full exception text goes to the log while the caller gets only its message,
                // together with whatever errors were gathered before the failure.
                LogUtils.ErrorFormat("WMS入库单同步错误：{0}", ex.ToString());
                re.IsSuccess = false;
                re.CustomData = ex.Message;
                re.Data = errorList;
            }
            finally
            {
                // Unregistering happens in finally so a failed upload does not leave its rows
                // blocked for later calls.
                lock (lockOjb)
                {
                    syncingList.RemoveAll(b => objList.Contains(b));
                }
            }
            return re;
        }

        /// <summary>
        /// Rows currently being sent by UploadReturn, kept in a list apart from syncingList so an
        /// entry upload and a return upload do not filter out each other's rows.
        /// </summary>
        private static List<HashObject> syncingReturnList = new List<HashObject>();
        private static object lockReturnOjb = new object();

            /// <summary>
        /// 销退单同步
        /// </summary>
        /// <param name="objList"></param>
        /// <returns></returns>
        public ResultData UploadReturn(List<HashObject> objList)
        {
            // Same in-flight guard as Upload, checked against syncingReturnList, under the lock
            // that Upload also uses.
            lock (lockOjb)
            {
                objList.RemoveAll(b => syncingReturnList.Contains(b));
                syncingReturnList.AddRange(objList);
            }

            // Mirrors Upload for sales returns: rows pass the same sync and posted checks, become
            // ReturnOrderCreateModel entries with RtwOrderType 2, and go to
            // "wms.returnorder.create" in one request.
            ResultData re = new ResultData();
            List<BatchErrorMessage> errorList = new List<BatchErrorMessage>();
            try
            {
                List<ReturnItem> itemList = new List<ReturnItem>();
                ReturnItem returnItem = new ReturnItem();
                WmsReturnOrderCreateEntity request = new WmsReturnOrderCreateEntity();
                ReturnOrderCreateModel createModel = new ReturnOrderCreateModel();
                List<ReturnOrderCreateModel> orderList = new List<ReturnOrderCreateModel>();
                foreach (HashObject obj in objList)
                {
                    string wmsOrderCode = string.Empty;
                    var checkResult = new ResultData();
                    CreateDbHelper(db =>
                    {
                        checkResult = this.DAL.CheckIsSync(new SellaTix.Model.WMS.WMSCheckSyncModel { Vchcode = obj["vchcode"].ToString(), VchType = Convert.ToInt32(obj["vchType"]), OperatorID = SessionManager.UserID, WhsID = Convert.ToInt32(obj["WhsID"]), WmsType = Convert.ToInt32(obj["WMSTypeID"]), WMSVendor = Convert.ToInt32(obj["WMSVendorID"]) });
                    });
                    if (checkResult.IsSuccess)
                    {
                        errorList.Add(new BatchErrorMessage { ErrCode = obj["Number"].ToString(), Message = "订单已经同步到WMS,不能再次同步" });
                        continue;
                    }
                    else
                    {
                        wmsOrderCode = checkResult.Data.ToString();
                    }
                    if (obj["DraftStr"].ToString() == "是")
                    {
                        errorList.Add(new BatchErrorMessage { ErrCode = obj["Number"].ToString(), Message = "订单已过账" });
                        continue;
                    }

                    createModel = new ReturnOrderCreateModel
                    {
                        Number = obj["Number"].ToString(),
                        Vchcode = obj["vchcode"].ToString(),
                        ReturnOrderCode = wmsOrderCode,
                        LogisticsCode = "123456789",
                        WmsWhsCode = obj["WmsWhsCode"].ToString(),
                        ShipperCode = obj["ShipperCode"].ToString(),
                        UserID = obj["UserID"].ToString(),
                        WmsType = (WMSType)System.Enum.ToObject(typeof(WMSType), Convert.ToInt32(obj["WMSTypeID"])),
                        WMSVendor = (WMSVendor)Convert.ToInt32(obj["WMSVendorID"]),
                        WhsID = Convert.ToInt32(obj["WhsID"]),
                        Sender = "示例商贸",
                        SenderCity = "示例市",
                        SenderDetailAddress = "示例路1号示例园区A1",
                        SenderMobile = "13800000000",
                        SenderProvince = "示例省",
                        BillNO = obj["BillNO"].ToString(),
                        SHFlag = Convert.ToInt32(obj["SHFlag"]),
                        VchType = Convert.ToInt32(obj["vchType"]),
                        Remark = obj["Remark"].ToString(),
                        RtwOrderType = 2,
                        WhsErpID = (DefaultSetting.Product == ERPProduct.LorveVia && Convert.ToInt32(obj["WMSTypeID"]) == 5) ? obj["KTypeID"].ToString() : "",
                        BTypeErpID = (DefaultSetting.Product == ERPProduct.LorveVia && Convert.ToInt32(obj["WMSTypeID"]) == 5) ? obj["BTypeID"].ToString() : "",
                        WMSToBillNoSummary = SysConfig.ConfigData.WMSToBillNoSummary
                    };
                    // A null WMSOutOrderID in the row becomes an empty string, while OutOrderCode
                    // is converted directly.
                    createModel.PreDeliveryOrderId = (obj["WMSOutOrderID"] == null) ? String.Empty : obj["WMSOutOrderID"].ToString();
                    createModel.PreDeliveryOrderCode = obj["OutOrderCode"].ToString();
                    // Same remark rebuild as in Upload, driven by the InStock setting.
                    if (SysConfig.ConfigData.InStock.Count > 0)
                    {
                        string tmp = string.Empty;
                        foreach (var item_2 in SysConfig.ConfigData.InStock)
                        {
                            if (item_2 == InStockRemark.InStockElyName)
                            {
                                tmp += obj["ElyName"].ToString() + "；";
                            }
                            if (item_2 == InStockRemark.InStockExplain)
                            {
                                tmp += obj["Remark"].ToString() + "；";
                            }
                            if (item_2 == InStockRemark.InStockSummary)
                            {
                                tmp += obj["Summary"].ToString() + "；";
                            }
                        }
                        createModel.Remark = tmp;
                    }
                    // Return items use the same column mapping as entry items, without the row
                    // comment.
                    DataTable dt = QueryDetail(Convert.ToInt64(obj["vchcode"]), Convert.ToInt32(obj["vchType"]), Convert.ToInt32(obj["draft"]), obj["KTypeID"].ToString());

                    foreach (DataRow dr in dt.Rows)
                    {
                        itemList.Add(returnItem = new ReturnItem
                        {
                            OrderLineNo = dr["DetailID"].ToString(),
                            ItemCode = dr["SKUCode"].ToString(),
                            ItemName = dr["SKUName"].ToString(),
                            GoodsErpID = dr["Sku_ErpID"].ToString(),
                            PlanQty = dr["Qty"].ToString(),
                            Blockno = DefaultSetting.Product == ERPProduct.LorveVia ? dr["Blockno"].ToString() : "",
                            ProDate = DefaultSetting.Product == ERPProduct.LorveVia ? dr["ProDate"].ToString() : "",
                            UsefulEndDate = (DefaultSetting.Product == ERPProduct.LorveVia) ? dr["UsefulEndDate"].ToString() : "",
                            PTypeID = dr["GoodsErpID"].ToString(),
                            KWTypeID = (DefaultSetting.Product == ERPProduct.BC || DefaultSetting.Product == ERPProduct.LorveVia) ? dr["KWTypeID"].ToString() : "",
                            ColorID = (DefaultSetting.Product == ERPProduct.FZT || DefaultSetting.Product == ERPProduct.FZ) ? dr["ColorID"].ToString() : "",
                            SizeID = (DefaultSetting.Product == ERPProduct.FZT || DefaultSetting.Product == ERPProduct.FZ) ? dr["SizeID"].ToString() : "",
                            FXItemID = DefaultSetting.Product == ERPProduct.FenXiao ? Convert.ToInt32(dr["ItemID"]) : 0,
                            IsCombined = DefaultSetting.Product == ERPProduct.FenXiao ? Convert.ToInt32(dr["IsCombined"]) : 0
                        });
                    }
                    createModel.Items = itemList;
                    orderList.Add(createModel);
                    itemList = new List<ReturnItem>();
                }
                request.orderList = orderList;
                var response = StringHelper.DeserializeJson<WmsReturnOrderCreateResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(request), "wms.returnorder.create", LoginHelper.GetCompanyInfo(true)));
              
                CreateDbHelper(db =>
                {
                    // Logs the complete request JSON, including orders that may be dropped below.
                    LogUtils.InfoFormat("销退单同步接口json{0}", StringHelper.SerializeJson(request));
                    if (response.Code != 0)
                    {
                        var updateList = new List<ReturnOrderCreateModel>();
                        if (response.orderErrors != null)
                        {
                            foreach (var item in response.orderErrors)
                            {
                                foreach (var order in request.orderList)
                                {
                                    if (order.Number == item.ReturnOrderCode)
                                    {
                                        updateList.Add(order);
                                    }
                                }
                                errorList.Add(new BatchErrorMessage { ErrCode = item.ReturnOrderCode, Message = item.Msg });
                                LogUtils.InfoFormat("【WMS销售退货单同步*请求*参数】：{0}", item.RequestInfo);
                                LogUtils.InfoFormat("【WMS销售退货单同步&响应&参数】：{0}", item.ResponseInfo);
                            }
                            if (response.successOrders != null)
                            {
                                foreach (var item in response.successOrders)
                                {
                                    foreach (var order in request.orderList)
                                    {
                                        if (order.Number == item.ReturnOrderCode)
                                        {
                                            order.ReturnOrderID = item.ReturnOrderID;
                                        }
                                    }
                                    LogUtils.InfoFormat("【WMS销售退货单同步*请求*参数】：{0}", item.RequestInfo);
                                    LogUtils.InfoFormat("【WMS销售退货单同步&响应&参数】：{0}", item.ResponseInfo);

                                }
                            }
                            // Unlike Upload, storage is skipped when every order failed, so this
                            // branch never hands InsWmsInfo an empty order list.
                            request.orderList.RemoveAll(o => updateList.Contains(o));
                            if (request.orderList.Count != 0)
                            {
                                this.DAL.InsWmsInfo(request, SessionManager.UserID);
                            }
                        }
                        re.IsSuccess = false;
                        re.Data = errorList;
                    }
                    else
                    {
                        // All sent returns succeeded; each gets its ReturnOrderID from the
                        // matching Number before the request is stored.
                        foreach (var item in response.successOrders)
                        {
                            foreach (var order in request.orderList)
                            {
                                if (order.Number == item.ReturnOrderCode)
                                {
                                    order.ReturnOrderID = item.ReturnOrderID;
                                }
                            }
                            LogUtils.InfoFormat("【WMS销售退货单同步*请求*参数】：{0}", item.RequestInfo);
                            LogUtils.InfoFormat("【WMS销售退货单同步&响应&参数】：{0}", item.ResponseInfo);

                        }
                        this.DAL.InsWmsInfo(request, SessionManager.UserID);
                        re.IsSuccess = errorList.Count > 0 ? false : true;
                        re.Data = errorList;
                    }
                });
            }
            catch (Exception ex)
            {
                // Same error handling as Upload: full text logged, message and gathered errors
                // returned, and the finally block releases the rows.
                LogUtils.ErrorFormat("WMS销售退货单同步错误：{0}", ex.ToString());
                re.IsSuccess = false;
                re.CustomData = ex.Message;
                re.Data = errorList;
            }
            finally
            {
                lock (lockOjb)
                {
                    syncingReturnList.RemoveAll(b => objList.Contains(b));
                }
            }
            return re;
        }

        /// <summary>
        /// 锐特WMS回退
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public ResultData CallBack4RTWms(List<HashObject> objList)
        {
            // Resends already-linked entry orders to "wms.entryorder.create" with Def1 "2" and
            // EntryOrderCode taken from WMSSyncOrderCode, then deletes the local WMS links of the
            // orders that went through. Unlike Upload there is no sync check, no in-flight guard
            // and no try/catch, so an exception from the HTTP call or a row conversion reaches the
            // caller.
            ResultData re = new ResultData();
            List<BatchErrorMessage> errorList = new List<BatchErrorMessage>();
            List<EntryItem> itemList = new List<EntryItem>();
            EntryItem entryItem = new EntryItem();
            WmsEntryOrderCreateEntity request = new WmsEntryOrderCreateEntity();
            EntryOrderCreateModel createModel = new EntryOrderCreateModel();
            List<EntryOrderCreateModel> orderList = new List<EntryOrderCreateModel>();
            foreach (HashObject obj in objList)
            {
                // Posted bills are reported and left out of the request.
                if (obj["DraftStr"].ToString() == "是")
                {
                    errorList.Add(new BatchErrorMessage { ErrCode = obj["Number"].ToString(), Message = "订单已过账" });
                    continue;
                }
                createModel = new EntryOrderCreateModel
                {
                    Number = obj["Number"].ToString(),
                    Vchcode = obj["vchcode"].ToString(),
                    EntryOrderCode = obj["WMSSyncOrderCode"].ToString(),//给我们系统订单编号
                    LogisticsCode = "123456789",
                    OperateTime = String.IsNullOrEmpty(obj["ECreateTime"].ToString()) ? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") : Convert.ToDateTime(obj["ECreateTime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"),
                    WmsWhsCode = obj["WmsWhsCode"].ToString(),
                    ShipperCode = obj["ShipperCode"].ToString(),
                    UserID = obj["UserID"].ToString(),
                    WmsType = (WMSType)System.Enum.ToObject(typeof(WMSType), Convert.ToInt32(obj["WMSTypeID"])),
                    WhsID = Convert.ToInt32(obj["WhsID"]),
                    Receiver = "示例商贸",
                    ReceiverCity = "示例市",
                    ReceiverDetailAddress = "示例路1号示例园区A1",
                    ReceiverMobile = "13800000000",
                    ReceiverProvince = "示例省",
                    Sender = "示例商贸",
                    SenderCity = "示例市",
                    SenderDetailAddress = "示例路1号示例园区A1",
                    SenderMobile = "13800000000",
                    SenderProvince = "示例省",
                    SupplierCode = obj["BTypeCode"].ToString(),
                    SupplierName = obj["BTypeName"].ToString(),
                    VchType = Convert.ToInt32(obj["vchType"]),
                    Remark = obj["Remark"].ToString(),
                    Def1 = "2"
                };
                // A narrower mapping than Upload: 34 gives SFC; 234, 17 or 21 give PFC; 45 with
                // the Rio type gives RTW; any other voucher type leaves OrderType at the model's
                // default.
                if (Convert.ToInt32(obj["vchType"]) == 34)
                {
                    createModel.OrderType = WMSOrderType.SFC;
                }
                else if (Convert.ToInt32(obj["vchType"]) == 234)
                {
                    createModel.OrderType = WMSOrderType.PFC;
                }
                else if (Convert.ToInt32(obj["vchType"]) == 17 || Convert.ToInt32(obj["vchType"]) == 21)
                {
                    createModel.OrderType = WMSOrderType.PFC;
                }
                else if (((WMSType)System.Enum.ToObject(typeof(WMSType), Convert.ToInt32(obj["WMSTypeID"]))) == WMSType.Rio && Convert.ToInt32(obj["vchType"]) == 45)
                {
                    createModel.OrderType = WMSOrderType.RTW;
                }

                // Items carry only code, name, goods id and planned quantity here, with no line
                // number or product-specific fields.
                DataTable dt = QueryDetail(Convert.ToInt64(obj["vchcode"]), Convert.ToInt32(obj["vchType"]), Convert.ToInt32(obj["draft"]), obj["KTypeID"].ToString());
                foreach (DataRow dr in dt.Rows)
                {
                    itemList.Add(entryItem = new EntryItem
                    {
                        ItemCode = dr["SKUCode"].ToString(),
                        ItemName = dr["SKUName"].ToString(),
                        GoodsErpID = dr["Sku_ErpID"].ToString(),
                        PlanQty = dr["Qty"].ToString()
                    });
                }
                createModel.Items = itemList;
                orderList.Add(createModel);
                itemList = new List<EntryItem>();
            }
            request.orders = orderList;
            var response = StringHelper.DeserializeJson<WmsEntryOrderCreateResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(request), "wms.entryorder.create", LoginHelper.GetCompanyInfo(true)));
            CreateDbHelper(db =>
            {
                var entity = new WmsOrderCancelEntity();
                var model = new OrderCancelModel();
                var list = new List<OrderCancelModel>();
                // On a non-zero Code the failed orders are removed and the others' links deleted,
                // but only if orderErrors is present; the result is false either way.
                if (response.Code != 0)
                {
                    var updateList = new List<EntryOrderCreateModel>();
                    if (response.orderErrors != null)
                    {
                        foreach (var item in response.orderErrors)
                        {
                            foreach (var order in request.orders)
                            {
                                if (order.Number == item.EntryOrderCode)
                                {
                                    updateList.Add(order);
                                }
                            }
                            errorList.Add(new BatchErrorMessage { ErrCode = item.EntryOrderCode, Message = item.Msg });
                            LogUtils.InfoFormat("【WMS订单撤回*请求*参数】：{0}", item.RequestInfo);
                            LogUtils.InfoFormat("【WMS订单撤回&响应&参数】：{0}", item.ResponseInfo);

                        }
                        request.orders.RemoveAll(o => updateList.Contains(o));
                        // Each order's EntryOrderCode, taken from WMSSyncOrderCode, is the WMS
                        // code whose local link DelWmsInfo removes.
                        foreach (var order in request.orders)
                        {
                            list.Add(new OrderCancelModel
                            {
                                WMSOrderCode = order.EntryOrderCode
                            });
                        }
                        entity.cancelOrders = list;
                        this.DAL.DelWmsInfo(entity, SessionManager.UserID);
                    }
                    re.IsSuccess = false;
                    re.Data = errorList;
                }
                else
                {
                    // With Code 0 every order in the request has its link deleted.
                    foreach (var order in request.orders)
                    {
                        list.Add(new OrderCancelModel
                        {
                            WMSOrderCode = order.EntryOrderCode
                        });
                    }
                    entity.cancelOrders = list;
                    this.DAL.DelWmsInfo(entity, SessionManager.UserID);
                    re.IsSuccess = errorList.Count > 0 ? false : true;
                    re.Data = errorList;
                }
            });
            return re;
        }

        /// <summary>
        /// 更新WMS订单状态
        /// </summary>
        /// <param name="objList"></param>
        /// <returns></returns>
        public ResultData UpdateStaus(List<HashObject> objList)
        {
            // Polls the gateway method "wms.orderstatus.query" for inbound orders and applies each
            // returned status through OrderInStock. Rows with the Rio type are refused, 捷康 rows
            // are queried by WMSOrderID in a separate request, and all others by WMSOrderCode.
            ResultData result = new ResultData();
            WmsOrderStatusQueryRequest resquest = new WmsOrderStatusQueryRequest();
            var erpids = new List<string>();
            var netorderIds = new List<string>();
            var errorList = new List<BatchErrorMessage>();
            foreach (var obj in objList)
            {
                if (((WMSType)System.Enum.ToObject(typeof(WMSType), Convert.ToInt32(obj["WMSTypeID"]))) == WMSType.Rio)
                {
                    errorList.Add(new BatchErrorMessage { ErrCode = obj["Number"].ToString(), Message = "锐特WMS不支持状态更新" });
                }
                else if (((WMSType)System.Enum.ToObject(typeof(WMSType), Convert.ToInt32(obj["WMSTypeID"]))) == WMSType.捷康)
                {
                    netorderIds.Add(obj["WMSOrderID"].ToString());
                }
                else
                {
                    erpids.Add(obj["WMSOrderCode"].ToString());
                }
            }
            // The 捷康 request takes UserID and ShipperCode from objList[0], whichever WMS type that
            // row has, adds QueryType "interface", and runs before the general request.
            if (netorderIds.Count > 0)
            {
                resquest.WmsType = WMSType.捷康;
                resquest.UserID = objList[0]["UserID"].ToString();
                resquest.ShipperCode = objList[0]["ShipperCode"].ToString();
                resquest.ErpOrderCodes = netorderIds;
                resquest.OrderType = "in";
                resquest.QueryType = "interface";
                var netresponse = StringHelper.DeserializeJson<WmsOrderStatusQueryResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(resquest), "wms.orderstatus.query", LoginHelper.GetCompanyInfo(true)));
                // OrderInStock results are discarded, so a confirmation that fails or finds no
                // order does not appear in errorList.
                if (netresponse.results.Count > 0)
                {
                    foreach (var data in netresponse.results)
                    {
                        OrderInStock(data, 0);
                    }
                }
                // The request object is replaced so the general query below does not inherit
                // WmsType, UserID, ShipperCode or QueryType. With no other rows the method returns
                // here with IsSuccess true, even if some Rio rows were refused.
                resquest = new WmsOrderStatusQueryRequest();
                if (erpids.Count <= 0)
                {
                    result.IsSuccess = true;
                    result.Data = errorList;
                    return result;
                }
            }
            // Reached only without 捷康 rows: if there are no other rows either, e.g. only Rio rows
            // or an empty objList, IsSuccess is false.
            if (erpids.Count <= 0)
            {
                result.IsSuccess = false;
                result.Data = errorList;
                return result;
            }
            // The general request sets only ErpOrderCodes and OrderType "in".
            resquest.ErpOrderCodes = erpids;
            resquest.OrderType = "in";
            var response = StringHelper.DeserializeJson<WmsOrderStatusQueryResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(resquest), "wms.orderstatus.query", LoginHelper.GetCompanyInfo(true)));
            if (response.results.Count > 0)
            {
                foreach (var data in response.results)
                {
                    OrderInStock(data, 0);
                }
            }
            // IsSuccess reflects only the rows refused before querying.
            result.IsSuccess = errorList.Count > 0 ? false : true;
            result.Data = errorList;
            return result;

        }

        /// <summary>
        /// 订单取消回退
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public ResultData CallBack(List<HashObject> objList)
        {
            // Cancels WMS orders through "wms.order.cancel" and deletes the local links of those
            // the WMS accepted. Posted bills are refused with an error carrying vchcode, vchType
            // and a dynamic handle column titled 撤回 for the grid.
            ResultData re = new ResultData();
            WmsOrderCancelEntity request = new WmsOrderCancelEntity();
            OrderCancelModel cancelModel = new OrderCancelModel();
            List<OrderCancelModel> cancelList = new List<OrderCancelModel>();
            List<BatchErrorMessage> errorList = new List<BatchErrorMessage>();
            foreach (HashObject obj in objList)
            {
                if (obj["DraftStr"].ToString() == "是")
                {
                    List<DynamicColumnModel> columns = new List<DynamicColumnModel>();
                    columns.Add(new DynamicColumnModel { Title = "撤回" });
                    errorList.Add(new BatchErrorMessage { ErrCode = obj["Number"].ToString(), Message = "订单已过账", Vchtype = Convert.ToInt32(obj["vchType"]), Vchcode = obj["vchcode"].ToString(), Handle = PageUtils.CreateDynamicColumn(columns) });
                    continue;
                }
                // The model copies the row's WMS codes, warehouse code and type; OrderType is
                // filled in by the branches below.
                cancelModel = new OrderCancelModel
                {
                    Number = obj["Number"].ToString(),
                    Vchcode = obj["vchcode"].ToString(),
                    VchType = Convert.ToInt32(obj["vchType"]),
                    WMSOrderCode = obj["WMSOrderCode"].ToString(),
                    WMSOrderID = obj["WMSOrderID"].ToString(),
                    ShipperCode = obj["ShipperCode"].ToString(),
                    UserID = obj["UserID"].ToString(),
                    WMSWhsCode = obj["WmsWhsCode"].ToString(),
                    WmsType = (WMSType)System.Enum.ToObject(typeof(WMSType), Convert.ToInt32(obj["WMSTypeID"]))
                };
                // For types other than 飞驰, a type is chosen only when WMSSyncOrderCode is
                // non-empty: 45 gives RTW with a WMSOutOrderID and SFC without; 234 gives PFC; 34
                // or 201 SFC; 14 OTR; 17, 21, 187 or 188 PFC. When nothing matches, the order is
                // still sent with the model's default OrderType.
                if ((WMSType)System.Enum.ToObject(typeof(WMSType), Convert.ToInt32(obj["WMSTypeID"])) != WMSType.飞驰)
                {
                    if (Convert.ToInt32(obj["vchType"]) == 45 && !string.IsNullOrEmpty(obj["WMSSyncOrderCode"].ToString()) && !String.IsNullOrEmpty(obj["WMSOutOrderID"].ToString()))
                    {
                        cancelModel.OrderType = WMSOrderType.RTW;
                    }
                    else if (Convert.ToInt32(obj["vchType"]) == 45 && !string.IsNullOrEmpty(obj["WMSSyncOrderCode"].ToString()) && String.IsNullOrEmpty(obj["WMSOutOrderID"].ToString()))
                    {
                        cancelModel.OrderType = WMSOrderType.SFC;
                    }
                    else if (Convert.ToInt32(obj["vchType"]) == 234 && !string.IsNullOrEmpty(obj["WMSSyncOrderCode"].ToString()))
                    {
                        cancelModel.OrderType = WMSOrderType.PFC;
                    }
                    else if ((Convert.ToInt32(obj["vchType"]) == 34 || Convert.ToInt32(obj["vchType"]) == 201) && !string.IsNullOrEmpty(obj["WMSSyncOrderCode"].ToString()))
                    {
                        cancelModel.OrderType = WMSOrderType.SFC;
                    }
                    else if (Convert.ToInt32(obj["vchType"]) == 14 && !string.IsNullOrEmpty(obj["WMSSyncOrderCode"].ToString()))
                    {
                        cancelModel.OrderType = WMSOrderType.OTR;
                    }
                    else if ((Convert.ToInt32(obj["vchType"]) == 17 || Convert.ToInt32(obj["vchType"]) == 21 || Convert.ToInt32(obj["vchType"]) == 187 || Convert.ToInt32(obj["vchType"]) == 188) && !string.IsNullOrEmpty(obj["WMSSyncOrderCode"].ToString()))
                    {
                        cancelModel.OrderType = WMSOrderType.PFC;
                    }
                }
                else if ((WMSType)System.Enum.ToObject(typeof(WMSType), Convert.ToInt32(obj["WMSTypeID"])) == WMSType.飞驰)
                {
                    // For 飞驰, voucher type 45 with a non-null WMSOutOrderID value gives RTO and
                    // everything else gives SFC; the test is on the value being null, not on an
                    // empty string as in the branch above.
                    if (Convert.ToInt32(obj["vchType"]) == 45 && obj["WMSOutOrderID"] != null)
                    {
                        cancelModel.OrderType = WMSOrderType.RTO;
                    }
                    else if (Convert.ToInt32(obj["vchType"]) == 45 && obj["WMSOutOrderID"] == null)
                    {
                        cancelModel.OrderType = WMSOrderType.SFC;
                    }
                    else
                    {
                        cancelModel.OrderType = WMSOrderType.SFC;
                    }
                }
                else
                {
                    List<DynamicColumnModel> columns = new List<DynamicColumnModel>();
                    columns.Add(new DynamicColumnModel { Title = "撤回" });
                    errorList.Add(new BatchErrorMessage { ErrCode = obj["Number"].ToString(), Message = "当前订单未同步到wms系统中，不能撤回操作", Vchtype = Convert.ToInt32(obj["vchType"]), Vchcode = obj["vchcode"].ToString(), Handle = PageUtils.CreateDynamicColumn(columns) });
                    continue;
                }
                cancelList.Add(cancelModel);
            }
            request.cancelOrders = cancelList;
            // One cancel request carries every row that was not refused above.
            var response = StringHelper.DeserializeJson<WmsOrderCancelResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(request), "wms.order.cancel", LoginHelper.GetCompanyInfo(true)));
            CreateDbHelper(db =>
            {
                // Non-zero Code: failures are matched by Number and removed before DelWmsInfo
                // deletes the remaining links, which happens only when the response's errorList is
                // present; successList is only logged, and the result is false.
                if (response.Code != 0)
                {
                    var updateList = new List<OrderCancelModel>();
                    if (response.errorList != null)
                    {
                        foreach (var item in response.errorList)
                        {
                            foreach (var order in request.cancelOrders)
                            {
                                if (order.Number == item.OrderCode)
                                {
                                    updateList.Add(order);
                                    // The voucher code and type are copied from the matched order
                                    // onto the response item so the BatchErrorMessage below can
                                    // offer the 撤回 handle for that row; an unmatched error keeps
                                    // whatever the response held.
                                    item.Vchcode = order.Vchcode;
                                    item.Vchtype = order.VchType;
                                }
                            }
                            List<DynamicColumnModel> columns = new List<DynamicColumnModel>();
                            columns.Add(new DynamicColumnModel { Title = "撤回" });
                            errorList.Add(new BatchErrorMessage { ErrCode = item.OrderCode, Message = item.Msg, Vchcode = item.Vchcode, Vchtype = item.Vchtype, Handle = PageUtils.CreateDynamicColumn(columns) });
                            LogUtils.InfoFormat("【WMS订单撤回*请求*参数】：{0}", item.RequestInfo);
                            LogUtils.InfoFormat("【WMS订单撤回&响应&参数】：{0}", item.ResponseInfo);

                        }
                        request.cancelOrders.RemoveAll(o => updateList.Contains(o));
                        this.DAL.DelWmsInfo(request, SessionManager.UserID);
                    }
                    if (response.successList != null)
                    {
                        foreach (var item in response.successList)
                        {
                            LogUtils.InfoFormat("【WMS订单撤回*请求*参数】：{0}", item.RequestInfo);
                            LogUtils.InfoFormat("【WMS订单撤回&响应&参数】：{0}", item.ResponseInfo);

                        }
                    }
                    re.IsSuccess = false;
                    re.Data = errorList;
                }
                else
                {
                    if (response.successList != null)
                    {
                        foreach (var item in response.successList)
                        {
                            LogUtils.InfoFormat("【WMS订单撤回*请求*参数】：{0}", item.RequestInfo);
                            LogUtils.InfoFormat("【WMS订单撤回&响应&参数】：{0}", item.ResponseInfo);

                        }
                    }
                    // Code 0: every cancelled order's link is deleted, and IsSuccess is false only
                    // if posted bills were refused earlier.
                    this.DAL.DelWmsInfo(request, SessionManager.UserID);
                    re.IsSuccess = errorList.Count > 0 ? false : true;
                    re.Data = errorList;
                }
            });
            return re;
        }

        /// <summary>
        /// 强制撤回
        /// </summary>
        /// <param name="vchCode"></param>
        /// <param name="vchType"></param>
        /// <returns></returns>
        public ResultData ForceCallBack(string vchCode, int vchType)
        {
            // Removes the voucher's local WMS link directly through ForceDelWmsInfo, with no HTTP
            // call made here. Any exception from the database work becomes IsSuccess false with
            // its message.
            ResultData re = new ResultData();
            try
            {
                CreateDbHelper(db =>
                {
                    this.DAL.ForceDelWmsInfo(vchCode, vchType, SessionManager.UserID);
                    re.IsSuccess = true;
                });
                return re;
            }
            catch (Exception ex)
            {
                re.IsSuccess = false;
                re.CustomData = ex.Message;
                return re;
            }
        }

        /// <summary>
        /// Reads the log rows stored for a bill number and voucher type inside one database scope.
        /// </summary>
        public System.Data.DataTable GetLogInfo(long billNO, int vchtype)
        {
            DataTable result = new DataTable();
            CreateDbHelper(db =>
            {
                result = this.DAL.GetLogInfo(billNO, vchtype);
            });
            return result;
        }
    }
}
