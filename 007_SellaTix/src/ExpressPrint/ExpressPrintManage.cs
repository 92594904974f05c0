/*
 * Serves the logistics printing screen. Initialize fills the page context with layout sizes, a
 * default 30-day query window and product-dependent flags. Most web methods build a fresh
 * ExpressPrintManageBLL per call and return its result, while QueryDetail and GetPackageInfo wrap
 * lookups in a keyed HashObject. GetQQDLogisticsUrl instead builds a signed login link from the
 * company's app key and secret and the current user.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using Carpa.Web;
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.BLL.ExpressPrint;
using SellaTix.BLL.Express.Third.ShowApi;
using SellaTix.BLL.SysSet;
using SellaTix.DAL;
using SellaTix.Model.Enumeration;
using SellaTix.PageBase;
using SellaTix.Model.ExpressPrint;
using SellaTix.Utils;
using SellaTix.Model.Model;
using SellaTix.BLL;
using SellaTix.Model;

namespace SellaTix.ExpressPrint
{
    /// <summary>
    /// 物流管理
    /// </summary>
    public class ExpressPrintManage : ReportPageParent<ExpressPrintManageQueryModel>
    {
        public override BusinessType GetBusinessType()
        {
            return BusinessType.ExpressPrintManage;
        }

        protected override void GetLimit()
        {
            base.GetLimit();
            Dictionary<JurID, bool> limitDic = LimitBLL.GetLimits(MenuID.OfflinePrint);
        }

        public override void Initialize()
        {
            base.Initialize();
            Context["DefaultWidth"] = Context.GetClientWidth(1000) + 19;
            Context["DefaultHeight"] = Context.GetClientHeight(700);
            // Integer division: if GetClientHeight(1000) yields 900, the grid gets 900 / 2 - 140 =
            // 310.
            Context["GridHeight"] = (Context.GetClientHeight(1000) / 2) - 140;
            // QtyDit, PriceDit and TotalDit are fixed at 4, 8 and 2 regardless of product.
            Context["QtyDit"] = 4;
            Context["PriceDit"] = 8;
            Context["TotalDit"] = 2;

            IHashObject dt = new HashObject();
            // The default window runs from midnight 30 days back to 23:59:59 today, built as date
            // strings with the times appended.
            string sDate = DateTime.Now.AddDays(-30).ToString("yyyy-MM-dd");
            string eDate = DateTime.Now.ToString("yyyy-MM-dd");
            dt["StartDate"] = sDate + " 00:00:00";
            dt["EndDate"] = eDate + " 23:59:59";
            dt["OrderType"] = 0;

            // Entries are value=text pairs separated by commas; OrderType 0 in the default query
            // selects the first one.
            string OrderTypeList = "0=销售订单,1=销售单草稿,2=销售单已过账";
            Context["OrderTypeList"] = OrderTypeList;

            Context["CNPrintSetUrl"] = new ExpressPrintManageBLL().GetCNPrintSetUrl();

            // 是否显示销售组织
            Context["ShowOrgBType"] = false;
            Context["data"] = dt;
            // Title switches on CombineQqd being 1; Comment and IsRed are exact opposites, with
            // Comment true for the EShop and J7EShop products and IsRed true for all others.
            Context["Title"] = (SysConfig.ConfigData.CombineQqd == 1 ? "线下物流打印" : "打印物流单");
            Context["Comment"] = (DefaultSetting.Product == ERPProduct.EShop || DefaultSetting.Product == ERPProduct.J7EShop ? true : false);
            Context["AssUnitQty"] = (DefaultSetting.Product == ERPProduct.LorveVia || DefaultSetting.Product == ERPProduct.D9Camel ? true : false);
            Context["IsRed"] = (DefaultSetting.Product == ERPProduct.EShop || DefaultSetting.Product == ERPProduct.J7EShop ? false : true);
        }

        /// <summary>
        /// 查询表体数据
        /// </summary>
        /// <param name="vchcode">销售菜单订单单据的FnumberNo或者线下打印物流的FBillNo或者快递单号</param>
        /// <param name="vchType">2:销售单据 7001:线下物流打印 7002:快递物流打印</param>
        /// <param name="draft">是否草稿单</param>
        /// <param name="kTypeID">发货仓库订单状态打印物流单，用于校验可发数</param>
        /// <returns></returns>
        [WebMethod]
        public IHashObject QueryDetail(long billNO, string vchcode, int vchType, int draft, string kTypeID)
        {
            // Details are queried by vchcode, vchType, draft and kTypeID, while the buyer,
            // logistics and package parts are each looked up by billNO alone.
            IHashObject result = new HashObject();
            ExpressPrintManageBLL bll = new ExpressPrintManageBLL();
            result["Details"] = bll.QueryDetail(vchcode, vchType, draft, kTypeID);
            result["BuyInfo"] = bll.GetBuyInfo(billNO);
            result["LogistInfo"] = bll.GetLogInfo(billNO);
            result["PackageInfo"] = bll.GetPackageInfo(billNO);
            return result;
        }
        /// <summary>
        /// 拼接钱打单物流url
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string GetQQDLogisticsUrl() {
            CompanyInfo company = LoginHelper.GetCompanyInfo(true);
            string timeStamp = StringHelper.FormatDateTime(DateTime.Now);
            LoginUser loginUser = SessionManager.GetLoginUser(false);
            IHashObject signData = new HashObject();
            // Admin users always sign in with the fixed code admin; others use their own user
            // code.
            var code = loginUser.IsAdmin ? "admin" : loginUser.UserCode;
            signData["timestamp"] = timeStamp;
            signData["code"] = code;
            signData["app_key"] = company.AppKey;
            signData["v"] = "1.0";
            // 待签名字符串
            string sign = CryptoUtils.CreateSign(signData, company.AppSecret, null);
            // isofflineprint is always 1, and v is repeated as the literal 1.0 to match the signed
            // value.
            var url = string.Format("{0}/ERPLogin.gspx?timestamp={1}&code={2}&app_key={3}&v=1.0&sign={4}&isofflineprint={5}", HttpHelper.qqdUrl, HttpUtility.UrlEncode(timeStamp), HttpUtility.UrlEncode(CryptoUtils.RSADefualtEncrypt(code, Encoding.UTF8)), company.AppKey, sign, 1);
            return url;
        }

        [WebMethod]
        public ResultData ContinueModifyLogisticInfo(List<PrintError> listError, ModifyLogisticParam param)
        {
            return new ExpressPrintManageBLL().ContinueModifyLogisticInfo(listError, param);
        }

        [WebMethod]
        public ResultData GetPrintData(List<long> listBillNo, bool isConfirm, ExpressParam param)
        {
            return new ExpressPrintManageBLL().GetPrintData(listBillNo, isConfirm, param);
        }

        [WebMethod]
        public ResultData UpdatePrintInfo(PrintList printData)
        {
            return new ExpressPrintManageBLL().UpdatePrintInfo(printData);
        }

        [WebMethod]
        public bool CheckLogisticsStt(int logistBTypeID)
        { 
            return new ExpressPrintManageBLL().CheckLogisticsStt(logistBTypeID);
        }

        [WebMethod]
        public ResultData ModifyLogisticInfo(ModifyLogisticParam param)
        {
            return new ExpressPrintManageBLL().ModifyLogisticInfo(param);
        }

        [WebMethod]
        public ResultData SaveBuyInfo(BuyerSaveModel buyerInfo)
        {
            // UpdateLogisticsNo takes a list, so the single BillNO is wrapped in a one-element
            // list.
            var billNos = new List<long>();
            billNos.Add(buyerInfo.BillNO);
            var result = new ExpressPrintManageBLL().UpdateLogisticsNo(billNos, buyerInfo); //修改线下物流打印的物流单基本信息
            // Runs whatever the first call returned; its own result is discarded, and the caller
            // only sees the logistics update result.
            new ExpressPrintManageBLL().SaveBuyInfo(buyerInfo);  //修改订单的买家联系信息
            return result;
        }

        [WebMethod]
        public ResultData GetPrintStatus(List<long> listBillNo)
        {
            return new ExpressPrintManageBLL().GetPrintStatus(listBillNo);
        }

        [WebMethod]
        public LogisticsModel GetLogisticsInfo(List<long> billNos)
        {
            return new ExpressPrintManageBLL().GetLogisticsInfo(billNos);
        }

        [WebMethod]
        public ResultData GetLogisticsNo(ExpressParam param)
        {
            return new ExpressPrintManageBLL().GetLogisticsNo(param);
        }

        [WebMethod]
        public ResultData GetLogisticsTrackingData(IHashObject obj)
        {
            // A null code value is passed on as null rather than throwing.
            return ShowApiExpressBLL.Instance.Tracking(obj["LogistBillCode"]?.ToString(), obj["LogistBTypeCode"]?.ToString());
        }

        [WebMethod]
        public ResultData BatchUpdateBuyInfo(List<long> idList)
        {
            return new ExpressPrintManageBLL().BatchUpdateBuyInfo(idList);
        }

        [WebMethod]
        public ResultData CancelLogistics(ExpressPackage model)
        {
            return new ExpressPrintManageBLL().CancelLogistics(model);
        }

        [WebMethod]
        public IHashObject GetPackageInfo(long BillNO)
        {
            // Uses the same PackageInfo key as QueryDetail, so both responses carry package data
            // under one name.
            IHashObject result = new HashObject();
            ExpressPrintManageBLL bll = new ExpressPrintManageBLL();
            result["PackageInfo"] = bll.GetPackageInfo(BillNO);
            return result;
        }

        /// <summary>
        /// Matches the menu used for the limit lookup in GetLimit.
        /// </summary>
        protected override MenuID GetMenuID()
        {
            return MenuID.OfflinePrint;
        }
    }
}
