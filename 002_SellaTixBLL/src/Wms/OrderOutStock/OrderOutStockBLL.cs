/*
 * Runs the warehouse (WMS) side of outbound orders for several ERP product editions: listing and
 * detail queries, sending orders to the WMS, applying the WMS's outbound confirmation back to
 * local bills, withdrawing orders, and keeping receiver information. Almost every query reads
 * DefaultSetting.Product and calls the DAL method for that edition, wrapping each DAL call in
 * CreateDbHelper and carrying the result out through a captured local. The three upload methods
 * share one pattern: claim the rows under a static lock, build one batched request, post it
 * through HttpHelper, then match the response back to the orders by number and persist what
 * succeeded. UpdateStaus queries the WMS for order status and passes each result to OrderOutStock,
 * which records confirmed quantities and logistics in one transaction and then tries to post the
 * bill. Static lists shared by all instances keep concurrent uploads from sending the same rows
 * twice.
 */
using SellaTix.Model.Base.Whs;
using SellaTix.Model.Entity.Order;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Carpa.Web.Script;
using SellaTix.Model.Model;
using SellaTix.Model.Response.Wms;
using SellaTix.Model.Entity.Wms;
using SellaTix.Model.WMS.WhsConfig;
using SellaTix.DAL.Wms.OrderOutStock;
using SellaTix.Model.WMS;
using SellaTix.Model.WMS.OrderOutStock;
using Newtonsoft.Json;
using SellaTix.Utils;
using SellaTix.BLL.SysSet;
using SellaTix.BLL.Report;
using SellaTix.Model.ExpressPrint;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Enumeration.WMS;
using SellaTix.Model.Response.BType;
using SellaTix.BLL.ExpressPrint;
using SellaTix.Model.Entity.ExpressPrint;

namespace SellaTix.BLL.Wms.OrderOutStock
{
    /// <summary>
    /// Registered under the plugin name "OrderOutStockManage", with its DAL created by the
    /// AutoCreateDAL attribute. Inherits the report-query plumbing of SpReportBLLParent, so
    /// QueryListData is the override the report framework calls to fill a result page.
    /// </summary>
    [StructureMap.Pluggable("OrderOutStockManage")]
    [AutoCreateDAL]
    public class OrderOutStockBLL : SpReportBLLParent<OrderOutStockDAL, OrderOutStockQueryModel>
    {
        /// <summary>
        /// Fills result.Data with the list rows for the current product edition. An edition outside
        /// the branches below leaves result.Data as it was, because there is no final else.
        /// </summary>
        public override void QueryListData(OrderOutStockQueryModel queryParams, ResultData result)
        {
            // The operator always comes from the session and replaces any OperatorID the caller
            // supplied, so a client cannot query as another user.
            queryParams.OperatorID = SessionManager.UserID;
            // An empty warehouse list becomes the single quoted literal '00000', the same value
            // QueryWhsConfig returns when the WMS reports no warehouses, so the DAL always
            // receives a non-empty quoted list.
            if (string.IsNullOrEmpty(queryParams.WhsErpIDList))
            {
                queryParams.WhsErpIDList = "'00000'";
            }
            // LorveVia and HHyk share one query, as do CaiMao and CMyk. Only the FenXiao and
            // QianFang queries receive AnalyzeAddress, which lets their DAL methods split raw
            // address text while building rows.
            if (DefaultSetting.Product == ERPProduct.LorveVia || DefaultSetting.Product == ERPProduct.HHyk)
            {
                result.Data = this.DAL.QueryHHListData(queryParams);
            }
            else if (DefaultSetting.Product == ERPProduct.FenXiao)
            {
                result.Data = this.DAL.QueryFXListData(queryParams, AnalyzeAddress);
            }
            else if (DefaultSetting.Product == ERPProduct.ValviLixNet)
            {
                result.Data = this.DAL.QueryFZNETListData(queryParams);
            }
            else if (DefaultSetting.Product == ERPProduct.ValviLixS)
            {
                result.Data = this.DAL.QueryFZSListData(queryParams);
            }
            else if (DefaultSetting.Product == ERPProduct.CaiMao || DefaultSetting.Product == ERPProduct.CMyk)
            {
                result.Data = this.DAL.QueryCMListData(queryParams);
            }
            else if (DefaultSetting.Product == ERPProduct.QianFang)
            {
                result.Data = this.DAL.QueryQFListData(queryParams, AnalyzeAddress);
            }
        }

        /// <summary>
        /// Parses a free-text receiver string into a fixed nine-slot array, or returns null. It is
        /// passed as a delegate to the list queries and to BatchUpdateBuyInfo, so the order of the
        /// slots is a contract with those DAL methods.
        /// </summary>
        private string[] AnalyzeAddress(string jxString, bool needReceiver, bool needMTel)
        {
            CustomNode[] jxList;
            // The out parameter jxList is required by AnalyzeReceiver but not used here. The two
            // flags are passed through from the DAL caller, and the final argument is always true.
            var re = new ReceiverAnalyzeBLL().AnalyzeReceiver(jxString, out jxList, needReceiver, needMTel, true);
            var receiver = (ReceiverAnalyzeModel)re.Data;
            // AreaName is expected to look like "A-B-C". Fewer than three dash-separated parts, or
            // a missing receiver or area, yields null, and the caller must handle that. With
            // "A-B-C-D" only A, B and C fill the split slots, while the full string still goes
            // into the fifth slot.
            var area = receiver?.AreaName?.Split('-');
            if (area == null || area.Length < 3)
            {
                return null;
            }
            // Slot order: area id, first, second and third area parts, full area name, address,
            // post code, receiver, phone. For AreaName "A-B-C" slots 1 to 3 are "A", "B" and "C".
            // Adding or reordering slots changes what the DAL callers read.
            return new string[]
            {
                receiver?.AreaID.ToString(),
                area[0],
                area[1],
                area[2],
                receiver?.AreaName,
                receiver?.Address,
                receiver?.PostCode,
                receiver?.Receiver,
                receiver?.Phone
            };
        }

        /// <summary>
        /// Returns the WMS-side detail rows for one WMS outbound order code. Unlike QueryListData,
        /// any edition not matched explicitly, including FenXiao, falls through to the FX query.
        /// </summary>
        public DataTable QueryWMSDetail(string outOrderCode)
        {
            DataTable dt = new DataTable();
            // CreateDbHelper runs the lambda with a database context. The table is assigned inside
            // the closure and read after the call returns, so dt only holds DAL data once the
            // helper has run the callback.
            CreateDbHelper(db =>
            {
                if (DefaultSetting.Product == ERPProduct.LorveVia || DefaultSetting.Product == ERPProduct.HHyk)
                {
                    dt = DAL.QueryHHWMSDetail(outOrderCode);
                }
                else if (DefaultSetting.Product == ERPProduct.ValviLixNet)
                {
                    dt = DAL.QueryFZNETWMSDetail(outOrderCode);
                }
                else if (DefaultSetting.Product == ERPProduct.ValviLixS)
                {
                    dt = DAL.QueryFZSWMSDetail(outOrderCode);
                }
                else if (DefaultSetting.Product == ERPProduct.CaiMao || DefaultSetting.Product == ERPProduct.CMyk)
                {
                    dt = DAL.QueryCMWMSDetail(outOrderCode);
                }
                else if (DefaultSetting.Product == ERPProduct.QianFang)
                {
                    dt = DAL.QueryQFWMSDetail(outOrderCode);
                }
                else
                {
                    // Default branch: FenXiao and any edition not named above use the FX detail
                    // query.
                    dt = DAL.QueryFXWMSDetail(outOrderCode);
                }
            });
            return dt;
        }

        /// <summary>
        /// Returns the local bill's detail rows used both to build WMS upload items and, in
        /// OrderOutStock, to match confirmed quantities. Callers read columns such as DetailID,
        /// Qty, GoodsCode, SKUCode and Sku_ErpID, so every edition's DAL query must supply them.
        /// </summary>
        public DataTable QueryDetail(long vchcode, int vchType, int draft, string kTypeID)
        {
            DataTable dt = new DataTable();
            CreateDbHelper(db =>
            {
                if (DefaultSetting.Product == ERPProduct.LorveVia || DefaultSetting.Product == ERPProduct.HHyk)
                {
                    dt = DAL.QueryHHDetail(vchcode, vchType, draft, kTypeID);
                }
                else if (DefaultSetting.Product == ERPProduct.ValviLixNet)
                {
                    // The ValviLixNet query takes no draft flag. The QianFang and fallback FX
                    // queries below also ignore draft and kTypeID, so those arguments only matter
                    // for the HH, FZS and CM editions.
                    dt = DAL.QueryFZNETDetail(vchcode, vchType, kTypeID);
                }
                else if (DefaultSetting.Product == ERPProduct.ValviLixS)
                {
                    dt = DAL.QueryFZSDetail(vchcode, vchType, draft, kTypeID);
                }
                else if (DefaultSetting.Product == ERPProduct.CaiMao || DefaultSetting.Product == ERPProduct.CMyk)
                {
                    dt = DAL.QueryCMDetail(vchcode, vchType, draft, kTypeID);
                }
                else if (DefaultSetting.Product == ERPProduct.QianFang)
                {
                    dt = DAL.QueryQFDetail(vchcode, vchType);
                }
                else
                {
                    dt = DAL.QueryFXDetail(vchcode, vchType);
                }
            });
            return dt;
        }


        /// <summary>
        /// Returns the buyer/receiver information of one bill as a HashObject. An edition not
        /// listed in the switch gets the empty HashObject created here instead of null.
        /// </summary>
        public IHashObject GetBuyInfo(long vchcode, int vchType)
        {
            IHashObject result = new HashObject();
            CreateDbHelper(db =>
            {
                switch (DefaultSetting.Product)
                {
                    // Five editions, including ValviLixNet, read buyer information through the HH
                    // query. Only FenXiao, ValviLixS and QianFang have their own.
                    case ERPProduct.LorveVia:
                    case ERPProduct.ValviLixNet:
                    case ERPProduct.HHyk:
                    case ERPProduct.CaiMao:
                    case ERPProduct.CMyk:
                        result = DAL.GetHHBuyInfo(vchcode, vchType);
                        break;
                    case ERPProduct.FenXiao:
                        result = DAL.GetFXBuyInfo(vchcode, vchType);
                        break;
                    case ERPProduct.ValviLixS:
                        result = DAL.GetFZSBuyInfo(vchcode, vchType);
                        break;
                    case ERPProduct.QianFang:
                        result = DAL.GetQFBuyInfo(vchcode, vchType);
                        break;
                }
            });
            return result;
        }

        /// <summary>
        /// Thin wrapper that returns the DAL logistics table for a bill. It does not depend on the
        /// product edition.
        /// </summary>
        public DataTable GetLogistInfo(long vchcode)
        {
            DataTable result = new DataTable();
            CreateDbHelper(db =>
            {
                result = DAL.GetLogistInfo(vchcode);
            });
            return result;
        }

        /// <summary>
        /// Returns the DAL's answer as a boolean, or false if the helper never ran the callback.
        /// </summary>
        public bool CheckHHFood()
        {
            bool result = false;
            CreateDbHelper(db =>
            {
                result = DAL.CheckHHFood();
            });
            return result;
        }

