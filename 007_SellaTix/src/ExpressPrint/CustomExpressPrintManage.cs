/*
 * Serves the report page for printing logistics slips on orders. Initialize fills the page Context
 * with layout sizes, fixed digit counts, a default 30-day date range and flags that depend on the
 * ERP product, and GetLimit adds two permission flags. The web methods are thin entry points
 * called from the client. Most of them create a new CustomExpressPrintManageBLL for each call and
 * pass their arguments straight through, so no state is kept on the page between calls. A few do
 * their own work: QueryDetail and GetPackageInfo bundle BLL reads into a hash, SaveBuyInfo runs
 * two BLL updates in order, GetQQDLogisticsUrl builds a signed login URL, and tracking goes
 * through ShowApiExpressBLL instead.
 */
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.Model.Enumeration;
using System;
using System.Collections.Generic;
using SellaTix.Model.Model;
using SellaTix.Model.ExpressPrint;
using SellaTix.BLL;
using SellaTix.BLL.ExpressPrint;
using SellaTix.BLL.SysSet;
using SellaTix.PageBase;
using SellaTix.Utils;
using System.Web;
using SellaTix.Model;
using SellaTix.BLL.Express.Third.ShowApi;

namespace SellaTix.ExpressPrint
{
    /// <summary>
    /// 订单物流打印
    /// </summary>
    public class CustomExpressPrintManage : ReportPageParent<CustomExpressPrintManageQueryModel>
    {
        public override BusinessType GetBusinessType()
        {
            return BusinessType.CustomExpressPrintManage;
        }

        /// <summary>
        /// The base limits are loaded first, then two permission results are added to Context. The
        /// key Print_CustomSender holds the result for JurID.Print_Set, not a permission with a
        /// matching name.
        /// </summary>
        protected override void GetLimit()
        {
            base.GetLimit();
            Context["Print_CustomSender"] = LimitBLL.GetLimit(JurID.Print_Set);
            Context["Print_LogistModify"] = LimitBLL.GetLimit(JurID.Print_LogistModify);

        }

        public override void Initialize()
        {
            base.Initialize();

            // The default width is 19 more than what GetClientWidth returns for 1000. The grid
            // height is half of GetClientHeight(1000) minus 140; for example, a return value of
            // 900 gives 450 - 140 = 310.
            Context["DefaultWidth"] = Context.GetClientWidth(1000) + 19;
            Context["DefaultHeight"] = Context.GetClientHeight(700);
            Context["GridHeight"] = (Context.GetClientHeight(1000) / 2 - 140);
            Context["QtyDit"] = 4;
            Context["PriceDit"] = 8;
            Context["TotalDit"] = 2;

            IHashObject data = new HashObject();
            // The default window is built as strings from server local time: the start is 30 days
            // back at 00:00:00 and the end is today at 23:59:59, so it covers 31 calendar days
            // including today.
            String startDate = DateTime.Now.AddDays(-30).ToString("yyyy-MM-dd");
            String endDate = DateTime.Now.ToString("yyyy-MM-dd");
            data["StartDate"] = startDate + " 00:00:00";
            data["EndDate"] = endDate + " 23:59:59";
            // OrderType 0 selects the first entry of OrderTypeList below.
            data["OrderType"] = 0;

            // The list is a comma-separated string of code=label pairs. The codes are 0 for sales
            // orders, 1 for draft sales bills and 2 for posted sales bills.
            String OrderTypeList = "0=销售订单,1=销售单草稿,2=销售单已过账";
            Context["OrderTypeList"] = OrderTypeList;
            Context["CNPrintSetUrl"] = new CustomExpressPrintManageBLL().GetCNPrintSetUrl();
            //物流打印界面的顶部面板布局中去掉分支机构字段
            Context["ShowOrgBType"] = false;
            Context["data"] = data;
            // The title changes only when CombineQqd equals 1. Comment is true only for Kis and
            // Kis7, and AssUnitQty on the next statement is true only for C5 and K3Cloud.
            Context["Title"] = SysConfig.ConfigData.CombineQqd == 1 ? "自定义物流打印" : "打印物流单";
            Context["Comment"] = (DefaultSetting.Product == ERPProduct.Kis || DefaultSetting.Product == ERPProduct.Kis7 ? true : false);

            Context["AssUnitQty"] = DefaultSetting.Product == ERPProduct.C5 || DefaultSetting.Product == ERPProduct.K3Cloud ? true : false;
        }

