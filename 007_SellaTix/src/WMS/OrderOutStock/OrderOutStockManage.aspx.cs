/*
 * Server side of the outbound order grid page. Initialize builds the page Context: layout sizes,
 * decimal digits, an order-type list that depends on the product, WMS owner accounts and
 * warehouses, default query filters and display flags. It throws when no accounts or warehouses
 * are found. Client web methods delegate to OrderOutStockBLL or DispatchFeedbackBLL. Upload first
 * sorts the selected bills into sales, purchase-return and delivery lists, then uploads each
 * non-empty list and merges all failures into one ResultData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.BLL.SysSet;
using SellaTix.BLL.TCBase;
using SellaTix.BLL.WMS;
using SellaTix.BLL.Wms.DispatchFeedback;
using SellaTix.BLL.Wms.OrderOutStock;
using SellaTix.Model.Base.Whs;
using SellaTix.Model.Enumeration;
using SellaTix.Model.ExpressPrint;
using SellaTix.Model.Model;
using SellaTix.Model.Response.BType;
using SellaTix.Model.TCBase;
using SellaTix.Model.WMS.Account;
using SellaTix.Model.WMS.OrderOutStock;
using SellaTix.Model.WMS.WhsConfig;
using SellaTix.PageBase;
using SellaTix.Utils;

namespace SellaTix.WMS.OrderOutStock
{
    public partial class OrderOutStockManage : GridPageParent<OrderOutStockQueryModel>
    {
        public override BusinessType GetBusinessType()
        {
            return BusinessType.OrderOutStockManage;
        }

        public override void Initialize()
        {
            base.Initialize();
            Context["DefaultWidth"] = Context.GetClientWidth(1000)+19;
            Context["DefaultHeight"] = Context.GetClientHeight(700);
            // Example: if GetClientHeight returns 1000, the grid height is 1000 / 2 - 140 = 360.
            // HalfDefaultWidth is half of the same width + 19 sum used for DefaultWidth.
            Context["GridHeight"] = (Context.GetClientHeight(1000) / 2) - 140;
            Context["HalfDefaultWidth"] = ((Context.GetClientWidth(1000) +19) / 2);

            Context["QtyDit"] = 4;//数量
            Context["PriceDit"] = 8;//单价
            Context["TotalDit"] = 2;//金额

            // Entries are "code=caption" pairs joined by commas. The checks below append entries
            // by product. A product equals one value, so at most one branch runs. Code 4 means a
            // different bill type for FenXiao than for ValviLixNet.
            var OrderTypeList = "0=全部,1=销售出库,2=调拨出库,3=采购退货";

            if (DefaultSetting.Product == ERPProduct.FenXiao)
            {
                OrderTypeList += ",4=分支机构调拨出库,5=分支机构调拨入库,6=其他出库,7=报损单";
            }
            if (DefaultSetting.Product == ERPProduct.ValviLixNet)
            {
                OrderTypeList += ",4=加盟商配货单,7=报损单";
            }
            if (DefaultSetting.Product == ERPProduct.ValviLixS ||
                DefaultSetting.Product == ERPProduct.OFFFOOD ||
                DefaultSetting.Product == ERPProduct.JMYun ||
                DefaultSetting.Product == ERPProduct.CaiMao ||
                DefaultSetting.Product == ERPProduct.CaiMaoNet ||
                DefaultSetting.Product == ERPProduct.ErpLite)
            {
                OrderTypeList += ",7=报损单";
            }
            Context["OrderTypeList"] = OrderTypeList;
            //获取配置信息--此处会取最前方的N个
            var accountItems = ConvertUtils.ListToHashObjectList(WmsAccount.GetWmsAccount(new WMSAccountGetEntity() { Page = 1, PageSize = 99 }).ToList());
            // An empty owner list aborts page loading with an exception rather than showing a grid
            // with no owner to choose.
            if (accountItems == null || accountItems.Count == 0)
            {
                throw new Exception("获取货主名称失败，请确认货主信息是否正确！");
            }
            Context["WMSAccountItems"] = accountItems;

            //获取WMS仓库--此处会取最前方的N个
            TCWhsModel pwhs = new TCWhsModel();
            var whs = ConvertUtils.ListToHashObjectList(new TCWhsBLL().QueryWhsConfig(pwhs, 1));
            // As with the owners, the page refuses to load without at least one WMS warehouse.
            if (whs == null || whs.Count == 0)
            {
                throw new Exception("获取WMS仓库失败，请确认WMS仓库信息设置是否正确！");
            }
            Context["WMSWhsItems"] = whs;

            IHashObject data = new HashObject();
            // The default query covers the last 30 days. It starts at 00:00:00 thirty days before
            // today and ends at 23:59:59 today, so both boundary days are fully included.
            var StartDate = DateTime.Now.AddDays(-30).ToString("yyyy-MM-dd");
            var EndDate = DateTime.Now.ToString("yyyy-MM-dd");
            data["StartDate"] = StartDate + " 00:00:00";
            data["EndDate"] = EndDate + " 23:59:59";
            data["OrderType"] = (int)OrderType.All;
            data["IsSyncWMS"] = 2;
            data["IsWMSOutStock"] = 2;//默认发送状态查询全部状态
            // IsPost 0 must stay paired with the unchecked checkbox class and the "0" tag below,
            // so the checkbox matches the filter value.
            data["IsPost"] = 0;
            Context["IsPostCSS"] = "CkbDivUnCheck";
            Context["IsPostTag"] = "0";
            Context["IsPostLabelCSS"] = "CkbDivLabelEnable";//单据编辑框样式，同步WMS不能编辑
            Context["data"] = data;

            // Only CaiMao, CaiMaoNet and ErpLite hide the SKU name. GetSKUCaption, called next,
            // may still set this to false for OFFFOOD, so the order of these two lines matters.
            Context["ShowSKUName"] = DefaultSetting.Product == ERPProduct.CaiMao
                                     || DefaultSetting.Product == ERPProduct.CaiMaoNet
                                     || DefaultSetting.Product == ERPProduct.ErpLite
                                     ? false
                                     : true;
            Context["SKUCaption"] = GetSKUCaption();

            Context["ShowOrgBType"] = DefaultSetting.Product == ERPProduct.ValviLixNet;
            Context["IsModify"] = false;
            Context["UpdateDispatch"] = DefaultSetting.Product == ERPProduct.FenXiao ||
                                        DefaultSetting.Product == ERPProduct.OFFFOOD ||
                                        DefaultSetting.Product == ERPProduct.JMYun;
        }

        /// <summary>
        /// Chooses the SKU column caption by product. OFFFOOD gets "口味" when CheckHHFood is true;
        /// otherwise it keeps the default caption and hides the SKU name in Context. FenXiao keeps
        /// "自由项", and every other product gets "颜色/尺码".
        /// </summary>
        private string GetSKUCaption()
        {
            string SKUCaption = "自由项";
            if (DefaultSetting.Product == ERPProduct.OFFFOOD)
            {
                var isHHFood = new OrderOutStockBLL().CheckHHFood();
                if (isHHFood)
                {
                    SKUCaption = "口味";
                }
                else
                {
                    Context["ShowSKUName"] = false;
                }
            }
            else if (DefaultSetting.Product == ERPProduct.FenXiao)
            {
                SKUCaption = "自由项";
            }
            else
            {
                SKUCaption = "颜色/尺码";
            }
            return SKUCaption;
        }

        [WebMethod]
        public IHashObject QueryDetail(long vchcode, int vchType, int draft, string kTypeID,string outOrderCode)
        {
            IHashObject data = new HashObject();
            var bll = new OrderOutStockBLL();
            data["Details"] = bll.QueryDetail(vchcode, vchType, draft, kTypeID);
            data["BuyInfo"] = bll.GetBuyInfo(vchcode, vchType);
            data["LogInfo"] = bll.GetLogInfo(vchcode, vchType);
            data["LogistInfo"] = bll.GetLogistInfo(vchcode);
            data["WMSDetails"] = bll.QueryWMSDetail(outOrderCode);
            return data;
        }

        [WebMethod]
        public ResultData Upload(List<HashObject> objList, LogistInfo logistInfo)
        {
            var topResult = new ResultData();
            var SalesResult=new ResultData();
            ResultData result = new ResultData();
            var deliveryResult = new ResultData();
            List<BatchErrorMessage> errMsgList = new List<BatchErrorMessage>();
            List<HashObject> salesList = new List<HashObject>();//销售订单
            List<HashObject> buyReturnList = new List<HashObject>();//采购退货
            List<HashObject> deliveryList = new List<HashObject>();
            // vchType 6 with WMSTypeID 6 goes only to the buy-return list, not to the sales list.
            foreach (var item in objList)
            {
                // WMSTypeID 3 with vchType 6 also goes only here, because both sales tests below
                // leave out vchType 6 when WMSTypeID is 3.
                if ((Convert.ToInt32(item["WMSTypeID"]) == 3 || Convert.ToInt32(item["WMSTypeID"]) == 6) && Convert.ToInt32(item["vchType"]) == 6)
                {
                    buyReturnList.Add(item);
                }
                // Sales for every WMSTypeID except 3. vchType 11 is included only when
                // WMSBillSyncType is 1, and vchType 6 only when WMSTypeID is not 6.
                if (Convert.ToInt32(item["WMSTypeID"]) != 3 && 
                    (Convert.ToInt32(item["vchType"]) == 17 || Convert.ToInt32(item["vchType"]) == 21
                    || (Convert.ToInt32(item["vchType"]) == 11 && SysConfig.ConfigData.WMSBillSyncType == 1)
                    || Convert.ToInt32(item["vchType"]) == 222
                    || (Convert.ToInt32(item["vchType"]) == 6 && Convert.ToInt32(item["WMSTypeID"]) != 6)
                    || Convert.ToInt32(item["vchType"]) == 187
                    || Convert.ToInt32(item["vchType"]) == 188
                    || Convert.ToInt32(item["vchType"]) == 202
                    || Convert.ToInt32(item["vchType"]) == 9))
                {
                    salesList.Add(item);
                }

                // vchType 11 bills go through the delivery upload instead of the sales upload only
                // when WMSBillSyncType is 0.
                if (Convert.ToInt32(item["WMSTypeID"]) != 3 && (Convert.ToInt32(item["vchType"]) == 11 && SysConfig.ConfigData.WMSBillSyncType == 0))
                {
                    deliveryList.Add(item);
                }
                // For WMSTypeID 3, vchType 11 counts as a sales bill whatever WMSBillSyncType is.
                if (Convert.ToInt32(item["WMSTypeID"]) == 3 &&
                    (Convert.ToInt32(item["vchType"]) == 17 || Convert.ToInt32(item["vchType"]) == 21
                    || Convert.ToInt32(item["vchType"]) == 11
                    || Convert.ToInt32(item["vchType"]) == 222
                    || Convert.ToInt32(item["vchType"]) == 187
                    || Convert.ToInt32(item["vchType"]) == 188
                    || Convert.ToInt32(item["vchType"]) == 202
                    || Convert.ToInt32(item["vchType"]) == 9))
                {
                    salesList.Add(item);
                }
            }
            if (salesList.Count != 0)
            {
                // Each upload runs only for a non-empty list. A skipped list keeps its freshly
                // constructed ResultData, which is why the failure test above also checks each
                // list's count.
                SalesResult = new OrderOutStockBLL().Upload(salesList, logistInfo);
            }
            if (buyReturnList.Count != 0)
            {
                result = new OrderOutStockBLL().UploadBuyReturn(buyReturnList, logistInfo);
            }
            if (deliveryList.Count != 0)
            {
                deliveryResult = new OrderOutStockBLL().UploadDelivery(deliveryList, logistInfo);
            }
            // Failures from all three uploads are merged into one list; a failure with null
            // Data adds nothing to the list but still makes the overall result fail.
            bool uploadFailed = (salesList.Count != 0 && !SalesResult.IsSuccess)
                || (buyReturnList.Count != 0 && !result.IsSuccess)
                || (deliveryList.Count != 0 && !deliveryResult.IsSuccess);
            if (!SalesResult.IsSuccess && SalesResult.Data!=null)
            {
                // A failed upload's Data is cast to a list of BatchErrorMessage, so the BLL upload
                // methods must put that type there when they fail.
                errMsgList.AddRange((List<BatchErrorMessage>)SalesResult.Data);
            }
            if (!result.IsSuccess && result.Data != null)
            {
                errMsgList.AddRange((List<BatchErrorMessage>)result.Data);
            }
            if (!deliveryResult.IsSuccess && deliveryResult.Data != null)
            {
                errMsgList.AddRange((List<BatchErrorMessage>)deliveryResult.Data);
            }
            // Success needs both no collected errors and no failed upload. On failure Data holds
            // the merged list, which can be empty.
            if (errMsgList.Count > 0 || uploadFailed)
            {
                topResult.IsSuccess = false;
                topResult.Data = errMsgList;
            }
            else
            {
                topResult.IsSuccess = true;
            }
            return topResult;
        }

        [WebMethod]
        public ResultData CallBack(List<HashObject> objList)
        {
            OrderOutStockBLL bll = new OrderOutStockBLL();
            return bll.CallBack(objList);
        }
        [WebMethod]
        public ResultData ForceCallBack(string vchCode,int vchType)
        {
            OrderOutStockBLL bll = new OrderOutStockBLL();
            return bll.ForceCallBack(vchCode,vchType);
        }

        [WebMethod]
        public ResultData UpdateStaus(List<HashObject> objList)
        {
            OrderOutStockBLL bll = new OrderOutStockBLL();
            return bll.UpdateStaus(objList);
        }
        [WebMethod]
        public ResultData UpdateDispatch(List<HashObject> objList)
        {
          // Dispatch updates go to DispatchFeedbackBLL rather than OrderOutStockBLL.
          return  new DispatchFeedbackBLL().UpdateDispatch(objList);
        }

        [WebMethod]
        public ResultData SaveBuyInfo(BuyerSaveModel buyerInfo)
        {
            // Success is set before saving, so the client sees success whenever SaveBuyInfo
            // returns without throwing. Its outcome is not otherwise checked.
            ResultData result = new ResultData();
            result.IsSuccess = true;
            new OrderOutStockBLL().SaveBuyInfo(buyerInfo);
            return result;
        }

        [WebMethod]
        public ResultData BatchUpdateBuyInfo(List<string> idList)
        {
            return new OrderOutStockBLL().BatchUpdateBuyInfo(idList);
        }
    }
}
