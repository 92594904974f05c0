/*
 * Lists warehouse docking accounts in a grid and exposes web methods to delete, stop, authorize,
 * cancel authorization or check authorization of an account, plus one that builds a refund link.
 * Initialize stores the vendor list, the first grid page and an Independ flag before calling
 * base.Initialize, so these context values already exist when the base runs. Each account action
 * creates a fresh WmsAccountSyncBLL and returns its response as is. GetRefund instead builds its
 * result locally from the caller's data and the logged-in user.
 */
using System;
using System.Web;
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.BLL.WMS.AccountSync;
using SellaTix.PageBase;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Enumeration.WMS;
using SellaTix.Model.WMS.Account;
using SellaTix.Model.WMS;
using SellaTix.AutoService;
using System.Collections.Generic;
using SellaTix.Model.Model;
using SellaTix.Utils;

namespace SellaTix.WMS.Account
{
    public class WmsAccountSync : GridPageParent<WMSAccountGetEntity>
    {
        public override BusinessType GetBusinessType()
        {
            return BusinessType.WmsAccountSync;
        }

        public override void Initialize()
        {
            Context["wmsvender"] = GetwmsvenderItems();
            // The first page comes from GetQueryParams: Stt 0, page 1, 100 rows.
            Context["GridData"] = BusinessManager.CreateInstall<WMSAccountGetEntity>(BusinessType.WmsAccountSync).PageDataSource(GetQueryParams());
            var loginHelper = new LoginHelper();
            var procduct = loginHelper.GetProcudtInfo();
            // Independ is true only when the product info's ProductType is 2; a missing value
            // defaults to 0 and gives false.
            Context["Independ"] = procduct.GetValue<int>("ProductType", 0) == 2;
            base.Initialize();
        }

        public override WMSAccountGetEntity GetQueryParams()
        {
            WMSAccountGetEntity getEntity = new WMSAccountGetEntity();
            getEntity.Stt = 0;
            getEntity.PageSize = 100;
            getEntity.Page = 1;
            return getEntity;
        }

        /// <summary>
        /// Flattens the WMSVendor enum into value=text pairs joined by commas; for example, fields
        /// 1/A and 2/B give "1=A,2=B". A null field list gives an empty string.
        /// </summary>
        private string GetwmsvenderItems()
        {
            var enumItems = EnumDescription.GetAllFields(typeof(WMSVendor));
            List<string> lst_string = new List<string>();
            if (enumItems != null)
            {
                foreach (var item in enumItems)
                {
                    lst_string.Add(string.Format("{0}={1}", item.EnumValue, item.EnumDisplayText));
                }
            }
            return string.Join(",", lst_string);
        }

        [WebMethod]
        public WMSAccountSyncResponse Delete(WMSAccountSyncInfo model)
        {
            WMSAccountSyncResponse json = null;
            try
            {
                var service = new WmsAccountSyncBLL();
                return json = service.Delete(model);
            }
            finally
            {
            }
        }

        [WebMethod]
        public ResultData GetRefund(WMSAccountInfo data)
        {
            ResultData json = new ResultData();
            // Only accounts whose type is WMSType.JDCH pass. Other types throw outside the try
            // block, so the caller gets the exception rather than IsSuccess false.
            if (data.WMSTypeID != (int)WMSType.JDCH)
                throw new Exception("只有京东沧海才能退订购费");
            try
            {
                var url = "https://commgt.example/Refund/RefundRequest.gspx?key=";
                var item = new HashObject();
                // The payload holds the current local time as yyyy-MM-dd HH:mm:ss, the account's
                // ShipperCode, the logged-in user's company name and the Taobao shop type.
                item["InvalidTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                item["TaoBaoAccount"] = data.ShipperCode;
                item["CompanyName"] = SessionManager.GetLoginUser(false).CompanyName;
                item["EShopTypeID"] = (int)Model.EShopType.Taobao;
                // The payload is serialized to JSON, encrypted by CryptoUtils.DESEncryptAgent,
                // URL-encoded and appended after the key parameter of the fixed base address. The
                // resulting link is returned as Data.
                json.Data = string.Format("{0}{1}", url, HttpUtility.UrlEncode(CryptoUtils.DESEncryptAgent(JavaScriptSerializer.CreateInstance().Serialize(item))));
                json.IsSuccess = true;
            }
            catch
            {
                // Any failure while building the link, such as no logged-in user, yields IsSuccess
                // false with no message, and Data stays unset.
                json.IsSuccess = false;
            }
            return json;
        }
        [WebMethod]
        public WMSAccountSyncResponse Stop(WMSAccountSyncInfo model)
        {
            WMSAccountSyncResponse json = null;
            try
            {
                var service = new WmsAccountSyncBLL();
                // Stopping an account is sent to the business layer as a Save with the "update"
                // action; it has no separate stop call.
                return json = service.Save(model, "update");
            }
            finally
            {
            }
        }

        [WebMethod]
        public ResultData Auth(WMSAccountSyncInfo model)
        {
            // Auth, CancelAuth and CheckAuth each pass the model straight to a new
            // WmsAccountSyncBLL and return its ResultData unchanged.
            return new WmsAccountSyncBLL().Auth(model);
        }

        [WebMethod]
        public ResultData CancelAuth(WMSAccountSyncInfo model)
        {
            return new WmsAccountSyncBLL().CancelAuth(model);
        }

        [WebMethod]
        public ResultData CheckAuth(WMSAccountSyncInfo model)
        {
            return new WmsAccountSyncBLL().CheckAuth(model);
        }
    }
}
