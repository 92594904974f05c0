/*
 * Runs the inbound-order management page for WMS. Initialize sets layout sizes, decimal places, a
 * product-specific order-type list, the WMS account and warehouse lists, and the default filters.
 * GetQueryParams adds the AftWMSFree setting to every grid query. The web methods route the
 * selected orders to OrderInStockBLL: Upload splits them between the inbound upload and the return
 * upload, CallBack splits prescription orders from the rest, and the remaining methods pass
 * straight through. Upload reads the same AftWMSFree setting, so the grid filter and the upload
 * routing follow one configuration value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.BLL.SysSet;
using SellaTix.BLL.WMS;
using SellaTix.BLL.Wms.OrderInStock;
using SellaTix.BLL.Wms.OrderOutStock;
using SellaTix.Model.Base.Goods;
using SellaTix.Model.Base.Whs;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Enumeration.WMS;
using SellaTix.Model.Model;
using SellaTix.Model.WMS.BTypeUpload;
using SellaTix.Model.WMS.OrderInStock;
using SellaTix.Model.WMS.WhsConfig;
using SellaTix.PageBase;
using SellaTix.Utils;

namespace SellaTix.WMS.OrderInStock
{
    [NeedLogin]
    public class OrderInStockManage : GridPageParent<OrderInStockQueryModel>
    {
        public override BusinessType GetBusinessType()
        {
            return BusinessType.OrderInStockManage;
        }

        public override OrderInStockQueryModel GetQueryParams()
        {
            OrderInStockQueryModel queryParams = base.GetQueryParams();
            // The configured AftWMSFree value is copied onto each query model built for the grid.
            queryParams.AftWMSFree = SysConfig.ConfigData.AftWMSFree;
            return queryParams;
        }
        public override void Initialize()
        {
            base.Initialize();
            Context["DefaultWidth"] = Context.GetClientWidth(1000) + 19;
            Context["DefaultHeight"] = Context.GetClientHeight(700);
            // The grid takes half the client height less 140; for example, if the client height is
            // 1000, the grid gets 1000/2-140=360.
            Context["GridHeight"] = Context.GetClientHeight(1000) / 2 - 140;
            Context["HalfDefaultWidth"] = ((Context.GetClientWidth(1000) + 19) / 2);
            Context["QtyDit"] = 4;
            Context["PriceDit"] = 8;
            Context["TotalDit"] = 2;

            // Entries are code=label pairs separated by commas. Each product check below replaces
            // the whole list, so a product that matches none of them keeps these four entries.
            string orderTypeList = "0=全部,1=采购入库,2=调拨入库,3=销售退货";

            if (DefaultSetting.Product == ERPProduct.FenXiao)
            {
                orderTypeList = "0=全部,1=采购入库,2=调拨入库,3=销售退货,4=分支机构调拨出库,5=分支机构调拨入库,6=其他入库,7=报溢单";
            }
            if (DefaultSetting.Product == ERPProduct.ValviLixNet)
            {
                orderTypeList = "0=全部,1=采购入库,2=调拨入库,3=销售退货,4=加盟商退货单,7=报溢单";
            }
            if (DefaultSetting.Product == ERPProduct.ValviLixS || DefaultSetting.Product == ERPProduct.金蝶 || DefaultSetting.Product == ERPProduct.厨华 || DefaultSetting.Product == ERPProduct.CaiMao || DefaultSetting.Product == ERPProduct.CaiMaoNet || DefaultSetting.Product == ERPProduct.QianFang )
            {
                orderTypeList = "0=全部,1=采购入库,2=调拨入库,3=销售退货,7=报溢单";
            }
            Context["OrderTypeList"] = orderTypeList;

            //wms货主
            IHashObjectList accountInfo = ConvertUtils.ListToHashObjectList(BLL.WMS.WmsAccount.GetWmsAccount(new Model.WMS.Account.WMSAccountGetEntity() { Page = 1, PageSize = 99 }).ToList());
            // Initialize throws rather than show an empty account selector, so the page cannot
            // open without at least one account.
            if (accountInfo == null || accountInfo.Count == 0)
            {
                throw new Exception("获取货主名称失败，请确认货主信息是否正确！");
            }
            Context["WMSAccountItems"] = accountInfo;

            //wms仓库
            IHashObjectList whsInfo = ConvertUtils.ListToHashObjectList(new BLL.TCBase.TCWhsBLL().QueryWhsConfig(new Model.TCBase.TCWhsModel(), 1));
            // The same holds for warehouses: the warehouse query must return at least one WMS
            // warehouse, or Initialize throws.
            if (whsInfo == null || whsInfo.Count == 0)
            {
                throw new Exception("获取WMS仓库失败，请确认WMS仓库信息设置是否正确！");
            }
            Context["WMSWhsItems"] = whsInfo;

            IHashObject data = new HashObject();
            // The default range covers 30 full days back to today: run on day D, it starts at
            // 00:00:00 on D minus 30 and ends at 23:59:59 on D.
            data["StartDate"] = DateTime.Now.AddDays(-30).ToString("yyyy-MM-dd") + " 00:00:00";
            data["EndDate"] = DateTime.Now.ToString("yyyy-MM-dd") + " 23:59:59";
            data["OrderType"] = 0;
            data["IsSyncWMS"] = 2;//2代表全部
            data["IsWMSInStock"] = 2;//2代表全部

            data["IsWMSOutStock"] = 2;//2代表全部
            data["IsPost"] = 0;// 默认不勾选
            Context["IsPostCSS"] = "CkbDivUnCheck";
            Context["IsPostTag"] = "0";
            Context["IsPostLabelCSS"] = "CkbDivLabelEnable";
            Context["data"] = data;
            // ShowSKUName must be set before GetSKUCaption runs, because that method may overwrite
            // it with false for 金蝶 when CheckHHFood returns false.
            Context["ShowSKUName"] = DefaultSetting.Product == ERPProduct.CaiMao || DefaultSetting.Product == ERPProduct.CaiMaoNet || DefaultSetting.Product == ERPProduct.QianFang  ? true : false;
            Context["SKUCaption"] = this.GetSKUCaption();
        }

        /// <summary>
        /// Chooses the SKU column caption by product. 金蝶 gets 口味 when CheckHHFood is true;
        /// otherwise it keeps 自由项 and the column is hidden. FenXiao gets 自由项, and every other
        /// product gets 颜色/尺码.
        /// </summary>
        private string GetSKUCaption()
        {
            string caption = "自由项";
            if (DefaultSetting.Product == ERPProduct.金蝶)
            {
                bool isHHFood = new OrderOutStockBLL().CheckHHFood();
                if (isHHFood)
                {
                    caption = "口味";
                }
                else
                {
                    Context["ShowSKUName"] = false;
                }
            }
            else if (DefaultSetting.Product == ERPProduct.FenXiao)
            {
                caption = "自由项";
            }
            else
            {
                caption = "颜色/尺码";
            }
            return caption;
        }

        /// <summary>
        /// Gathers the order's detail lines, its log entries and the WMS detail for inOrderCode
        /// into one response, under the keys Details, LogInfo and WMSDetails.
        /// </summary>
        [WebMethod]
        public IHashObject QueryDetail(long vchcode, int vchType, int draft, string kTypeID, string inOrderCode)
        {
            IHashObject result = new HashObject();
            var bll = new OrderInStockBLL();

            result["Details"] = bll.QueryDetail(vchcode, vchType, draft, kTypeID);
            result["LogInfo"] = bll.GetLogInfo(vchcode, vchType);
            result["WMSDetails"] = bll.QueryWMSDetail(inOrderCode);

            return result;
        }

        [WebMethod]
        public ResultData Upload(List<HashObject> objList)
        {
            ResultData result = new ResultData();
            ResultData storeData = new ResultData();
            ResultData returnData = new ResultData();
            List<BatchErrorMessage> Messages = new List<BatchErrorMessage>();
            List<HashObject> storeObjList = new List<HashObject>();
            List<HashObject> returnObjList = new List<HashObject>();
            // An order goes to the inbound upload when its vchType is one of the listed codes,
            // when it is a prescription order, or when it has no WMSOutOrderID and AftWMSFree is
            // 1. Everything else goes to the return upload; for example, an order with an unlisted
            // vchType, an empty WMSOutOrderID and AftWMSFree 0 is sent as a return.
            foreach (var item in objList)
            {
                if (Convert.ToInt32(item["vchType"]) == 17 || Convert.ToInt32(item["vchType"]) == 21 || Convert.ToInt32(item["vchType"]) == 34 ||
                 Convert.ToInt32(item["vchType"]) == 234 || Convert.ToInt32(item["vchType"]) == 187 || Convert.ToInt32(item["vchType"]) == 188 ||
                 Convert.ToInt32(item["vchType"]) == 18 || Convert.ToInt32(item["vchType"]) == 201 || Convert.ToInt32(item["vchType"]) == 14)
                {
                    storeObjList.Add(item);
                }
                else
                {
                    if ((WMSType)Enum.ToObject(typeof(WMSType), Convert.ToInt32(item["WMSTypeID"])) == WMSType.WMS是处方单)//处方单作为入库
                    {
                        storeObjList.Add(item);
                    }
                    else
                    {
                        if (item["WMSOutOrderID"].ToString() == "" && SysConfig.ConfigData.AftWMSFree == 1)
                        {
                            storeObjList.Add(item);
                        }
                        else
                        {
                            returnObjList.Add(item);
                        }
                    }
                }
            }
            // An empty group is skipped and its ResultData keeps its default, which the success
            // check below ignores by testing the list counts.
            if (storeObjList.Count != 0)
            {
                storeData = new OrderInStockBLL().Upload(storeObjList);
            }
            if (returnObjList.Count != 0)
            {
                returnData = new OrderInStockBLL().UploadReturn(returnObjList);
            }
            // A failed batch is expected to carry a List<BatchErrorMessage> in Data, and its
            // messages are merged so the caller sees both groups' errors together.
            if (!storeData.IsSuccess && storeData.Data != null)
            {
                Messages.AddRange((List<BatchErrorMessage>)storeData.Data);
            }
            if (!returnData.IsSuccess && returnData.Data != null)
            {
                Messages.AddRange((List<BatchErrorMessage>)returnData.Data);
            }
            // The call fails when some error message was collected or an upload failed, even
            // one that carries null Data.
            if (Messages.Count > 0 || (storeObjList.Count != 0 && !storeData.IsSuccess) || (returnObjList.Count != 0 && !returnData.IsSuccess))
            {
                result.IsSuccess = false;
                result.Data = Messages;
            }
            else
            {
                result.IsSuccess = true;
            }
            return result;
        }

        [WebMethod]
        public ResultData CallBack(List<HashObject> objList)
        {
            List<HashObject> storeObjList = new List<HashObject>();
            List<HashObject> otherObjList = new List<HashObject>();
            foreach (var item in objList)
            {
                // Prescription orders go to CallBack4RTWms, and the rest of the selection goes
                // to CallBack in the same call.
                if ((WMSType)Enum.ToObject(typeof(WMSType), Convert.ToInt32(item["WMSTypeID"])) == WMSType.WMS是处方单)//处方单作为入库
                {
                    storeObjList.Add(item);
                }
                else
                {
                    otherObjList.Add(item);
                }
            }
            if (storeObjList.Count != 0)
            {
                ResultData storeData = new OrderInStockBLL().CallBack4RTWms(storeObjList);
                // When every order is a prescription order, the CallBack4RTWms result is returned
                // unchanged.
                if (otherObjList.Count == 0)
                {
                    return storeData;
                }
                ResultData otherData = new OrderInStockBLL().CallBack(otherObjList);
                // If the prescription call succeeded, the other group's result decides the answer,
                // including its errors.
                if (storeData.IsSuccess)
                {
                    return otherData;
                }
                // When both calls fail and both carry error lists, the other group's errors are
                // appended to the prescription list; for example, 2 and 1 messages give 3. In
                // every other case the prescription result is returned alone.
                if (!otherData.IsSuccess && storeData.Data is List<BatchErrorMessage> && otherData.Data is List<BatchErrorMessage>)
                {
                    ((List<BatchErrorMessage>)storeData.Data).AddRange((List<BatchErrorMessage>)otherData.Data);
                }
                return storeData;
            }
            else
            {
                // Without prescription orders, the whole selection goes to CallBack in one call.
                return new OrderInStockBLL().CallBack(objList);
            }
        }

        /// <summary>
        /// Passes the code and type straight to ForceCallBack and returns its result.
        /// </summary>
        [WebMethod]
        public ResultData ForceCallBack(string vchCode, int vchType)
        {
            return new OrderInStockBLL().ForceCallBack(vchCode, vchType);
        }

        /// <summary>
        /// Hands the whole selection to UpdateStaus unchanged.
        /// </summary>
        [WebMethod]
        public ResultData UpdateStaus(List<HashObject> objList)
        {
            return new OrderInStockBLL().UpdateStaus(objList);
        }
    }
}
