/*
 * Builds the address of a page on the site at HttpHelper.qqdUrl that the logged-in user opens
 * through a signed RedirectERPLogin redirect. Initialize turns the requested menu into a target
 * URL and a title. The menu is either a fixed entry from QQdMenuList or a raw page path.
 * Initialize then asks GetQQDUrl for the signed address and stores it in Context with the title
 * and a start-page flag for the template. Both methods read the CombineQqd setting, the query
 * string and pageParams of the current request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.Model;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using SellaTix.PageBase;
using SellaTix.Utils;
using Carpa.Web.Ajax;
using System.Web;
using SellaTix.Model.Entity;
using SellaTix.BLL.SysSet;

namespace SellaTix.QqdMenu
{
    [NeedLogin]
    public class QQdMenuEntry : PageBase.PageBase<HashObject>
    {
        /// <summary>
        /// Maps fixed menu keys to a display title (Key) and a relative page URL (Value). A
        /// matching menu skips the title and .gspx handling used for raw paths and always sets
        /// isFirst.
        /// </summary>
        private static readonly Dictionary<string, KeyValuePair<string, string>> QQdMenuList = new Dictionary<string, KeyValuePair<string, string>>()
        {
            { "OFFLINE_PRINT_LIMIT_LOGISTICS", new KeyValuePair<string, string>("物流公司维护", "Base/Logistics/LogisticsList.gspx?isofflineprint=1") },
            { "OFFLINE_PRINT_LIMIT_EShop", new KeyValuePair<string, string>("菜鸟账号授权", "Base/EShop/EShopList.gspx?isofflineprint=1") },
            { "OFFLINE_WMS_LIMIT_PLUGINURL", new KeyValuePair<string, string>("WMS回调地址设置", "SysSet/Set/PlugInUrlSet.gspx?title=系统WMS回调地址设置&width=450&height=200&isofflineprint=1") },
        };

        public override void Initialize()
        {
            base.Initialize();
            var clientWidth = this.Context.GetClientWidth(1000);
            // The query string wins over pageParams. With neither, the else branch blanks all
            // three Context values.
            string menu = Request.QueryString["menu"] == null ? pageParams.GetValue("menu", (string)null) : Request.QueryString["menu"];
            if (menu != null)
            {
                string tagetUrl = string.Empty;
                string moduleName = string.Empty;
                bool isFirst = (Request.QueryString["isFirst"] ?? string.Empty) == "1";
                if (menu != null && QQdMenuList.ContainsKey(menu))
                {
                    var item = QQdMenuList[menu];
                    tagetUrl = item.Value;
                    moduleName = item.Key;
                    isFirst = true;
                }
                else
                {
                    // Any other value is used as the page path itself. For example, menu
                    // Base/Goods/GoodsList with no title becomes Base/Goods/GoodsList.gspx with
                    // title &nbsp;, while a value already containing gspx is kept as is.
                    tagetUrl = menu;
                    string title = Request.QueryString["title"];
                    moduleName = title == null ? "&nbsp;" : HttpUtility.HtmlEncode(title);
                    if (!tagetUrl.Contains("gspx")) { tagetUrl += ".gspx"; }
                }
                if (SysConfig.ConfigData.CombineQqd == 1)
                {
                    // Joins with & when the target already has a query, so
                    // Base/Goods/GoodsList.gspx becomes Base/Goods/GoodsList.gspx?integration=1.
                    tagetUrl = tagetUrl + (tagetUrl.Contains("?") ? "&" : "?") + "integration=1"; ;
                }
                // An empty title parameter encodes to an empty string and is replaced here,
                // matching the &nbsp; used for a missing one.
                if (string.IsNullOrEmpty(moduleName)) { moduleName = "&nbsp;"; }
                this.Context["title"] = moduleName;
                // Title and flags are appended to the redirect address itself, not to the encoded
                // target. isofflineprint is copied out only when the target carries it, as the
                // fixed entries do.
                this.Context["LoginQqdUrl"] = GetQQDUrl(tagetUrl) + "&title=" + HttpUtility.UrlEncode(moduleName) + (tagetUrl.Contains("isofflineprint=1") ? "&isofflineprint=1" : string.Empty) + (isFirst ? "&isFirst=1" : string.Empty);
                // True only when the target begins with Start.gspx; Base/Start.gspx gives false.
                this.Context["IsStart"] = tagetUrl.IndexOf("Start.gspx") == 0;
            }
            else
            {
                this.Context["title"] = "&nbsp;";
                this.Context["LoginQqdUrl"] = "";
                this.Context["IsStart"] = false;
            }
        }
        public string GetQQDUrl(string qqdMenu)
        {
            var companyInfo = LoginHelper.GetCompanyInfo(true);
            var timestamp = StringHelper.FormatDateTime(DateTime.Now);
            LoginUser user = SessionManager.GetLoginUser(false);
            IHashObject ho = new HashObject();
            // The code is admin unless combined mode is on and the user is not an admin, so user
            // is only dereferenced when CombineQqd is not 0.
            var myUserCode = SysConfig.ConfigData.CombineQqd == 0 ? "admin" : (user.IsAdmin ? "admin" : user.UserCode);
            ho["timestamp"] = timestamp;
            ho["code"] = myUserCode;
            ho["app_key"] = companyInfo.AppKey;
            ho["v"] = "1.0";
            // The sign is made over the plain code with AppSecret, while the URL carries the same
            // myUserCode RSA-encrypted.
            var sign = CryptoUtils.CreateSign(ho, companyInfo.AppSecret);
            var url = string.Format(@"{0}/RedirectERPLogin.gspx?timestamp={1}&code={2}&app_key={3}&v=1.0&sign={4}&redirect={5}",
                  HttpHelper.qqdUrl,
                  HttpUtility.UrlEncode(timestamp),
                  HttpUtility.UrlEncode(CryptoUtils.RSADefualtEncrypt(myUserCode, Encoding.UTF8)),//加密
                  companyInfo.AppKey,
                  sign,
                  HttpUtility.UrlEncode(qqdMenu));

            int height = 0;
            bool isJustDefaultHeight = false;
            int width = this.Context.GetClientWidth(1000);
            if (SysConfig.ConfigData.CombineQqd == 1)
            {
                // In combined mode the listed base-data list pages get a split size unless isAll=1
                // is passed; other pages use the full client height.
                if ((Request.QueryString["isAll"] ?? string.Empty) != "1" && (qqdMenu.Contains("ATypeList") || qqdMenu.Contains("OperatorList") || qqdMenu.Contains("WhsList") || qqdMenu.Contains("BTypeList") || qqdMenu.Contains("EmployeeList") || qqdMenu.Contains("RoleList") || qqdMenu.Contains("GoodsList")))
                {
                    if (!pageParams.GetValue<Boolean>("type", false))
                    {
                        // With pageParams type false, the supplied default size is used, or half
                        // the client height minus 20, and 10 less for GoodsList. A client height
                        // of 700 gives 330, or 320 for GoodsList. The size is saved in Context,
                        // and iscombine=1 is added below.
                        height = pageParams.GetValue<int>("DefaultHeight", 0);
                        width = pageParams.GetValue<int>("DefaultWidth", 0);
                        if (height == 0)
                        {
                            height = this.Context.GetClientHeight(700) / 2;
                            height -= 20;
                            if (qqdMenu.Contains("GoodsList"))
                            {
                                height -= 10;
                            }
                        }
                        if (width == 0)
                        {
                            width = this.Context.GetClientWidth(700);
                        }
                        this.Context["DefaultHeight"] = height;
                        this.Context["DefaultWidth"] = width;
                        isJustDefaultHeight = true;
                    }
                    else
                    {
                        // With type true, the default height is doubled plus 10, and 10 more for
                        // GoodsList, so 330 becomes 670 and 320 becomes 660.
                        height = pageParams.GetValue<int>("DefaultHeight", 0) * 2 + 10;
                        if (qqdMenu.Contains("GoodsList"))
                        {
                            height += 10;
                        }
                        width = pageParams.GetValue<int>("DefaultWidth", 0);
                        this.Context["DefaultHeight"] = height;
                        this.Context["DefaultWidth"] = width;
                    }
                }
                else
                {
                    height = this.Context.GetClientHeight(700);
                }
                // param and the query-string type are appended as given, without further encoding.
                string paramStr = GetOriParamStr("param");
                if (!string.IsNullOrEmpty(paramStr))
                {
                    url = url + "&param=" + paramStr;
                }
                var type = Request.QueryString["type"];
                if (!string.IsNullOrEmpty(type))
                {
                    url = url + "&type=" + type;
                }
                if (isJustDefaultHeight)
                {
                    url += "&iscombine=1";
                }

                url += "&integration=1";
            }
            else
            {
                height = this.Context.GetClientHeight(700);
            }
            url = string.Format("{0}&width={1}&height={2}", url, width, height);
            return url;
        }

        /// <summary>
        /// Raises the client-reported login error as an InvalidOperationException, so the call
        /// fails carrying that message.
        /// </summary>
        [WebMethod]
        public void LoginError(string errorMsg)
        {
            throw new InvalidOperationException(errorMsg);
        }
    }
}