        /// <summary>
        /// Asks the WMS for enabled warehouses (Stt = 1), 100 per page, and returns their ERP ids
        /// as a comma-separated list of single-quoted values, such as 'K1','K2', for use as
        /// WhsErpIDList. Call with page 1, and later pages are fetched by recursion.
        /// </summary>
        public string QueryWhsConfig(int page)
        {
            var wmsWhsCodeGetEntity = new WmsWhsConfigGetEntity()
            {
                Page = page,
                PageSize = 100,
                QueryStr = string.Empty,
                WhsErpID = string.Empty,
                Stt = 1
            };
            // The request is posted to the "erp.wms.warehouse.get" method with the company login
            // info. Any HTTP or deserialization exception propagates to the caller.
            string response = HttpHelper.DoPost(JsonConvert.SerializeObject(wmsWhsCodeGetEntity), "erp.wms.warehouse.get",
            LoginHelper.GetCompanyInfo(true));
            WmsWhsConfigGetResponse wmsWhsCodeGetResponse = JsonConvert.DeserializeObject<WmsWhsConfigGetResponse>(response);
            string str = string.Empty;
            if (wmsWhsCodeGetResponse.WmsWhsList?.Any() == true)
            {
                foreach (var item in wmsWhsCodeGetResponse.WmsWhsList)
                {
                    // Adds a comma before every id except the first one on this page, so two ids
                    // K1 and K2 give 'K1','K2'.
                    str += (string.IsNullOrEmpty(str) ? string.Empty : ",") + string.Format("'{0}'", item.WhsErpID);  
                }
                // Fetches the next page while more rows remain. For Total 250: page 1 covers 100
                // and 250 > 100, page 2 covers 200 and 250 > 200, and page 3 stops because 250 >
                // 300 is false. Each page's string is joined with a comma.
                if (wmsWhsCodeGetResponse.Total > page * 100)
                {
                    page += 1; 
                    string res = QueryWhsConfig(page);
                    str = str + "," + res;
                }
            }
            // When the WMS returned no warehouses the method falls back to '00000', matching the
            // default used in QueryListData.
            return string.IsNullOrEmpty(str)?"'00000'":str; 
        }

        /// <summary>
        ///出库单确认
        ///    只有出库单未出库时，通过此接口可将订
        ///单状态更新为已发货，单据状态改为及时，自动过账
        /// </summary>
        public ResultData OrderOutStock(OrderStatus orderStatus, int type)
        {
            // Applies one WMS outbound confirmation to the local bill. The steps are: find the
            // bill, optionally update the bill date and quantities, then in one transaction record
            // the confirmed lines and logistics and write logs, and finally, only if every bill
            // line matched the WMS quantity, post the bill. Data.IsSuccess is set true only in the
            // "already out of stock" case. Failures after the lookups are logged rather than
            // returned.
            var data = new ResultData();
            IHashObject orderinfo = null;
            CreateDbHelper(db =>
            {
                orderinfo = DAL.OrderOutStock(orderStatus.ErpOrderCode);
            });
            // A missing row or a BillNO of 0 means the ERP order code is unknown. The message
            // reads "outbound order does not exist", and IsSuccess keeps its default.
            if (orderinfo == null || orderinfo.GetValue<long>("BillNO") == 0)
            {
                data.CustomData = "出库单不存在";
                return data;
            }
            // Status 1 means the bill was already shipped through the WMS. The call reports
            // success and does nothing, so repeated confirmations for the same order are harmless.
            if (orderinfo.GetValue<int>("Status") == 1)
            {
                data.IsSuccess = true;
                data.CustomData = "出库单已经WMS出库";
                return data;
            }
             CreateDbHelper(db => {
                // The bill date is replaced by the WMS confirm time only when the
                // InStockUpdateDate setting is 1 and a confirm time came with the call. Each
                // edition has its own update, and an unlisted edition skips it.
                if (SysConfig.ConfigData.InStockUpdateDate == 1 && !string.IsNullOrEmpty(orderStatus.ConfirmTime))
                {
                    if (DefaultSetting.Product == ERPProduct.LorveVia || DefaultSetting.Product == ERPProduct.HHyk)
                    {
                        DAL.WMSUpdateHHBillDate(orderStatus.ConfirmTime, orderStatus.ErpOrderCode);
                    }
                    else if (DefaultSetting.Product == ERPProduct.FenXiao)
                    {
                        DAL.WMSUpdateFXBillDate(orderStatus.ConfirmTime, orderStatus.ErpOrderCode);
                    }
                    else if (DefaultSetting.Product == ERPProduct.ValviLixNet)
                    {
                        DAL.WMSUpdateFZNETBillDate(orderStatus.ConfirmTime, orderStatus.ErpOrderCode);
                    }
                    else if (DefaultSetting.Product == ERPProduct.ValviLixS)
                    {
                        DAL.WMSUpdateFZSBillDate(orderStatus.ConfirmTime, orderStatus.ErpOrderCode);
                    }
                    else if (DefaultSetting.Product == ERPProduct.CaiMao || DefaultSetting.Product == ERPProduct.CMyk)
                    {
                        DAL.WMSUpdateCMBillDate(orderStatus.ConfirmTime, orderStatus.ErpOrderCode);
                    }
                    else if (DefaultSetting.Product == ERPProduct.QianFang)
                    {
                        DAL.WMSUpdateQFBillDate(orderStatus.ConfirmTime, orderStatus.ErpOrderCode);
                    }
                }
                // Later steps enumerate and call AddRange and Any on DetailInfo, so a null list
                // from the WMS is replaced by an empty one rather than left to throw.
                if (orderStatus.DetailInfo == null)
                    orderStatus.DetailInfo = new List<SellaTix.Model.Response.Wms.OrderDetail>();
                // Only LorveVia and HHyk, with the OutStockUpdateCount setting on, write the WMS
                // detail quantities straight to the bill here, outside the later transaction.
                if (SysConfig.ConfigData.OutStockUpdateCount == 1 && (DefaultSetting.Product == ERPProduct.LorveVia || DefaultSetting.Product == ERPProduct.HHyk))
                {
                    DAL.WMSUpdateHHDetailQty(orderStatus.ErpOrderCode, orderStatus.DetailInfo);
                }
            });
            // BillNO is the local draft id and BillType the voucher type. Both key every later DAL
            // write and the final posting.
            long draftID = orderinfo.GetValue<long>("BillNO");
            int billType = orderinfo.GetValue<int>("BillType");
            bool isSuccess = true;

            try
            {
                //生成单据过账
                    string ktypeid = string.Empty;
                    // The warehouse id for the draft is needed to query its detail rows in the
                    // next step.
                    CreateDbHelper(db =>
                    {
                        ktypeid = DAL.GetKtypeID(draftID, billType);
                    });
                    // 过账前，先RecordDetail4Confirm
                    if (orderinfo.GetValue<int>("Status") != 1)
                    {
                        // Loads the draft's own detail rows (draft = 1), which serve both for the
                        // goods-code split below and for the row-by-row quantity check that
                        // decides whether to post.
                        DataTable dt = QueryDetail(draftID, billType, 1, ktypeid);
                        int wmsType = orderinfo.GetValue<int>("WMSType");
                        int wmsVendor = orderinfo.GetValue<int>("WMSVendor");
                        CreateDbHelper(db =>
                        {
                            try
                            {
                                // Everything from detail recording through logistics and logs up
                                // to the commit runs in one transaction. Any exception rolls all
                                // of it back and is rethrown to the outer catch, which means the
                                // posting step is skipped.
                                db.BeginTransaction();
                                // The split below applies only to the JDCH WMS type or the TSDZ
                                // vendor, and only for LorveVia, HHyk, FenXiao and CaiMao. For
                                // these, a WMS line's OrderLineNo carries a goods code that is
                                // matched to the bill's GoodsCode and then replaced by bill
                                // DetailIDs.
                                if (orderStatus.DetailInfo != null)
                                if ((wmsType == (int)WMSType.JDCH || wmsVendor == (int)WMSVendor.TSDZ) && ((DefaultSetting.Product == ERPProduct.LorveVia || DefaultSetting.Product == ERPProduct.HHyk) || DefaultSetting.Product == ERPProduct.FenXiao || DefaultSetting.Product== ERPProduct.CaiMao))
                                {
                                    // Collects the extra lines created when one goods code spans
                                    // several bill rows. They are appended after the loop because
                                    // DetailInfo cannot be changed while it is being enumerated.
                                    List<SellaTix.Model.Response.Wms.OrderDetail> returnDetail = new List<SellaTix.Model.Response.Wms.OrderDetail>();
                                    foreach (var line in orderStatus.DetailInfo)
                                    {
                                        if (string.IsNullOrEmpty(line.OrderLineNo))
                                        {
                                            continue;
                                        }
                                        // DataTable.Select filter on the goods code. Single quotes
                                        // are doubled so a code such as A'B gives the filter
                                        // GoodsCode='A''B' instead of breaking the expression.
                                        var goodsLines = dt.Select("GoodsCode='" + line.OrderLineNo.Replace("'", "''") + "'");
                                        // With no matching bill row, or a non-positive quantity,
                                        // the line's code is cleared. A line with no match
                                        // therefore ends up under an empty OrderLineNo, which no
                                        // bill DetailID will equal in the check below.
                                        if (goodsLines == null || goodsLines.Length == 0 || line.ActualQty <= 0)
                                        {
                                            line.OrderLineNo = "";
                                        }
                                     
                                        // left is the quantity still to spread over this goods
                                        // code's bill rows, taken in the order Select returned
                                        // them.
                                        var left = line.ActualQty;
                                        for (int i = 0; i < goodsLines.Length; i++)
                                        {
                                            var dr = goodsLines[i];
                                            var qty = Convert.ToInt32(dr["Qty"]);
                                            // Each row takes up to its own Qty, and the last row
                                            // takes whatever remains, even above its Qty. Example,
                                            // actual 10 over rows of 6 and 8: row 1 gets 6 (left
                                            // 4), row 2 gets 4 and the loop stops. Actual 7 over
                                            // rows of 3 and 2: row 1 gets 3, and the last row gets
                                            // 4.
                                            var r_qty = (i == goodsLines.Length - 1) ? left : (qty >= left ? left : qty);
                                            var detailid = dr["DetailID"].ToString();
                                            if (i == 0)
                                            {
                                                line.OrderLineNo = detailid;
                                                line.ActualQty = r_qty;
                                            } 
                                            else
                                            { 
                                                  returnDetail.Add(new SellaTix.Model.Response.Wms.OrderDetail()
                                                  {
                                                      OrderLineNo = detailid,
                                                      ActualQty = r_qty
                                                  });  
                                              
                                            }
                                            // The loop stops once a row can hold all that is left.
                                            // Otherwise the row's full Qty is subtracted and the
                                            // next row takes the rest.
                                            if (qty >= left)
                                                break;
                                            else left -= qty;
                                        }

                                    }
                                    // The split-off lines join the list so that the merge below
                                    // and the recording steps see them like any other line.
                                    orderStatus.DetailInfo.AddRange(returnDetail);
                                }

                                // Merges lines with the same OrderLineNo into one, summing
                                // ActualQty and keeping first-appearance order. For example
                                // (D1,3), (D2,2), (D1,4) becomes (D1,7), (D2,2). This keeps the
                                // exact-quantity match against bill rows from failing when the WMS
                                // sends one bill line in several pieces.
                                if (orderStatus.DetailInfo.Any())
                                {
                                    var newOrderDetail = new List<SellaTix.Model.Response.Wms.OrderDetail>();
                                    foreach (var detail in orderStatus.DetailInfo)
                                    {
                                        // A line number already merged is skipped, since its total
                                        // was summed the first time it appeared.
                                        if (newOrderDetail.Exists(d => d.OrderLineNo == detail.OrderLineNo))
                                        {
                                            continue;
                                        }
                                        var sortDetails = orderStatus.DetailInfo.Where(d => d.OrderLineNo == detail.OrderLineNo);
                                        newOrderDetail.Add(new SellaTix.Model.Response.Wms.OrderDetail()
                                        {
                                            OrderLineNo = detail.OrderLineNo,
                                            ActualQty = sortDetails.Sum(x => x.ActualQty)
                                        });
                                    }
                                    // From here on DetailInfo holds one entry per line number, and
                                    // these are the objects both RecordDetail calls and the Find
                                    // below see.
                                    orderStatus.DetailInfo = newOrderDetail;
                                }

                                LogUtils.InfoFormat("WMS出库接口信息：{0}", StringHelper.SerializeJson(orderStatus));
                                // Records every merged line, including any unmatched empty-code
                                // group. RecordDetail further down runs only for lines that match
                                // a bill row.
                                foreach (var item in orderStatus.DetailInfo)
                                {
                                    DAL.RecordDetail4Confirm(draftID, billType, item, orderStatus.ErpOrderCode);
                                }

                                // Walks the bill's rows rather than the WMS lines, so a bill row
                                // that the WMS did not report, or reported with a different
                                // quantity, is detected.
                                foreach (DataRow dr in dt.Rows)
                                {
                                    LogUtils.InfoFormat("WMS出库datatable：{0}", StringHelper.SerializeJson(dr));
                                    var line = orderStatus.DetailInfo.Find(c => c.OrderLineNo == dr["DetailID"].ToString());
                                    string warningColumn = string.Empty;
                                    // Any mismatch, such as a bill row of Qty 5 confirmed as 4 or
                                    // not confirmed at all, clears isSuccess. The data is still
                                    // recorded, but the automatic posting after the commit is
                                    // skipped.
                                    if (line == null || (line.ActualQty != Convert.ToInt32(dr["Qty"])))
                                    {
                                        isSuccess = false;
                                    }
                                    if (line != null)
                                        DAL.RecordDetail(draftID, billType, line, orderStatus.ErpOrderCode);
                                }
                                //更新物流数据 
                                if (orderStatus.LogistInfo != null)
                                {

                                    // Each package needs both an express number and a logistics
                                    // company code. Entries missing either are skipped without
                                    // logging.
                                    foreach (var logist in orderStatus.LogistInfo == null ? new List<OrderLogist>() : orderStatus.LogistInfo)
                                    {
                                        if (string.IsNullOrWhiteSpace(logist.ExpressCode))
                                        {
                                            continue;
                                        }
                                        if (string.IsNullOrWhiteSpace(logist.LogisticsCode))
                                        {
                                            continue;
                                        }
                                        // Maps the WMS logistics company code to a local record.
                                        // An unknown code is logged with the whole confirmation
                                        // payload and that package is skipped, without failing the
                                        // transaction.
                                        var logisitInfo = DAL.GetLogisticsIDByCode(logist.LogisticsCode); 
                                        if (logisitInfo == null)
                                        {
                                            LogUtils.ErrorFormat("WMS更新物流信息失败，原因获取物流公司信息为空 物流公司编码：{0}，回传信息：{1}", logist.LogisticsCode, StringHelper.SerializeJson(orderStatus));
                                            continue;
                                        }
                                        // The id falls back to "0" and the name to an empty string
                                        // when the record lacks those columns.
                                        DAL.SaveOrderOutStockPackage(draftID, billType, logisitInfo.GetValue<string>("LogistBTypeID", "0"), logisitInfo.GetValue<string>("LogistBTypeName", ""), logist.ExpressCode);
                                        // The optional callback is enabled by the
                                        // WMSLogisticCallBack setting and runs after the package
                                        // has been saved.
                                        if (SysConfig.ConfigData.WMSLogisticCallBack == 1)
                                            DAL.WMSLogisticCallBack(draftID, billType, logisitInfo.GetValue<string>("LogistBTypeName", ""), logist.ExpressCode);
                                    }
                                }
                                //生成日志
                                string operatorID = string.Empty;
                                // The log operator ID depends only on the product family. A product
                                // outside both lists leaves it empty.
                                if (DefaultSetting.Product == ERPProduct.LorveVia || DefaultSetting.Product == ERPProduct.HHyk || DefaultSetting.Product == ERPProduct.QianFang || DefaultSetting.Product == ERPProduct.ValviLixNet || DefaultSetting.Product == ERPProduct.ValviLixS)
                                {
                                    operatorID = "00000";
                                }
                                if (DefaultSetting.Product == ERPProduct.FenXiao || DefaultSetting.Product == ERPProduct.CaiMao || DefaultSetting.Product == ERPProduct.CMyk)
                                {
                                    operatorID = "00001";
                                }
                                // The action log text reads roughly "WMS outbound return updated
                                // detail quantities and order status".
                                DAL.SaveWMSLog(draftID, billType, operatorID, "WMS出库单回传更新明细数量订单状态");
                                // With the WMSToBillNoSummary setting on, WMSCode2BillReamrk is
                                // called with the ERP order code and draft id inside the same
                                // transaction, so a failure there also rolls back the recorded
                                // details.
                                if (SysConfig.ConfigData.WMSToBillNoSummary == 1)
                                {
                                    DAL.WMSCode2BillReamrk(orderStatus.ErpOrderCode, draftID.ToString(), operatorID, billType);
                                }
                                // The commit comes before posting, so the recorded quantities stay
                                // in place even if the posting below fails.
                                db.CommitTransaction();
                            }
                            catch (Exception)
                            {
                                // Undoes every write made since BeginTransaction, then rethrows so
                                // the outer catch logs the error and the posting block is not
                                // reached.
                                db.RollbackTransaction();
                                throw;
                            }
                            
                        });
                         
                    }
                    // Runs in a separate helper call after the transaction, and only when every
                    // bill row matched its WMS quantity. The operator id follows the same edition
                    // rule as the log above.
                    CreateDbHelper(db => {
                        if (isSuccess)
                        {
                            string operatorID = string.Empty;
                            if (DefaultSetting.Product == ERPProduct.LorveVia || DefaultSetting.Product == ERPProduct.HHyk || DefaultSetting.Product == ERPProduct.QianFang || DefaultSetting.Product == ERPProduct.ValviLixNet || DefaultSetting.Product == ERPProduct.ValviLixS)
                            {
                                operatorID = "00000";
                            }
                            if (DefaultSetting.Product == ERPProduct.FenXiao || DefaultSetting.Product == ERPProduct.CaiMao || DefaultSetting.Product == ERPProduct.CMyk)
                            {
                                operatorID = "00001";
                            }
                           // WMSPost posts the draft with its type and id (second argument false).
                           // A second log entry, "automatically posted after WMS return update",
                           // is written only when it returns true.
                           var res = new SellaTix.BLL.Order.CreateBillBLL().WMSPost(new BillPostData()
                             {
                                 BillType =  billType,
                                 DraftID =  draftID
                             }, false);
                            if (res)
                                DAL.SaveWMSLog(draftID, billType, operatorID, "WMS出库单回传更新后自动过账");
                        }
                    });

            }
            catch (Exception ex)
            {
                // Exceptions from the detail, transaction or posting steps end here. They are
                // logged with their message only, and the method still returns data unchanged, so
                // callers cannot tell a failed posting from a successful one by the result.
                LogUtils.ErrorFormat("WMS出库确认本地订单过账错误：{0}", ex.Message);
            }
            return data;
        }

