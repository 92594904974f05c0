/*
 * Handles commands from the combined single-page menu. The handleType query value picks a case
 * that builds a JavaScript snippet from other query values. The snippet is written straight to the
 * response, either as-is inside its own Script tags or wrapped in a function assigned to
 * window._Child_MDIHandle, and the page then ends. When combined menu mode is off, every type
 * except close redirects to the login page. ToScriptLiteral and JavaScriptStringEncode turn query
 * values into script literals, and GetOriParamStr forwards a parameter in its raw, still-encoded
 * form.
 */
using System;
using System.Globalization;
using Carpa.Web.Script;
using Carpa.Web.Ajax;
using System.Collections.Generic;

using SellaTix.Model.Entity.Order;

namespace SellaTix.QqdMenu
{
    public partial class QQdMenuHandle : Carpa.Web.Script.Page<HashObject>
    {
        #region page load event

        public override void Initialize()
        {
            base.Initialize();

            string hType = Request.QueryString["handleType"];

            //是否启用单页面菜单模式
            if (BLL.SysSet.SysConfig.ConfigData.CombineQqd == 0 && hType != "close")
            {
                // The return stops the handler from building output after the redirect.
                Redirect("~/Login.gspx");
                return;
            }

            // Defaults are written to Context even though the response is produced by hand below.
            DefaultSetttings(Context);

            string script = string.Empty;
            string script1 = string.Empty;
            bool insertIntoPage = false;

            switch (hType)
            {
                //关闭菜单
                case "close":
                    // Close commands produce a plain snippet. Because insertIntoPage stays false,
                    // it is wrapped in the _Child_MDIHandle function, which receives the caller's
                    // form.
                    script = @"form.close();";
                    // refresh=1 is checked before iscombine, so it wins when both are set; it
                    // clears the parent's onbeforeunload handler before reloading.
                    if (!string.IsNullOrEmpty(Request.QueryString["refresh"]) && Request.QueryString["refresh"] == "1")
                    {
                        script = @"parent.window.onbeforeunload = null;
                           parent.window.location.reload();
                            " + script1 + @"
                        ";
                    }
                    else if (!string.IsNullOrEmpty(Request.QueryString["iscombine"]) &&
                        Request.QueryString["iscombine"] == "1")
                    {
                        script = @"form._parentForm.close()";
                    }
                    break;

                case "loginerror": //登录失败
                    // The message is escaped with JavaScriptStringEncode so it stays inside the
                    // single-quoted argument.
                    script = "form.get_service().LoginError('" +
                             System.Web.HttpUtility.JavaScriptStringEncode(Request.QueryString["loginerror"]) + "');";
                    break;

                case "childshowmdi":   //打开菜单
                    insertIntoPage = true;

                    bool isModel = false;

                    string url = Request.QueryString["url"];

                    // A url containing this marker is replaced by a fixed order management page.
                    // No other query values are used for it, and it always opens through
                    // _Child_ShowMDI.
                    if (url.Contains("xianxiajiecun"))
                    {
                        url = "~/Order/EShopOrderManage.gspx?title=线下结存";
                    }
                    else
                    {
                        url = "/QqdMenu/QQdMenuEntry.gspx?menu=" + url;

                        // Taken from the raw query string, so the param value is forwarded still
                        // encoded rather than decoded by QueryString.
                        string param = GetOriParamStr("param");
                        if (!string.IsNullOrEmpty(param))
                        {
                            url += "&param=" + param;
                        }

                        // showmodel=1 opens the page through _Child_ShowModel; any other value
                        // uses _Child_ShowMDI.
                        isModel = !string.IsNullOrEmpty(Request.QueryString["showmodel"])
                               && Request.QueryString["showmodel"] == "1";

                        string title = Request.QueryString["title"];

                        // When no title is given, order query pages get a fixed title and all
                        // other pages get a non-breaking space.
                        if (string.IsNullOrEmpty(title))
                        {
                            if (url.Contains("/OrderQuery.gspx"))
                            {
                                title = "订单查询";
                            }
                            else
                            {
                                title = "&nbsp;";
                            }
                        }

                        url += "&title=" + title;
                    }

                    // The full url, title included, is escaped before it is placed in the quoted
                    // argument.
                    script = @"
                     <Script>
                    parent.parent._Child_Show" + (isModel ? "Model" : "MDI") + @"('" + System.Web.HttpUtility.JavaScriptStringEncode(url) + @"');
  </Script>";
                    break;

                case "setsize":
                    insertIntoPage = true;

                    script = @"
                     <Script>
                    parent.parent._Child_SetMDISize('" + System.Web.HttpUtility.JavaScriptStringEncode(Request.QueryString["id"]) +
                    "'," + ToScriptLiteral(Request.QueryString["width"]) + "," + ToScriptLiteral(Request.QueryString["height"]) + @");
  </Script>";
                    break;

                case "ctrvisible":
                    insertIntoPage = true;

                    script = @"
                     <Script>
                    parent.parent._Child_ShowHeadBlock(" + ToScriptLiteral(Request.QueryString["param"]) + @");
  </Script>";
                    break;

                case "syncorder": //同步订单有性能问题，使用方法输出脚本到页面执行解决
                    insertIntoPage = true;
                    // 1 同步订单 2 下载订单
                    script = @"
                     <Script>
                    parent.parent._Child_ShowSyncOrder('" + System.Web.HttpUtility.JavaScriptStringEncode(Request.QueryString["msg"]) + "'," + ToScriptLiteral(Request.QueryString["orderdown"]) + @");
  </Script>";
                    break;


                default:
                    // An unknown or missing handleType reaches this case, because a null string
                    // matches no case label.
                    throw new Exception("无效的处理类型");
            }

            // Built after the switch so that it wraps whatever script the chosen case produced.
            script1 = @"  <Script>
    window._Child_MDIHandle = function (form) {
  " + script + @"
    }
  </Script>";


            var resp = HttpContext.Response;
            resp.ContentType = "text/html";
            // Snippets that carry their own Script tags are written directly; close and loginerror
            // snippets go out inside the wrapper function.
            resp.Write(insertIntoPage ? script : script1);

            End();
        }

        /// <summary>
        /// Turns a query value into a script literal, trying booleans before numbers. Empty or
        /// missing gives an empty string and 'True' gives true. Numbers use invariant format, so
        /// '1.50' gives 1.5 and '1e3' gives 1000. Anything else becomes an escaped single-quoted
        /// string such as 'abc'.
        /// </summary>
        private static string ToScriptLiteral(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            bool b;
            if (bool.TryParse(value, out b))
            {
                return b ? "true" : "false";
            }
            double d;
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                return d.ToString(CultureInfo.InvariantCulture);
            }
            return "'" + System.Web.HttpUtility.JavaScriptStringEncode(value) + "'";
        }