        [WebMethod()]
        public IHashObject QueryDetail(long billNO)
        {
            // Three separate BLL reads for the same bill are returned under the keys BuyInfo,
            // LogistInfo and PackageInfo. They are not grouped into one call.
            IHashObject data = new HashObject();
            CustomExpressPrintManageBLL bll = new CustomExpressPrintManageBLL();
            data["BuyInfo"] = bll.GetBuyInfo(billNO);
            data["LogistInfo"] = bll.GetLogInfo(billNO);
            data["PackageInfo"] = bll.GetPackageInfo(billNO);
            return data;
        }

        [WebMethod()]
        public string GetQQDLogisticsUrl()
        {
            // The signed parameters are timestamp, code, app_key and v=1.0, signed with the
            // company AppSecret. An admin user signs as "admin" instead of their user code.
            CompanyInfo company = LoginHelper.GetCompanyInfo(true);
            string timestamp = StringHelper.FormatDateTime(DateTime.Now);
            LoginUser user = SessionManager.GetLoginUser(false);
            string usercoe = user.IsAdmin ? "admin" : user.UserCode;
            IHashObject signParms = new HashObject();
            signParms["timestamp"] = timestamp;
            signParms["code"] = usercoe;
            signParms["app_key"] = company.AppKey;
            signParms["v"] = "1.0";
            string sign = CryptoUtils.CreateSign(signParms, company.AppSecret);
            // In the URL, code carries the RSA-encrypted and URL-encoded user code, while the sign
            // was computed over the plain code. app_key and sign are inserted as they are, and
            // isofflineprint is always 1.
            string qqdUrl = string.Format("{0}/ERPLogin.gspx?timestamp={1}&code={2}&app_key={3}&v=1.0&sign={4}&isofflineprint={5}",
                HttpHelper.qqdUrl, HttpUtility.UrlEncode(timestamp), HttpUtility.UrlEncode(CryptoUtils.RSADefualtEncrypt(usercoe)), company.AppKey, sign, 1);

            return qqdUrl;
        }

        [WebMethod()]
        public ResultData ContinueModifyLogisticInfo(List<PrintError> listError, ModifyLogisticParam param)
        {
            // The list of earlier print errors is passed to the BLL together with the modify
            // parameters, and the BLL result is returned unchanged.
            CustomExpressPrintManageBLL bll = new CustomExpressPrintManageBLL();
            return bll.ContinueModifyLogisticInfo(listError, param);
        }

        /// <summary>
        /// 获取打印数据
        /// </summary>
        /// <param name="listBillNo"></param>
        /// <param name="isConfirm"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod()]
        public ResultData GetPrintData(List<long> listBillNo, bool isConfirm, ExpressParam param)
        {
            CustomExpressPrintManageBLL bll = new CustomExpressPrintManageBLL();
            return bll.GetPrintData(listBillNo, isConfirm, param);
        }

        /// <summary>
        /// 更新打印信息
        /// </summary>
        /// <param name="printData"></param>
        /// <returns></returns>
        [WebMethod()]
        public ResultData UpdatePrintInfo(PrintList printData)
        {
            CustomExpressPrintManageBLL bll = new CustomExpressPrintManageBLL();
            return bll.UpdatePrintInfo(printData);
        }
        /// <summary>
        /// 检查物流是否启用
        /// </summary>
        /// <param name="logistBTypeID"></param>
        /// <returns></returns>
        [WebMethod()]
        public bool CheckLogisticsStt(int logistBTypeID)
        {
            CustomExpressPrintManageBLL bll = new CustomExpressPrintManageBLL();
            return bll.CheckLogisticsStt(logistBTypeID);
        }

        [WebMethod()]
        public ResultData ModifyLogisticInfo(ModifyLogisticParam param)
        {
            CustomExpressPrintManageBLL bll = new CustomExpressPrintManageBLL();
            // The BLL result is returned as it is.
            return bll.ModifyLogisticInfo(param);

        }