        /// <summary>
        /// Rows that some Upload call is processing. The list is static, so it is shared by every
        /// instance and request and is guarded by lockOjb.
        /// </summary>
        static List<HashObject> syncingList = new List<HashObject>();
        /// <summary>
        /// The lock object for syncingList only. UploadDelivery and UploadBuyReturn use their own
        /// lists and locks, so the same row can be in flight in two different upload kinds at once.
        /// </summary>
        static object lockOjb = new object();
        /// <summary>
        /// 上传
        /// </summary>
        public ResultData Upload(List<HashObject> objList, LogistInfo logistInfo)
        {
            // The claim step: rows already held by a concurrent Upload (as judged by
            // List.Contains) are removed from the caller's own list, and the rest are registered.
            // Because objList itself is changed, the finally block releases only the rows this
            // call claimed.
            lock (lockOjb)
            {
                // A second request with an overlapping selection therefore silently sends only the
                // rows not already in flight, and those skipped rows get no error entry.
                objList.RemoveAll(b => syncingList.Contains(b));
                syncingList.AddRange(objList);
            }

            ResultData re = new ResultData();
            List<BatchErrorMessage> errorList = new List<BatchErrorMessage>();
            try
            {
                List<StockoutItem> itemList = new List<StockoutItem>();
                StockoutItem soitem = new StockoutItem();
                var request = new WmsStockoutOrderCreateEntity();
                var model = new StockoutOrderCreateModel();
                List<StockoutOrderCreateModel> modelist = new List<StockoutOrderCreateModel>();
                // Each row becomes one StockoutOrderCreateModel in a single batch request. Rows
                // already synced or already posted are reported in errorList and left out.
                foreach (var obj in objList)
                {
                    string wmsNo = string.Empty;
                    var checkResult = new ResultData();
                    //检查是否已同步
                    CreateDbHelper(db =>
                    {
                        // CheckIsSync is keyed by voucher, warehouse, WMS type and vendor.
                        // IsSuccess true means the voucher was already sent. Otherwise Data
                        // carries the WMS order number to use, which is read at the else branch.
                        checkResult = DAL.CheckIsSync(new WMSCheckSyncModel()
                        {
                            Vchcode = obj["vchcode"].ToString(),
                            VchType = Convert.ToInt32(obj["vchType"]),
                            OperatorID = SessionManager.UserID,
                            WhsID = Convert.ToInt32(obj["WhsID"]),
                            WmsType = Convert.ToInt32(obj["WMSTypeID"]),
                            WMSVendor = Convert.ToInt32(obj["WMSVendorID"])
                        });
                    });
                    // The message reads "order already synced to WMS, cannot sync again". ErrCode
                    // is the bill number, which the UI uses to identify the row.
                    if (checkResult.IsSuccess)
                    {
                        errorList.Add(new BatchErrorMessage()
                        {
                            ErrCode = obj["Number"].ToString(),
                            Message = "订单已经同步到WMS,不能再次同步"
                        });
                        continue;
                    }
                    else
                    {
                        wmsNo = checkResult.Data.ToString();
                    }

                    // DraftStr "是" ("yes") marks a bill already posted, and such a bill is never
                    // sent ("order already posted").
                    if (obj["DraftStr"].ToString() == "是")
                    {
                        errorList.Add(new BatchErrorMessage()
                        {
                            ErrCode = obj["Number"].ToString(),
                            Message = "订单已过账"
                        });
                        continue;
                    }
                    var DeliveryOrder = new StockoutOrderCreateModel();
                    DeliveryOrder.Number = obj["Number"].ToString();
                    DeliveryOrder.Vchcode = obj["vchcode"].ToString();
                    DeliveryOrder.DeliveryOrderCode = wmsNo;//需要生成WMS单号
                    // An empty ECreateTime falls back to the current time. Any other value must
                    // parse as a date, or Convert.ToDateTime throws and the whole batch fails
                    // through the outer catch.
                    DeliveryOrder.CreateTime = string.IsNullOrEmpty(obj["ECreateTime"].ToString()) ? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") : Convert.ToDateTime(obj["ECreateTime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                    DeliveryOrder.WmsWhsCode = obj["WmsWhsCode"].ToString();
                    DeliveryOrder.ShipperCode = obj["ShipperCode"].ToString();
                    DeliveryOrder.UserID = obj["UserID"].ToString();
                    DeliveryOrder.WmsType = (WMSType)Enum.ToObject(typeof(WMSType), Convert.ToInt32(obj["WMSTypeID"]));
                    DeliveryOrder.WMSVendor = (WMSVendor)Convert.ToInt32(obj["WMSVendorID"]);
                    DeliveryOrder.WhsID = Convert.ToInt32(obj["WhsID"]);
                    DeliveryOrder.LogisticsCode = logistInfo.LogistBTypeCode;
                    DeliveryOrder.LogisticsName = logistInfo.LogistBTypeName;
                    DeliveryOrder.Receiver = obj["LinkMan1"] == null ? string.Empty : obj["LinkMan1"].ToString();
                    DeliveryOrder.ReceiverCity = obj["City"] == null ? string.Empty : obj["City"].ToString();
                    DeliveryOrder.ReceiverDetailAddress = obj["TelAndAddress"] == null ? string.Empty : obj["TelAndAddress"].ToString();
                    DeliveryOrder.ReceiverArea = obj["District"] == null ? string.Empty : obj["District"].ToString();
                    // The telephone is preferred. LinkMobile1 is used only when LinkTel1 is null
                    // or empty, and an empty string is used when both are missing.
                    DeliveryOrder.ReceiverMobile = obj["LinkTel1"] == null || string.IsNullOrEmpty(Convert.ToString(obj["LinkTel1"])) ? (obj["LinkMobile1"] == null ? string.Empty : obj["LinkMobile1"].ToString()) : obj["LinkTel1"].ToString();
                    DeliveryOrder.ReceiverProvince = obj["Province"] == null ? string.Empty : obj["Province"].ToString();
                    // Sender fields are fixed literals, identical for every order and every
                    // edition.
                    DeliveryOrder.Sender = "示例公司";
                    DeliveryOrder.SenderCity = "示例市";
                    DeliveryOrder.SenderDetailAddress = "示例路1号";
                    DeliveryOrder.SenderMobile = "13000000000";
                    DeliveryOrder.SenderProvince = "示例省";
                    DeliveryOrder.VchType = Convert.ToInt32(obj["vchType"]);
                    // Warehouse and business-unit ERP ids are sent only for LorveVia with WMS type
                    // id 5, and are empty otherwise.
                    DeliveryOrder.WhsErpID = DefaultSetting.Product == ERPProduct.LorveVia && Convert.ToInt32(obj["WMSTypeID"]) == 5 ? obj["KTypeID"].ToString() : "";
                    DeliveryOrder.BTypeErpID = DefaultSetting.Product == ERPProduct.LorveVia && Convert.ToInt32(obj["WMSTypeID"]) == 5 ? obj["BTypeID"].ToString() : ""; 
                    DeliveryOrder.Remark = obj["Remark"].ToString();
                    DeliveryOrder.CompanyName = obj["BTypeName"].ToString();
                    DeliveryOrder.Supplier = obj["Supplier"].ToString();
                    // Amounts are sent only when the WMSOutStockPriceSync setting is 1. Otherwise
                    // both are 0, matching the per-item price fields below.
                    DeliveryOrder.TotalAmount = SysConfig.ConfigData.WMSOutStockPriceSync == 1 ? Convert.ToDecimal(obj["Total"]) : 0;
                    DeliveryOrder.DiscountAmount = SysConfig.ConfigData.WMSOutStockPriceSync == 1 ? Convert.ToDecimal(obj["DiscountTotal"]) : 0;
                    DeliveryOrder.WMSToBillNoSummary = SysConfig.ConfigData.WMSToBillNoSummary;
                    // model and DeliveryOrder now refer to the same object, so the remark and
                    // order-type settings below land on the order being built.
                    model = DeliveryOrder;
                    // Builds the buyer remark from the configured fields, in configuration order,
                    // each followed by a full-width semicolon. With [BuyerElyName, BuyerSummary],
                    // ElyName "X" and Summary "Y", the result is "X；Y；". An empty configuration
                    // leaves the field unset.
                    if (SysConfig.ConfigData.WMSBuyerRemark.Count > 0)
                    {
                        var wmsBuyerRemark = string.Empty;
                        foreach (var item in SysConfig.ConfigData.WMSBuyerRemark)
                        {
                            if (item == SellaTix.Model.SysSet.WMSBuyerRemark.BuyerElyName)
                            {
                                wmsBuyerRemark += obj["ElyName"].ToString() + "；";
                            }
                            if (item == SellaTix.Model.SysSet.WMSBuyerRemark.BuyerExplain)
                            {
                                wmsBuyerRemark += obj["Remark"].ToString() + "；";
                            }
                            if (item == SellaTix.Model.SysSet.WMSBuyerRemark.BuyerSummary)
                            {
                                wmsBuyerRemark += obj["Summary"].ToString() + "；";
                            }
                        }
                        model.WMSBuyerRemark = wmsBuyerRemark;
                    }

                    // Same construction as the buyer remark, driven by the WMSSalerRemark setting
                    // and using the same three source columns.
                    if (SysConfig.ConfigData.WMSSalerRemark.Count > 0)
                    {
                        var WMSSalerRemark = string.Empty;
                        foreach (var item in SysConfig.ConfigData.WMSSalerRemark)
                        {
                            if (item == SellaTix.Model.SysSet.WMSSalerRemark.SalerElyName)
                            {
                                WMSSalerRemark += obj["ElyName"].ToString() + "；";
                            }
                            if (item == SellaTix.Model.SysSet.WMSSalerRemark.SalerExplain)
                            {
                                WMSSalerRemark += obj["Remark"].ToString() + "；";
                            }
                            if (item == SellaTix.Model.SysSet.WMSSalerRemark.SalerSummary)
                            {
                                WMSSalerRemark += obj["Summary"].ToString() + "；";
                            }
                        }
                        model.WMSSalerRemark = WMSSalerRemark;
                    }

                    // Maps the voucher type to a WMS order type, with the first matching branch
                    // winning. Any voucher type not listed leaves OrderType at its default value.
                    if (Convert.ToInt32(obj["vchType"]) == 11 || Convert.ToInt32(obj["vchType"]) == 202)
                    {
                        //销售换货,网络销售换货订单
                        model.OrderType = WMSOrderType.销售换货订单;
                    }
                    else if (Convert.ToInt32(obj["vchType"]) == 222 || Convert.ToInt32(obj["vchType"]) == 187 || Convert.ToInt32(obj["vchType"]) == 188)
                    {
                        //盘亏单,盘亏盘出单
                        model.OrderType = WMSOrderType.PTCK;
                    }
                    else if (Convert.ToInt32(obj["vchType"]) == 17 || Convert.ToInt32(obj["vchType"]) == 21)
                    {
                        //生产退料单,原材料退货单 
                        model.OrderType = WMSOrderType.PTCK;
                    }
                    else if (Convert.ToInt32(obj["vchType"]) == 9)
                    {
                        //领料单
                        model.OrderType = WMSOrderType.生产领料;
                    }
                    else if (Convert.ToInt32(obj["vchType"]) == 6)
                    {
                        //借货单
                        model.OrderType = WMSOrderType.借货出库;
                    }
                    // For the WMSNEXT type every order is sent as QTCK, overriding whatever the
                    // voucher-type chain chose.
                    if ((WMSType)Enum.ToObject(typeof(WMSType), Convert.ToInt32(obj["WMSTypeID"])) == WMSType.WMSNEXT)
                    {
                        //WMSNext 分为调拨出库，销售出库，采购销售出库，交易借货出库，交易采购销售退货入库、交易采购入库、交易销售出库。
                        // 其他出库
                        model.OrderType = WMSOrderType.QTCK;
                    }
                    // Each order gets its own detail query. Edition-specific columns are read only
                    // for the editions that supply them, because reading a column the edition's
                    // table lacks would throw.
                    var detail = QueryDetail(Convert.ToInt64(obj["vchcode"]), Convert.ToInt32(obj["vchType"]), Convert.ToInt32(obj["draft"]), obj["KTypeID"].ToString());
                    foreach (DataRow dr in detail.Rows)
                    {
                        var orderItem = new StockoutItem()
                        {
                            OrderLineNo = dr["DetailID"].ToString(),
                            ItemCode = dr["SKUCode"].ToString(),
                            ItemName = dr["SKUName"].ToString(),
                            GoodsErpID = dr["Sku_ErpID"].ToString(),
                            PTypeID = dr["GoodsErpID"].ToString(),
                            PlanQty = dr["Qty"].ToString(),
                            Remark = dr["Comment"].ToString(),
                            PriceInDiscount = DefaultSetting.Product == ERPProduct.LorveVia && SysConfig.ConfigData.WMSOutStockPriceSync == 1 ? Convert.ToDecimal(dr["PriceInDiscount"]) : 0,
                            TotalInDiscount = DefaultSetting.Product == ERPProduct.LorveVia && SysConfig.ConfigData.WMSOutStockPriceSync == 1 ? Convert.ToDecimal(dr["TotalInDiscount"]) : 0,
                            PriceInTax = DefaultSetting.Product == ERPProduct.LorveVia && SysConfig.ConfigData.WMSOutStockPriceSync == 1 ? Convert.ToDecimal(dr["PriceInTax"]) : 0,
                            TotalInTax = ((DefaultSetting.Product == ERPProduct.LorveVia || DefaultSetting.Product == ERPProduct.FenXiao) && SysConfig.ConfigData.WMSOutStockPriceSync == 1) ? Convert.ToDecimal(dr["TotalInTax"]) : 0,
                            Blockno = DefaultSetting.Product == ERPProduct.LorveVia ? dr["Blockno"].ToString() : "",
                            ProDate = DefaultSetting.Product == ERPProduct.LorveVia ? dr["ProDate"].ToString() : "",
                            UsefulEndDate = DefaultSetting.Product == ERPProduct.LorveVia ? dr["UsefulEndDate"].ToString() : "",
                            Type = DefaultSetting.Product == ERPProduct.FenXiao ? dr["GoodsType"].ToString() : "",
                            IsContainPrice = SysConfig.ConfigData.WMSOutStockPriceSync == 1 ? true : false,
                            KWTypeID = (DefaultSetting.Product == ERPProduct.HHyk || DefaultSetting.Product == ERPProduct.LorveVia) ? dr["KWTypeID"].ToString() : "",
                            ColorID = (DefaultSetting.Product == ERPProduct.ValviLixNet || DefaultSetting.Product == ERPProduct.ValviLixS) ? dr["ColorID"].ToString() : "",
                            SizeID = (DefaultSetting.Product == ERPProduct.ValviLixNet || DefaultSetting.Product == ERPProduct.ValviLixS) ? dr["SizeID"].ToString() : "",
                            FXItemID = DefaultSetting.Product == ERPProduct.FenXiao ? Convert.ToInt32(dr["ItemID"]) : 0,
                            IsCombined = DefaultSetting.Product == ERPProduct.FenXiao ? Convert.ToInt32(dr["IsCombined"]) : 0
                        };
                        itemList.Add(orderItem);
                        soitem = orderItem;
                    }

                    // A fresh itemList is created after each order so that orders do not share or
                    // accumulate each other's items.
                    model.Items = itemList;
                    modelist.Add(model);
                    itemList = new List<StockoutItem>();
                }

                // All collected orders go out in one "wms.stockoutorder.create" call. A transport
                // or parse failure is caught below, and every claimed row is still released in
                // finally.
                request.orders = modelist;
                var response = StringHelper.DeserializeJson<WmsStockoutOrderCreateResponse>(
            HttpHelper.DoPost(StringHelper.SerializeJson(request), "wms.stockoutorder.create",
                LoginHelper.GetCompanyInfo(true)));
                
                CreateDbHelper(db =>
                {
                    // A non-zero Code means at least one order failed. Failed orders are matched
                    // by bill number, reported, and removed from the request, and only the
                    // remaining orders are persisted through OutsWmsInfo.
                    if (response.Code != 0)
                    {
                        List<StockoutOrderCreateModel> updateList = new List<StockoutOrderCreateModel>();
                        // Persisting happens only when orderErrors is present. A non-zero Code
                        // without orderErrors saves nothing and still reports failure.
                        if (response.orderErrors != null)
                        {
                            foreach (var item in response.orderErrors)
                            {
                                foreach (var mo in request.orders)
                                {
                                    if (mo.Number == item.ReturnOrderCode)
                                    {
                                        updateList.Add(mo);
                                    }
                                }
                                errorList.Add(new BatchErrorMessage()
                                {
                                    ErrCode = item.ReturnOrderCode, 
                                    Message = item.Msg 
                                });
                                LogUtils.InfoFormat("【WMS出库单同步*请求*参数】：{0}", item.RequestInfo);
                                LogUtils.InfoFormat("【WMS出库单同步&响应&参数】：{0}", item.ResponseInfo);
                            }
                            if (response.successOrders != null)
                            {
                                foreach (var item2 in response.successOrders)
                                {
                                    foreach (var mo in request.orders)
                                    {
                                        if (mo.Number == item2.StockoutOrderCode)
                                        {
                                            mo.DeliveryOrderId = item2.StockoutOrderID;
                                        }
                                    }
                                    LogUtils.InfoFormat("【WMS出库单同步*请求*参数】：{0}", item2.RequestInfo);
                                    LogUtils.InfoFormat("【WMS出库单同步&响应&参数】：{0}", item2.ResponseInfo);
                                }
                            }
                            // Removes the failed orders so that OutsWmsInfo records only orders
                            // the WMS accepted, each carrying the DeliveryOrderId matched by bill
                            // number.
                            request.orders.RemoveAll(o => updateList.Contains(o));
                            DAL.OutsWmsInfo(request, logistInfo, SessionManager.UserID);
                        }
                        
                        re.IsSuccess = false;
                        re.Data = errorList;
                    }
                    else
                    {
                        // Full success: every order gets its WMS id, and the whole request is
                        // persisted. IsSuccess can still be false when rows were skipped before
                        // sending as already synced or posted.
                        foreach (var item in response.successOrders)
                        {
                            foreach (var o in request.orders)
                            { 
                                if (o.Number == item.StockoutOrderCode)
                                {
                                    o.DeliveryOrderId = item.StockoutOrderID;
                                }
                            }
                            LogUtils.InfoFormat("【WMS出库单同步*请求*参数】：{0}", item.RequestInfo);
                            LogUtils.InfoFormat("【WMS出库单同步&响应&参数】：{0}", item.ResponseInfo);
                        }
                        DAL.OutsWmsInfo(request, logistInfo, SessionManager.UserID);
                        re.IsSuccess = errorList.Count > 0 ? false : true;
                        re.Data = errorList;
                    }
                });
            }
            catch (Exception ex)
            {
                // Any exception during building, posting or persisting lands here. The pre-send
                // errors gathered so far are still returned, along with the exception message in
                // CustomData.
                LogUtils.ErrorFormat("WMS出库单同步错误：{0}", ex.Message);
                re.IsSuccess = false;
                re.CustomData = ex.Message;
                re.Data = errorList;
            }
             finally
            {
                // Always releases the rows this call claimed, including after an exception, so
                // they can be uploaded again.
                lock (lockOjb)
                {
                    syncingList.RemoveAll(b => objList.Contains(b));
                }
            }
            return re;
        }
        /// <summary>
        /// 上传发货单
        /// </summary>
        static List<HashObject> syncingDeliveryList = new List<HashObject>();
        static object lockDeliveryOjb = new object();
        /// <summary>
        /// Sends bills to the WMS as delivery orders. It follows the same claim, check, build, post
        /// and persist flow as Upload, with its own static in-flight list and lock, and a different
        /// request shape and endpoint.
        /// </summary>
        public ResultData UploadDelivery(List<HashObject> objList, LogistInfo logistInfo)
        {
            // The claim step mirrors Upload but works against syncingDeliveryList, so delivery
            // uploads only block other delivery uploads.
            lock (lockDeliveryOjb)
            {
                objList.RemoveAll(b => syncingDeliveryList.Contains(b));
                syncingDeliveryList.AddRange(objList);
            }

            ResultData re = new ResultData();
            List<BatchErrorMessage> errorList = new List<BatchErrorMessage>();
            try
            {
                List<DelieveryItem> itemList = new List<DelieveryItem>();
                DelieveryItem soitem = new DelieveryItem();
                var request = new WmsDeliveryOrderCreateEntity();
                var model = new DeliveryOrderCreateModel();
                List<DeliveryOrderCreateModel> modelist = new List<DeliveryOrderCreateModel>();
                foreach (var obj in objList)
                {
                    
                        string wmsNo = string.Empty;
                        var checkResult = new ResultData();
                        //检查是否已同步
                        CreateDbHelper(db =>
                        {
                            // Unlike Upload, this check passes no WMSVendor, so the sync lookup
                            // here is keyed by voucher, warehouse and WMS type only.
                            checkResult = DAL.CheckIsSync(new WMSCheckSyncModel()
                            {
                                Vchcode = obj["vchcode"].ToString(),
                                VchType = Convert.ToInt32(obj["vchType"]),
                                OperatorID = SessionManager.UserID,
                                WhsID = Convert.ToInt32(obj["WhsID"]),
                                WmsType = Convert.ToInt32(obj["WMSTypeID"])
                            });
                        });
                        if (checkResult.IsSuccess)
                        {
                            errorList.Add(new BatchErrorMessage()
                            {
                                ErrCode = obj["Number"].ToString(),
                                Message = "订单已经同步到WMS,不能再次同步"
                            });
                            continue;
                        }
                        else
                        {
                            wmsNo = checkResult.Data.ToString();
                        }
                        if (obj["DraftStr"].ToString() == "是")
                        {
                            errorList.Add(new BatchErrorMessage()
                            {
                                ErrCode = obj["Number"].ToString(),
                                Message = "订单已过账"
                            });
                            continue;
                        }
                        var DeliveryOrder = new DeliveryOrderCreateModel();
                        DeliveryOrder.Number = obj["Number"].ToString();
                        DeliveryOrder.Vchcode = obj["vchcode"].ToString();
                        DeliveryOrder.DeliveryOrderCode = wmsNo;//需要生成WMS单号
                        // Order, operate and create times all come from ECreateTime, or from the
                        // current time when it is empty, and share the same parse rule as in
                        // Upload.
                        DeliveryOrder.PlaceOrderTime = string.IsNullOrEmpty(obj["ECreateTime"].ToString()) ? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") : Convert.ToDateTime(obj["ECreateTime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                        DeliveryOrder.OperateTime = string.IsNullOrEmpty(obj["ECreateTime"].ToString()) ? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") : Convert.ToDateTime(obj["ECreateTime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                        DeliveryOrder.CreateTime = string.IsNullOrEmpty(obj["ECreateTime"].ToString()) ? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") : Convert.ToDateTime(obj["ECreateTime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                        DeliveryOrder.WmsWhsCode = obj["WmsWhsCode"].ToString();
                        DeliveryOrder.ShipperCode = obj["ShipperCode"].ToString();
                        DeliveryOrder.UserID = obj["UserID"].ToString();
                        DeliveryOrder.WmsType = (WMSType)Enum.ToObject(typeof(WMSType), Convert.ToInt32(obj["WMSTypeID"]));
                        DeliveryOrder.WMSVendor = (WMSVendor)Convert.ToInt32(obj["WMSVendorID"]);
                        DeliveryOrder.WhsID = Convert.ToInt32(obj["WhsID"]);
                        DeliveryOrder.LogisticsCode = logistInfo.LogistBTypeCode;
                        DeliveryOrder.LogisticsName = logistInfo.LogistBTypeName;
                        DeliveryOrder.Receiver = obj["LinkMan1"] == null ? string.Empty : obj["LinkMan1"].ToString();
                        DeliveryOrder.ReceiverCity = obj["City"] == null ? string.Empty : obj["City"].ToString();
                        DeliveryOrder.ReceiverDetailAddress = obj["TelAndAddress"] == null ? string.Empty : obj["TelAndAddress"].ToString();
                        DeliveryOrder.ReceiverArea = obj["District"] == null ? string.Empty : obj["District"].ToString();
                        DeliveryOrder.ReceiverMobile = obj["LinkTel1"] == null || string.IsNullOrEmpty(Convert.ToString(obj["LinkTel1"])) ? (obj["LinkMobile1"] == null ? string.Empty : obj["LinkMobile1"].ToString()) : obj["LinkTel1"].ToString();
                        DeliveryOrder.ReceiverProvince = obj["Province"] == null ? string.Empty : obj["Province"].ToString();
                        DeliveryOrder.Sender = "示例公司";
                        DeliveryOrder.SenderCity = "示例市";
                        DeliveryOrder.SenderDetailAddress = "示例路1号";
                        DeliveryOrder.SenderMobile = "13000000000";
                        DeliveryOrder.SenderProvince = "示例省";
                        DeliveryOrder.VchType = Convert.ToInt32(obj["vchType"]);
                        DeliveryOrder.WhsErpID = DefaultSetting.Product == ERPProduct.LorveVia && Convert.ToInt32(obj["WMSTypeID"]) == 5 ? obj["KTypeID"].ToString() : "";
                        DeliveryOrder.BTypeErpID = DefaultSetting.Product == ERPProduct.LorveVia && Convert.ToInt32(obj["WMSTypeID"]) == 5 ? obj["BTypeID"].ToString() : "";
                      
                        DeliveryOrder.Remark = obj["Remark"].ToString();
                        DeliveryOrder.CompanyName = obj["BTypeName"].ToString();
                        DeliveryOrder.Supplier = obj["Supplier"].ToString(); 
                        // Fixed source-platform code "OTHER" with the name "其他" ("other"), plus a
                        // fixed shop nickname, are sent for every order. Unlike Upload, no order
                        // totals or WMSToBillNoSummary flag are set.
                        DeliveryOrder.SourcePlatformCode = "OTHER";
                        DeliveryOrder.SourcePlatformName = "其他";
                        DeliveryOrder.ShopNick = "管家婆线下开单";
                        model = DeliveryOrder;

                        if (SysConfig.ConfigData.WMSBuyerRemark.Count > 0)
                        {
                            var wmsBuyerRemark = string.Empty;
                            foreach (var item in SysConfig.ConfigData.WMSBuyerRemark)
                            {
                                if (item == SellaTix.Model.SysSet.WMSBuyerRemark.BuyerElyName)
                                {
                                    wmsBuyerRemark += obj["ElyName"].ToString() + "；";
                                }
                                if (item == SellaTix.Model.SysSet.WMSBuyerRemark.BuyerExplain)
                                {
                                    wmsBuyerRemark += obj["Remark"].ToString() + "；";
                                }
                                if (item == SellaTix.Model.SysSet.WMSBuyerRemark.BuyerSummary)
                                {
                                    wmsBuyerRemark += obj["Summary"].ToString() + "；";
                                }
                            }
                            model.WMSBuyerRemark = wmsBuyerRemark;
                        }

                        if (SysConfig.ConfigData.WMSSalerRemark.Count > 0)
                        {
                            var WMSSalerRemark = string.Empty;
                            foreach (var item in SysConfig.ConfigData.WMSSalerRemark)
                            {
                                if (item == SellaTix.Model.SysSet.WMSSalerRemark.SalerElyName)
                                {
                                    WMSSalerRemark += obj["ElyName"].ToString() + "；";
                                }
                                if (item == SellaTix.Model.SysSet.WMSSalerRemark.SalerExplain)
                                {
                                    WMSSalerRemark += obj["Remark"].ToString() + "；";
                                }
                                if (item == SellaTix.Model.SysSet.WMSSalerRemark.SalerSummary)
                                {
                                    WMSSalerRemark += obj["Summary"].ToString() + "；";
                                }
                            }
                            model.WMSSalerRemark = WMSSalerRemark;
                        }

                        if (Convert.ToInt32(obj["vchType"]) == 11 || Convert.ToInt32(obj["vchType"]) == 202)
                        {
                            //销售换货,网络销售换货订单
                            model.OrderType = WMSOrderType.销售换货订单;
                        }
                        else if (Convert.ToInt32(obj["vchType"]) == 222 || Convert.ToInt32(obj["vchType"]) == 187 || Convert.ToInt32(obj["vchType"]) == 188)
                        {
                            //盘亏单,盘亏盘出单
                            model.OrderType = WMSOrderType.PTCK;
                        }
                        else if (Convert.ToInt32(obj["vchType"]) == 17 || Convert.ToInt32(obj["vchType"]) == 21)
                        {
                            //生产退料单,原材料退货单 
                            model.OrderType = WMSOrderType.PTCK;
                        }
                        else if (Convert.ToInt32(obj["vchType"]) == 9)
                        {
                            //领料单
                            model.OrderType = WMSOrderType.生产领料;
                        }
                        else if (Convert.ToInt32(obj["vchType"]) == 6)
                        {
                            //借货单
                            model.OrderType = WMSOrderType.借货出库;
                        }
                        if ((WMSType)Enum.ToObject(typeof(WMSType), Convert.ToInt32(obj["WMSTypeID"])) == WMSType.WMSNEXT)
                        {
                            // WMSNext 分为调拨出库，销售出库，采购销售出库，交易借货出库，交易采购销售退货入库、交易采购入库、交易销售出库。
                            model.OrderType = WMSOrderType.QTCK;
                        }
                        // Items add a numeric Qty alongside the text PlanQty and omit
                        // IsContainPrice. The price fields still depend on LorveVia and the
                        // price-sync setting.
                        var detail = QueryDetail(Convert.ToInt64(obj["vchcode"]), Convert.ToInt32(obj["vchType"]), Convert.ToInt32(obj["draft"]), obj["KTypeID"].ToString());
                        foreach (DataRow dr in detail.Rows)
                        {
                            var orderItem = new DelieveryItem()
                            {
                                OrderLineNo = dr["DetailID"].ToString(),
                                ItemCode = dr["SKUCode"].ToString(),
                                ItemName = dr["SKUName"].ToString(),
                                GoodsErpID = dr["Sku_ErpID"].ToString(),//wms接口中的sku_id
                                PlanQty = dr["Qty"].ToString(),//计划数量
                                Qty= Convert.ToDecimal(dr["Qty"]),
                                Remark = dr["Comment"].ToString(),
                                PriceInDiscount = DefaultSetting.Product == ERPProduct.LorveVia && SysConfig.ConfigData.WMSOutStockPriceSync == 1 ? Convert.ToDecimal(dr["PriceInDiscount"]) : 0,
                                TotalInDiscount = DefaultSetting.Product == ERPProduct.LorveVia && SysConfig.ConfigData.WMSOutStockPriceSync == 1 ? Convert.ToDecimal(dr["TotalInDiscount"]) : 0,
                                PriceInTax = DefaultSetting.Product == ERPProduct.LorveVia && SysConfig.ConfigData.WMSOutStockPriceSync == 1 ? Convert.ToDecimal(dr["PriceInTax"]) : 0,
                                TotalInTax = ((DefaultSetting.Product == ERPProduct.LorveVia || DefaultSetting.Product == ERPProduct.FenXiao) && SysConfig.ConfigData.WMSOutStockPriceSync == 1) ? Convert.ToDecimal(dr["TotalInTax"]) : 0,
                                Blockno = DefaultSetting.Product == ERPProduct.LorveVia ? dr["Blockno"].ToString() : "",
                                ProDate = DefaultSetting.Product == ERPProduct.LorveVia ? dr["ProDate"].ToString() : "",
                                UsefulEndDate = DefaultSetting.Product == ERPProduct.LorveVia ? dr["UsefulEndDate"].ToString() : "",
                                Type = DefaultSetting.Product == ERPProduct.FenXiao ? dr["GoodsType"].ToString() : "",
                                PTypeID= dr["GoodsErpID"].ToString(),//wms接口中的spu_id
                                KWTypeID = (DefaultSetting.Product == ERPProduct.HHyk || DefaultSetting.Product == ERPProduct.LorveVia) ? dr["KWTypeID"].ToString() : "",
                                ColorID = (DefaultSetting.Product == ERPProduct.ValviLixNet || DefaultSetting.Product == ERPProduct.ValviLixS) ? dr["ColorID"].ToString() : "",
                                SizeID = (DefaultSetting.Product == ERPProduct.ValviLixNet || DefaultSetting.Product == ERPProduct.ValviLixS) ? dr["SizeID"].ToString() : "",
                                FXItemID = DefaultSetting.Product == ERPProduct.FenXiao ? Convert.ToInt32(dr["ItemID"]) : 0,
                                IsCombined = DefaultSetting.Product == ERPProduct.FenXiao ? Convert.ToInt32(dr["IsCombined"]) : 0
                            };
                            itemList.Add(orderItem);
                            soitem = orderItem;
                        }

                        model.Items = itemList;
                        modelist.Add(model);
                        itemList = new List<DelieveryItem>();
                    
                }
                request.orderList = modelist;
                // All orders are posted in one "wms.deliveryorder.create" call and result in one
                // DeliveryOrderCreateModel list, which is then matched to the response by bill
                // number.
                var response = StringHelper.DeserializeJson<WmsDeliveryOrderCreateResponse>(
            HttpHelper.DoPost(StringHelper.SerializeJson(request), "wms.deliveryorder.create",
                LoginHelper.GetCompanyInfo(true)));
                CreateDbHelper(db =>
                {
                    // The full request JSON is logged before the response is examined, so it is
                    // recorded for both success and failure.
                    LogUtils.InfoFormat("发货单同步接口json{0}", StringHelper.SerializeJson(request));
                    if (response.Code != 0)
                    {
                        List<DeliveryOrderCreateModel> updateList = new List<DeliveryOrderCreateModel>();
                        if (response.orderErrors != null)
                        {
                            foreach (var item in response.orderErrors)
                            {
                                foreach (var mo in request.orderList)
                                {
                                    if (mo.Number == item.ReturnOrderCode)
                                    {
                                        updateList.Add(mo);
                                    } 
                                }
                                errorList.Add(new BatchErrorMessage()
                                {
                                    ErrCode = item.ReturnOrderCode,
                                    Message = item.Msg
                                });
                                LogUtils.InfoFormat("【WMS发货单同步*请求*参数】：{0}", item.RequestInfo);
                                LogUtils.InfoFormat("【WMS发货单同步&响应&参数】：{0}", item.ResponseInfo);
                            }
                            // In this partial-failure path, successful delivery orders receive
                            // their WMS id without the per-order request and response logging that
                            // Upload does.
                            if (response.successOrders != null)
                            {
                                foreach (var item2 in response.successOrders)
                                {
                                    foreach (var mo in request.orderList)
                                    {
                                        if (mo.Number == item2.StockoutOrderCode)
                                        {
                                            mo.DeliveryOrderId = item2.StockoutOrderID;
                                        }
                                    }
                                }
                            }
                            request.orderList.RemoveAll(o => updateList.Contains(o));
                            DAL.OutsWmsInfo(request, logistInfo, SessionManager.UserID);
                        }
                        // Any non-zero response Code reports failure, even when some orders were
                        // persisted above.
                        re.IsSuccess = false;
                        re.Data = errorList;
                    }
                    else
                    {
                        foreach (var item in response.successOrders)
                        {
                            foreach (var o in request.orderList)
                            {
                                if (o.Number == item.StockoutOrderCode)
                                {
                                    o.DeliveryOrderId = item.StockoutOrderID;
                                }
                            }
                        }
                        DAL.OutsWmsInfo(request, logistInfo, SessionManager.UserID);
                        re.IsSuccess = errorList.Count > 0 ? false : true;
                        re.Data = errorList;
                    }
                });
            }
            catch (Exception ex)
            {
                LogUtils.ErrorFormat("WMS发货单同步错误：{0}", ex.Message);
                re.IsSuccess = false;
                re.CustomData = ex.Message;
                re.Data = errorList;
            }
             finally
            {
                lock (lockDeliveryOjb)
                {
                    syncingDeliveryList.RemoveAll(b => objList.Contains(b));
                }
            }
            
            return re;
        }
        /// <summary>
        /// 上传采购退货单
        /// </summary>
        static List<HashObject> syncingReturnList = new List<HashObject>();
        static object lockReturnOjb = new object();
        /// <summary>
        /// Sends purchase-return bills to the WMS. It has the same claim, check, build, post and
        /// persist flow as Upload, with its own static list and lock, and stores results through
        /// BuyReturrnWmsInfo.
        /// </summary>
        public ResultData UploadBuyReturn(List<HashObject> objList, LogistInfo logistInfo)
        {
            lock (lockReturnOjb)
            {
                objList.RemoveAll(b => syncingReturnList.Contains(b));
                syncingReturnList.AddRange(objList);
            }

            ResultData re = new ResultData();
            List<BatchErrorMessage> errorList = new List<BatchErrorMessage>();
            try
            {
                List<SellaTix.Model.Entity.Wms.BuyReturnItem> itemList = new List<SellaTix.Model.Entity.Wms.BuyReturnItem>();
                SellaTix.Model.Entity.Wms.BuyReturnItem soitem = new SellaTix.Model.Entity.Wms.BuyReturnItem();
                var request = new WmsBuyReturnOrderreateEntity();
                var model = new BuyReturnOrderCreateModel();
                List<BuyReturnOrderCreateModel> modelist = new List<BuyReturnOrderCreateModel>();
                foreach (var obj in objList)
                {
                    string wmsNo = string.Empty;
                    var checkResult = new ResultData();
                    //检查是否已同步
                    CreateDbHelper(db =>
                    {
                        // The sync check includes WMSVendor, as in Upload.
                        checkResult = DAL.CheckIsSync(new WMSCheckSyncModel()
                        {
                            Vchcode = obj["vchcode"].ToString(),
                            VchType = Convert.ToInt32(obj["vchType"]),
                            OperatorID = SessionManager.UserID,
                            WhsID = Convert.ToInt32(obj["WhsID"]),
                            WmsType = Convert.ToInt32(obj["WMSTypeID"]),
                            WMSVendor = Convert.ToInt32(obj["WMSVendorID"])
                        });
                    });
                    if (checkResult.IsSuccess)
                    {
                        errorList.Add(new BatchErrorMessage()
                        {
                            ErrCode = obj["Number"].ToString(),
                            Message = "订单已经同步到WMS,不能再次同步"
                        });
                        continue;
                    }
                    else
                    {
                        wmsNo = checkResult.Data.ToString();
                    }
                    if (obj["DraftStr"].ToString() == "是")
                    {
                        errorList.Add(new BatchErrorMessage()
                        {
                            ErrCode = obj["Number"].ToString(),
                            Message = "订单已过账"
                        });
                        continue;
                    }
                    var modle = new BuyReturnOrderCreateModel();
                    modle.Number = obj["Number"].ToString();
                    modle.Vchcode = obj["vchcode"].ToString();
                    modle.BuyReturnOrderCode = wmsNo;//需要生成WMS单号
                    modle.WmsWhsCode = obj["WmsWhsCode"].ToString();
                    modle.ShipperCode = obj["ShipperCode"].ToString();
                    modle.UserID = obj["UserID"].ToString();
                    modle.WmsType = (WMSType)Enum.ToObject(typeof(WMSType), Convert.ToInt32(obj["WMSTypeID"]));
                    modle.WMSVendor = (WMSVendor)Convert.ToInt32(obj["WMSVendorID"]);
                    modle.WhsID = Convert.ToInt32(obj["WhsID"]);
                    modle.LogisticsCode = logistInfo.LogistBTypeCode;
                    modle.Receiver = obj["LinkMan1"] == null ? string.Empty : obj["LinkMan1"].ToString();
                    modle.ReceiverCity = obj["City"] == null ? string.Empty : obj["City"].ToString();
                    modle.ReceiverDetailAddress = obj["TelAndAddress"] == null ? string.Empty : obj["TelAndAddress"].ToString();
                    modle.ReceiverArea = obj["District"] == null ? string.Empty : obj["District"].ToString();
                    // Only LinkTel1 is used for the receiver phone here. There is no fallback to
                    // LinkMobile1 as in the other two uploads, and no logistics name is set.
                    modle.ReceiverMobile = obj["LinkTel1"] == null ? string.Empty : obj["LinkTel1"].ToString();
                    modle.ReceiverProvince = obj["Province"] == null ? string.Empty : obj["Province"].ToString();
                    modle.Sender = "示例公司";
                    modle.SenderCity = "示例市";
                    modle.SenderDetailAddress = "示例路1号";
                    modle.SenderMobile = "13000000000";
                    modle.SenderProvince = "示例省";
                    modle.VchType = Convert.ToInt32(obj["vchType"]);
                    modle.WMSToBillNoSummary = SysConfig.ConfigData.WMSToBillNoSummary;
                    model = modle;
                    // Purchase returns carry a single Remark. The buyer remark settings, when
                    // present, replace the bill's own Remark, and the seller remark settings are
                    // not used.
                    if (SysConfig.ConfigData.WMSBuyerRemark.Count > 0)
                    {
                        var wmsBuyerRemark = string.Empty;
                        foreach (var item in SysConfig.ConfigData.WMSBuyerRemark)
                        {
                            if (item == SellaTix.Model.SysSet.WMSBuyerRemark.BuyerElyName)
                            {
                                wmsBuyerRemark += obj["ElyName"].ToString() + "；";
                            }
                            if (item == SellaTix.Model.SysSet.WMSBuyerRemark.BuyerExplain)
                            {
                                wmsBuyerRemark += obj["Remark"].ToString() + "；";
                            }
                            if (item == SellaTix.Model.SysSet.WMSBuyerRemark.BuyerSummary)
                            {
                                wmsBuyerRemark += obj["Summary"].ToString() + "；";
                            }
                        }
                        model.Remark = wmsBuyerRemark;
                    }
                    else
                    {
                        model.Remark = obj["Remark"].ToString();
                    }

                    // The voucher-type mapping is narrower than in Upload. Types 202, 187 and 188
                    // are not listed and keep the default order type.
                    if (Convert.ToInt32(obj["vchType"]) == 11)
                    {
                        //销售换货,网络销售换货订单
                        model.OrderType = WMSOrderType.销售换货订单;
                    }
                    else if (Convert.ToInt32(obj["vchType"]) == 222)
                    {
                        //盘亏单,盘亏盘出单
                        model.OrderType = WMSOrderType.PTCK;
                    }
                    else if (Convert.ToInt32(obj["vchType"]) == 17 || Convert.ToInt32(obj["vchType"]) == 21)
                    {
                        //生产退料单,原材料退货单 
                        model.OrderType = WMSOrderType.PTCK;
                    }
                    else if (Convert.ToInt32(obj["vchType"]) == 9)
                    {
                        //领料单
                        model.OrderType = WMSOrderType.生产领料;
                    }
                    else if (Convert.ToInt32(obj["vchType"]) == 6)
                    {
                        //借货单
                        model.OrderType = WMSOrderType.借货出库;
                    }
                    // For WMSNEXT the order type is 交易借货出库, not the QTCK used by the other two
                    // uploads.
                    if ((WMSType)Enum.ToObject(typeof(WMSType), Convert.ToInt32(obj["WMSTypeID"])) == WMSType.WMSNEXT)
                    {
                        //WMSNext 分为调拨出库，销售出库，采购销售出库，交易借货出库，交易采购销售退货入库、交易采购入库、交易销售出库。
                        model.OrderType = WMSOrderType.交易借货出库;
                    }
                    var detail = QueryDetail(Convert.ToInt64(obj["vchcode"]), Convert.ToInt32(obj["vchType"]), Convert.ToInt32(obj["draft"]), obj["KTypeID"].ToString());
                    foreach (DataRow dr in detail.Rows)
                    {
                        // Return items carry no price fields, whatever the price-sync setting.
                        var orderItem = new SellaTix.Model.Entity.Wms.BuyReturnItem()
                        {
                            OrderLineNo = dr["DetailID"].ToString(),
                            ItemCode = dr["SKUCode"].ToString(),
                            ItemName = dr["SKUName"].ToString(),
                            GoodsErpID = dr["Sku_ErpID"].ToString(),
                            PTypeID = dr["GoodsErpID"].ToString(),
                            PlanQty = dr["Qty"].ToString(),
                            Remark = dr["Comment"].ToString(),
                            Blockno = DefaultSetting.Product == ERPProduct.LorveVia ? dr["Blockno"].ToString() : "",
                            ProDate = DefaultSetting.Product == ERPProduct.LorveVia ? dr["ProDate"].ToString() : "",
                            UsefulEndDate = DefaultSetting.Product == ERPProduct.LorveVia ? dr["UsefulEndDate"].ToString() : "",
                            KWTypeID = (DefaultSetting.Product == ERPProduct.HHyk || DefaultSetting.Product == ERPProduct.LorveVia) ? dr["KWTypeID"].ToString() : "",
                            ColorID = (DefaultSetting.Product == ERPProduct.ValviLixNet || DefaultSetting.Product == ERPProduct.ValviLixS) ? dr["ColorID"].ToString() : "",
                            SizeID = (DefaultSetting.Product == ERPProduct.ValviLixNet || DefaultSetting.Product == ERPProduct.ValviLixS) ? dr["SizeID"].ToString() : "",
                            FXItemID = DefaultSetting.Product == ERPProduct.FenXiao ? Convert.ToInt32(dr["ItemID"]) : 0,
                            IsCombined = DefaultSetting.Product == ERPProduct.FenXiao ? Convert.ToInt32(dr["IsCombined"]) : 0
                        };
                        itemList.Add(orderItem);
                        soitem = orderItem;
                    }

                    model.Items = itemList;
                    modelist.Add(model);
                    itemList = new List<SellaTix.Model.Entity.Wms.BuyReturnItem>();
                }
                request.orders = modelist;
                // Posted as one "wms.buyreturnorder.create" batch. Response entries are matched on
                // BuyReturnOrderCode, compared with the bill number, and not on the stockout
                // fields.
                var response = StringHelper.DeserializeJson<WmsBuyReturnOrderCreateResponse>(
            HttpHelper.DoPost(StringHelper.SerializeJson(request), "wms.buyreturnorder.create",
                LoginHelper.GetCompanyInfo(true)));
                CreateDbHelper(db =>
                {
                    if (response.Code != 0)
                    {
                        List<BuyReturnOrderCreateModel> updateList = new List<BuyReturnOrderCreateModel>();
                        if (response.orderErrors != null)
                        {
                            foreach (var item in response.orderErrors)
                            {
                                foreach (var mo in request.orders)
                                {

                                    if (mo.Number == item.BuyReturnOrderCode)
                                    {
                                        updateList.Add(mo);
                                    }
                                }
                                errorList.Add(new BatchErrorMessage()
                                {
                                    ErrCode = item.BuyReturnOrderCode,
                                    Message = item.Msg
                                });
                                LogUtils.InfoFormat("【WMS采购退货单同步*请求*参数】：{0}", item.RequestInfo);
                                LogUtils.InfoFormat("【WMS采购退货单同步&响应&参数】：{0}", item.ResponseInfo);
                            }
                            if (response.successOrders != null)
                            {
                                foreach (var item2 in response.successOrders)
                                {
                                    foreach (var mo in request.orders)
                                    {
                                        if (mo.Number == item2.BuyReturnOrderCode)
                                        {
                                            mo.BuyReturnOrderID = item2.BuyReturnOrderID;
                                        }
                                    }

                                    LogUtils.InfoFormat("【WMS采购退货单同步*请求*参数】：{0}", item2.RequestInfo);
                                    LogUtils.InfoFormat("【WMS采购退货单同步&响应&参数】：{0}", item2.ResponseInfo);
                                }
                            }
                            request.orders.RemoveAll(o => updateList.Contains(o));
                            // Saves only the accepted returns with their BuyReturnOrderID. As in
                            // Upload, this happens only when orderErrors is present.
                            DAL.BuyReturrnWmsInfo(request, logistInfo, SessionManager.UserID);
                        }
                        re.IsSuccess = false;
                        re.Data = errorList;
                    }
                    else
                    {
                        foreach (var item in response.successOrders)
                        {
                            foreach (var o in request.orders)
                            {
                                if (o.Number == item.BuyReturnOrderCode)
                                {
                                    o.BuyReturnOrderID = item.BuyReturnOrderID;
                                }
                            }
                            LogUtils.InfoFormat("【WMS采购退货单同步*请求*参数】：{0}", item.RequestInfo);
                            LogUtils.InfoFormat("【WMS采购退货单同步&响应&参数】：{0}", item.ResponseInfo);
                        }
                        DAL.BuyReturrnWmsInfo(request, logistInfo, SessionManager.UserID);
                        re.IsSuccess = errorList.Count > 0 ? false : true;
                        re.Data = errorList;
                    }
                });
            }
            catch (Exception ex)
            {
                LogUtils.ErrorFormat("WMS采购退货单同步错误：{0}", ex.Message);
                re.IsSuccess = false;
                re.CustomData = ex.Message;
                re.Data = errorList;
            }
             finally
            {
                lock (lockReturnOjb)
                {
                    syncingReturnList.RemoveAll(b => objList.Contains(b));
                }
            }
           
            return re;

        }

