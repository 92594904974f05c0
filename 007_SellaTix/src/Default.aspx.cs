/*
 * Builds the main shell page and serves one web method. `Initialize` puts values into `Context`
 * for the client: feature flags from `SysConfig`, the product type, a logo path chosen from
 * `GetProcudtInfo`, the menu list, and the start page, help link and header class used in combined
 * mode. `GetQQDUrl` builds a signed login link to the `qqdUrl` host. The fields it signs are the
 * ones `ERPLogin.CheckSign` recomputes.
 */
using System;
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.Model;
using SellaTix.Model.Enumeration;
using SellaTix.BLL.SysSet;
using SellaTix.Utils;
using System.Web;

namespace SellaTix
{
    /// <summary>
    /// Default.aspx 的摘要说明
    /// </summary>
    [NeedLogin]
    public class Default : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            Context["EmpCode"] = SessionManager.UserName;
            Context["Show1688"] = SysConfig.ConfigData.IsOrderUpLoading == 1;
            Context["ShowWMS"] = SysConfig.ConfigData.OpenWMS == 1;
            Context["ShowMember"] = DefaultSetting.Product == ERPProduct.HGJ;
            // Goods download is offered for every product except the four listed here.
            Context["GoodsDownload"] = DefaultSetting.Product != ERPProduct.AQ && DefaultSetting.Product != ERPProduct.HGJ && DefaultSetting.Product != ERPProduct.OTC && DefaultSetting.Product != ERPProduct.KSKC;
            #region Logo处理
            IHashObject productInfo = new LoginHelper().GetProcudtInfo();
            string logoUrl = "Image/Main/logo.png";
            // Only `ProductType` "2" changes the logo. Inside that case, `IsWMS` "1" picks the WMS
            // logo and any other value picks the print logo. Every other product type keeps the
            // default logo.
            if (productInfo["ProductType"].Equals("2"))
            { logoUrl = productInfo["IsWMS"].Equals("1") ? "Image/Main/wmslogo.png" : "Image/Main/printlogo.png"; }
            Context["Logo"] = logoUrl;
            Context["ProductType"] = productInfo["ProductType"];
            Context["IsWMS"] = productInfo["IsWMS"];
            Context["ShowPrint"] = productInfo["IsPrint"].Equals("1");
            #endregion

            var menuBLL = new MenuBLL();
            var menuList = menuBLL.GetMenuList();

            Context["MenuList"] = menuList;
            Context["ShowRole"] = true;

            // 对接奇门合体的定制菜单
            string cookieName = "SellaTixOpen";
            string startIndex = string.Empty;
            string helpUrl = "https://help.docs.example/web/#/3";

            // In combined mode the client opens a fixed start entry with `isFirst=1` and gets the
            // other help link. Otherwise `startIndex` stays empty.
            if (SysConfig.ConfigData.CombineQqd == 1)
            {
                startIndex = "QqdMenu/QQdMenuEntry.gspx?menu=Start.gspx&isFirst=1";
                helpUrl = "https://help.docs.example/web/#/1";
            }

            Context["CookieName"] = cookieName;
            Context["StarIndex"] = startIndex;
            Context["HelpUrl"] = helpUrl;

            // 是否对接奇门合体
            Context["CombineQqd"] = SysConfig.ConfigData.CombineQqd;
            Context["HeadBlock"] = SysConfig.ConfigData.CombineQqd == 1 ? "HeadBlock" : string.Empty;
        }

        /// <summary>
        /// 获取奇门管理端的访问链接
        /// </summary>
        [WebMethod]
        public string GetQQDUrl()
        {
            CompanyInfo companyInfo = LoginHelper.GetCompanyInfo(true);

            string timestamp = StringHelper.FormatDateTime(DateTime.Now);

            LoginUser nowUser = SessionManager.GetLoginUser(false);

            var ht = new HashObject();
            ht["timestamp"] = timestamp;
            // Every admin account is sent under the same code, "admin", instead of its own user
            // code.
            string code = nowUser.IsAdmin ? "admin" : nowUser.UserCode;
            ht["code"] = code;
            ht["app_key"] = companyInfo.AppKey;
            ht["v"] = "1.0";

            // The signature covers exactly these four fields and uses the company `AppSecret` as
            // the key. If a field is added or renamed here, the receiving side's sign check must
            // change the same way.
            string sign = CryptoUtils.CreateSign(ht, companyInfo.AppSecret);

            // The signature is computed over the plain `code`. The URL carries the RSA-encrypted
            // `code` instead. `timestamp` is URL-encoded, and `app_key` and `sign` are inserted as
            // they are.
            string qqdUrl = string.Format("{0}/ERPLogin.gspx?timestamp={1}&code={2}&app_key={3}&v=1.0&sign={4}",
                HttpHelper.qqdUrl, HttpUtility.UrlEncode(timestamp), HttpUtility.UrlEncode(CryptoUtils.RSADefualtEncrypt(code)), companyInfo.AppKey, sign);

            return qqdUrl;
        }
    }
}