        /// <summary>
        /// Same raw lookup as PageBase.GetOriParamStr, repeated here because this page does not
        /// derive from PageBase. The first exact name match with a single '=' wins, the value stays
        /// encoded, and the result is empty when the name is absent.
        /// </summary>
        protected string GetOriParamStr(string paramName)
        {
            var pstr = Request.Params["QUERY_STRING"].Split('&');

            var paramValue = string.Empty;

            foreach (var k in pstr)
            {
                var v = k.Split('=');

                //取出原始参数值
                if (v.Length == 2 && v[0] == paramName)
                {
                    paramValue = v[1];
                    return paramValue;
                }
            }

            return paramValue;
        }

        /// <summary>
        /// Mirrors the PageBase defaults. Width comes from the query or client plus
        /// DefaultWidthPlus, and height from the query or client. It also sets the page size, a
        /// 500-row maximum and the label style.
        /// </summary>
        private void DefaultSetttings(ScriptContext context)
        {
            IDictionary<string, object> dd = new Dictionary<string, object>();
            //DefaultWidth
            if (!string.IsNullOrEmpty(Request.QueryString["width"]))
            {
                dd.Add("DefaultWidth",
                    Convert.ToInt32(Request.QueryString["width"]) +
                    SellaTix.Utils.DefaultSetting.DefaultWidthPlus);
            }
            else
            {
                dd.Add("DefaultWidth",
                    Context.GetClientWidth(1000) + SellaTix.Utils.DefaultSetting.DefaultWidthPlus);
            }
            //DefaultHeight
            if (!string.IsNullOrEmpty(Request.QueryString["height"]))
            {
                dd.Add("DefaultHeight", Convert.ToInt32(Request.QueryString["height"]));
            }
            else
            {
                dd.Add("DefaultHeight", Context.GetClientHeight(700));
            }
            //PagerPageSize
            dd.Add("PagerPageSize", SellaTix.Utils.DefaultSetting.DefaultPageSize);
            //最大行数
            dd.Add("MaxRowCount", 500);

            dd.Add("LabelStyle", @"background-image: url(""R.axd?v=251134628&r=SellaTix/Image/Other/necItem.gif"");background-repeat: no-repeat;background-position:left center;padding-left:12px;");

            foreach (KeyValuePair<string, object> k in dd)
            {
                Context[k.Key] = k.Value;
            }
        }

        #endregion
    }
}