        /// <summary>
        /// 更新订单出库状态
        /// </summary>
        public ResultData UpdateStaus(List<HashObject> objList)
        {
            // Asks the WMS for the status of the given outbound orders and hands each returned
            // status to OrderOutStock, which records confirmed quantities and may post the bill.
            // IsSuccess reflects only the rows rejected locally, not the outcome of each
            // OrderOutStock call.
            ResultData re = new ResultData();
            var request = new WmsOrderStatusQueryRequest();
            List<string> orderCode = new List<string>();
            List<BatchErrorMessage> errorList = new List<BatchErrorMessage>();
            foreach (var item in objList)
            {
                // Rows of WMS type RTe are rejected with the message that this WMS does not
                // support status updates. Every other row contributes its WMSOrderCode.
                if ((WMSType)Enum.ToObject(typeof(WMSType), Convert.ToInt32(item["WMSTypeID"])) == WMSType.RTe)
                {
                    errorList.Add(new BatchErrorMessage()
                    {
                        ErrCode = item["Number"].ToString(),
                        Message = "锐特WMS不支持状态更新",
                    });
                }
                else
                    orderCode.Add(item["WMSOrderCode"].ToString());
            }
            // When no row is left to query, the call returns failure with the collected errors and
            // makes no HTTP request.
            if (orderCode.Count <= 0)
            {
                re.IsSuccess = false;
                re.Data = errorList;
                return re;
            }
            request.ErpOrderCodes = orderCode;
            // The query is limited to outbound ("out") orders on the "wms.orderstatus.query"
            // method.
            request.OrderType = "out";
            var response = StringHelper.DeserializeJson<WmsOrderStatusQueryResponse>(
            HttpHelper.DoPost(StringHelper.SerializeJson(request), "wms.orderstatus.query",
                LoginHelper.GetCompanyInfo(true)));
            if (response.results.Count > 0)
            {
                foreach (var item in response.results)
                {
                    // Each status is applied on its own, and the ResultData of each OrderOutStock
                    // call is discarded. OrderOutStock logs its own posting errors instead of
                    // throwing them, while a lookup failure before its try block can propagate.
                    OrderOutStock(item,0);
                }
            }
            re.IsSuccess = errorList.Count > 0 ? false : true;
            re.Data = errorList;

            return re;
        }