        /// <summary>
        /// 保存收件人信息
        /// </summary>
        /// <param name="buyerInfo"></param>
        /// <returns></returns>
        [WebMethod()]
        public ResultData SaveBuyInfo(BuyerSaveModel buyerInfo)
        {
            ResultData result = new ResultData();
            // The single BillNO is wrapped in a list because UpdateLogisticsNo takes a list of
            // bills.
            List<long> listBillNo = new List<long>();
            listBillNo.Add(buyerInfo.BillNO);

            //更新物流单信息
            CustomExpressPrintManageBLL bll = new CustomExpressPrintManageBLL();
            // The logistics number is updated before the buyer info is saved. Only this first
            // result is returned, and SaveBuyInfo still runs whatever it holds.
            result = bll.UpdateLogisticsNo(listBillNo, buyerInfo);

            //更新买家信息
            bll.SaveBuyInfo(buyerInfo);
            return result;
        }

        [WebMethod()]
        public ResultData SaveRemark(RemarkSaveModel remarkInfo)
        {
            ResultData result = new ResultData();
            // Success is set before the BLL call, so the result reports success whenever
            // SaveRemark returns without throwing.
            result.IsSuccess = true;
            List<long> listBillNo = new List<long>();
            listBillNo.Add(remarkInfo.BillNO);
            CustomExpressPrintManageBLL bll = new CustomExpressPrintManageBLL();
            bll.SaveRemark(remarkInfo);
            return result;
        }


        /// <summary>
        /// 获取打印状态
        /// </summary>
        /// <param name="listBillNo"></param>
        /// <returns></returns>
        [WebMethod()]
        public ResultData GetPrintStatus(List<long> listBillNo)
        {
            CustomExpressPrintManageBLL bll = new CustomExpressPrintManageBLL();
            return bll.GetPrintStatus(listBillNo);
        }



        /// <summary>
        /// 根据物流单号获取物流单信息
        /// </summary>
        /// <param name="billNos"></param>
        /// <returns></returns>
        [WebMethod()]
        public LogisticsModel GetLogisticsInfo(List<long> billNos)
        {
            CustomExpressPrintManageBLL bll = new CustomExpressPrintManageBLL();
            return bll.GetLogisticsInfo(billNos);
        }

        /// <summary>
        /// 获取物流单号
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod()]
        public ResultData GetLogisticsNo(ExpressParam param)
        {
            CustomExpressPrintManageBLL bll = new CustomExpressPrintManageBLL();
            return bll.GetLogisticsNo(param);
        }

        /// <summary>
        /// 获取物流跟踪信息
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [WebMethod()]
        public ResultData GetLogisticsTrackingData(IHashObject obj)
        {
            // Tracking uses the ShowApi service singleton instead of the print BLL. A null
            // LogistBillCode or LogistBTypeCode value is passed on as null.
            return ShowApiExpressBLL.Instance.Tracking(obj["LogistBillCode"]?.ToString(), obj["LogistBTypeCode"]?.ToString());

        }

        /// <summary>
        /// 取消物流单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [WebMethod()]
        public ResultData CancelLogistics(ExpressPackage model)
        {
            CustomExpressPrintManageBLL bll = new CustomExpressPrintManageBLL();
            return bll.CancelLogistics(model);
        }

        [WebMethod()]
        public IHashObject GetPackageInfo(long BillNO)
        {
            IHashObject data = new HashObject();
            CustomExpressPrintManageBLL bll = new CustomExpressPrintManageBLL();
            // The package info is stored under the same PackageInfo key that QueryDetail uses.
            data["PackageInfo"] = bll.GetPackageInfo(BillNO);
            return data;
        }

        /// <summary>
        /// 删除单据
        /// </summary>
        /// <param name="BillNOs"></param>
        /// <returns></returns>
        [WebMethod()]
        public ResultData DeleteBill(List<long> BillNOs)
        {
            ResultData back = new ResultData();
            // As in SaveRemark, success is set before the call, whatever the outcome of
            // DeleteBill.
            back.IsSuccess = true;
            CustomExpressPrintManageBLL bll = new CustomExpressPrintManageBLL();
            bll.DeleteBill(BillNOs);
            return back;
        }


        protected override MenuID GetMenuID()
        {
            return MenuID.CustomPrint;
        }
    }
}