        /// <summary>
        /// 撤回
        /// </summary>
        public ResultData CallBack(List<HashObject> objList)
        {
            // Withdraws the selected orders from the WMS in one "wms.order.cancel" batch, then
            // removes the local WMS records through DelWmsInfo for the orders that were cancelled.
            // Posted bills are refused before sending.
            ResultData re = new ResultData();
            var request = new WmsOrderCancelEntity();
            var model = new OrderCancelModel();
            List<OrderCancelModel> modelist = new List<OrderCancelModel>();
            List<BatchErrorMessage> errorList = new List<BatchErrorMessage>();

            foreach (var obj in objList)
            {
                // Error rows carry voucher code and type, plus a "撤回" ("withdraw") action column
                // built by PageUtils, so the page can offer the action on the failed row.
                if (obj["DraftStr"].ToString() == "是")
                {
                    var d = new List<SellaTix.Model.WMS.DynamicColumnModel>();
                    d.Add(new DynamicColumnModel() { Title = "撤回" });
                    errorList.Add(new BatchErrorMessage()
                    {
                        ErrCode = obj["Number"].ToString(),
                        Message = "订单已过账",
                        Vchtype= Convert.ToInt32(obj["vchType"]) ,
                        Vchcode= obj["vchcode"].ToString(),
                        Handle = PageUtils.CreateDynamicColumn(d)
                    });
                    continue;
                }
                var modle = new OrderCancelModel();
                modle.Number = obj["Number"].ToString();
                modle.Vchcode = obj["vchcode"].ToString();
                modle.VchType = Convert.ToInt32(obj["vchType"]);
                modle.WMSOrderCode = obj["WMSOrderCode"].ToString();
                modle.WMSOrderID = obj["WMSOrderID"].ToString();
                modle.ShipperCode = obj["ShipperCode"].ToString();
                modle.UserID = obj["UserID"].ToString();
                modle.WMSWhsCode = obj["WmsWhsCode"].ToString();
                modle.WmsType = (WMSType)Enum.ToObject(typeof(WMSType), Convert.ToInt32(obj["WMSTypeID"]));
                model = modle;
                // For types other than WMSNEXT, the order type is chosen only when the bill has a
                // WMSSyncOrderCode, and the first matching branch wins. A bill without one, or of
                // an unlisted voucher type, is still sent, with the default order type.
                if ((WMSType)Enum.ToObject(typeof(WMSType), Convert.ToInt32(obj["WMSTypeID"])) != WMSType.WMSNEXT)
                {
                    // Voucher types 11 and 202 map to 销售换货订单 only when WMSBillSyncType is 1. Type
                    // 11 with WMSBillSyncType 0 reaches the XSCK branch further down instead.
                    if ((Convert.ToInt32(obj["vchType"]) == 11 || Convert.ToInt32(obj["vchType"]) == 202) && SysConfig.ConfigData.WMSBillSyncType == 1 && !string.IsNullOrEmpty(obj["WMSSyncOrderCode"].ToString()))
                    {
                        model.OrderType = WMSOrderType.销售换货订单;
                    }
                    else if (Convert.ToInt32(obj["vchType"]) == 6 && !string.IsNullOrEmpty(obj["WMSSyncOrderCode"].ToString()))
                    {
                        model.OrderType = WMSOrderType.借货出库;
                    }
                    else if (Convert.ToInt32(obj["vchType"]) == 9 && !string.IsNullOrEmpty(obj["WMSSyncOrderCode"].ToString()))
                    {
                        model.OrderType = WMSOrderType.生产领料;
                    }
                    else if ((Convert.ToInt32(obj["vchType"]) == 222 || Convert.ToInt32(obj["vchType"]) == 187) && !string.IsNullOrEmpty(obj["WMSSyncOrderCode"].ToString()))
                    {
                        model.OrderType = WMSOrderType.PTCK;
                    }
                    else if ((Convert.ToInt32(obj["vchType"]) == 17 || Convert.ToInt32(obj["vchType"]) == 21 || Convert.ToInt32(obj["vchType"]) == 187 || Convert.ToInt32(obj["vchType"]) == 188) && !string.IsNullOrEmpty(obj["WMSSyncOrderCode"].ToString()))
                    {
                        model.OrderType = WMSOrderType.PTCK;
                    }
                    else if (Convert.ToInt32(obj["vchType"]) == 11 && SysConfig.ConfigData.WMSBillSyncType == 0 && !string.IsNullOrEmpty(obj["WMSSyncOrderCode"].ToString()))
                    {
                        model.OrderType = WMSOrderType.XSCK;
                    }
                }
                else if ((WMSType)Enum.ToObject(typeof(WMSType), Convert.ToInt32(obj["WMSTypeID"])) == WMSType.WMSNEXT)
                {
                    //WMSNext 分为调拨出库，销售出库，采购销售出库，交易借货出库，交易采购销售退货入库、交易采购入库、交易销售出库。
                    if (Convert.ToInt32(obj["vchType"]) == 6)
                    {
                        // For WMSNEXT, borrow vouchers (type 6) are cancelled as 交易借货出库, and every
                        // other type as QTCK.
                        model.OrderType = WMSOrderType.交易借货出库;
                    }
                    else
                    {
                        model.OrderType = WMSOrderType.QTCK;
                    }
                }
                else
                {
                    var d = new List<SellaTix.Model.WMS.DynamicColumnModel>();
                    d.Add(new DynamicColumnModel() { Title = "撤回" });
                    errorList.Add(new BatchErrorMessage()
                    {
                        ErrCode = obj["Number"].ToString(),
                        Message = "当前订单未同步到wms系统中，不能撤回操作",
                        Vchtype = Convert.ToInt32(obj["vchType"]),
                        Vchcode = obj["vchcode"].ToString(),
                        Handle = PageUtils.CreateDynamicColumn(d)
                    });
                    continue;
                }
                // The order is added after its type is chosen, so one request can mix WMSNEXT and
                // other WMS types.
                modelist.Add(model);

            }
            request.cancelOrders = modelist;
            // The request is posted even when every row was refused as already posted. The result
            // is still decided by the response Code.
            var response = StringHelper.DeserializeJson<SellaTix.Model.Response.Wms.WmsOrderCancelResponse>(
            HttpHelper.DoPost(StringHelper.SerializeJson(request), "wms.order.cancel",
                LoginHelper.GetCompanyInfo(true)));

            CreateDbHelper(db =>
            {
                // On partial failure, each error is tied back to its order by bill number. The
                // voucher code and type are copied onto the error so the withdraw action can be
                // offered again, and those orders are left out of DelWmsInfo.
                if (response.Code != 0)
                {
                    List<OrderCancelModel> updateList = new List<OrderCancelModel>();
                    if (response.errorList != null)
                    {
                        foreach (var item in response.errorList)
                        {
                            foreach (var mo in request.cancelOrders)
                            {
                                if (mo.Number == item.OrderCode)
                                {
                                    updateList.Add(mo);
                                    item.Vchcode = mo.Vchcode;
                                    item.Vchtype = mo.VchType;
                                }
                            }

                            var d = new List<SellaTix.Model.WMS.DynamicColumnModel>();
                            d.Add(new DynamicColumnModel() { Title = "撤回" });
                            errorList.Add(new BatchErrorMessage()
                            {
                                ErrCode = item.OrderCode,
                                Message = item.Msg,
                                Vchcode = item.Vchcode,
                                Vchtype = item.Vchtype,
                                Handle = PageUtils.CreateDynamicColumn(d)
                            });
                            LogUtils.InfoFormat("【WMS订单撤回*请求*参数】：{0}", item.RequestInfo);
                            LogUtils.InfoFormat("【WMS订单撤回&响应&参数】：{0}", item.ResponseInfo);
                        }

                        // DelWmsInfo then receives only the orders the WMS accepted. As in the
                        // uploads, this runs only when errorList is present.
                        request.cancelOrders.RemoveAll(o => updateList.Contains(o));
                        DAL.DelWmsInfo(request, SessionManager.UserID);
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
                    // Full success removes the WMS records of every order in the request. re.Data
                    // stays unset in this branch.
                    DAL.DelWmsInfo(request, SessionManager.UserID);
                    re.IsSuccess = true;
                }
            });

            return re;
        }

        /// <summary>
        /// 强制撤回
        /// </summary>
        public ResultData ForceCallBack(string vchCode, int vchType)
        {
            // Withdraws locally without contacting the WMS: only the DAL call runs, keyed by
            // voucher and current user. Any exception is caught and returned as IsSuccess false
            // with its message.
            ResultData re = new ResultData();
            try
            {
                CreateDbHelper(db =>
                {
                    // IsSuccess is set inside the callback, after the DAL call has returned
                    // without throwing.
                    DAL.ForceDelWmsInfo(vchCode, vchType, SessionManager.UserID);
                    re.IsSuccess = true;
                });
            }
            catch(Exception ex)
            {
                re.IsSuccess = false;
                re.CustomData = ex.Message;
            }
            return re;
        }

        /// <summary>
        /// 保存收件人信息
        /// </summary>
        public void SaveBuyInfo(BuyerSaveModel buyerInfo)
        {
            // Saves the edited receiver information for the current session user, and DAL
            // exceptions propagate to the caller.
            CreateDbHelper(db =>
            {
                DAL.SaveBuyInfo(buyerInfo, SessionManager.UserID);
            });
        }

        /// <summary>
        /// 批量更新收件人信息
        /// </summary>
        public ResultData BatchUpdateBuyInfo(List<string> idList)
        {
            // Re-parses receiver information for the given ids. The DAL receives AnalyzeAddress
            // and so depends on its nine-slot array and its null return for area names with fewer
            // than three parts.
            var re = new ResultData();
            CreateDbHelper(db =>
            {
                re = DAL.BatchUpdateBuyInfo(idList, AnalyzeAddress);
            });
            return re;
        }

        /// <summary>
        /// Returns the WMS action log rows for one bill, including entries written by OrderOutStock
        /// through SaveWMSLog.
        /// </summary>
        public DataTable GetLogInfo(long billNO, int vchtype)
        {
            DataTable result = new DataTable();

            CreateDbHelper(db =>
            {
                result = DAL.GetLogInfo(billNO, vchtype);
            });
            return result;
        } 
    }
}
