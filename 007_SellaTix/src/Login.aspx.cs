/*
 * Runs the login page. `Initialize` loads every login user for the user picker and passes the
 * `redirect` query value through. It sets labels and field bindings that switch between a
 * drop-down and a text box for the user code. It then calls `LoginOut`, so opening this page
 * always ends the current session. `UserLogin` logs the user in through `LoginHelper`. After a
 * successful login it redirects only to a URL that `IsLocalUrl` accepts.
 */
using System;
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.BLL.SysSet;
using SellaTix.Interface;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Login;
using SellaTix.Model.Model;
using SellaTix.Utils;

namespace SellaTix
{
    /// <summary>
    /// Login 的摘要说明
    /// </summary>
    public class Login : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            Context["LoginPanelCss"] = "LoginPanel";

            LoginHelper loginHelper = new LoginHelper();
            IHashObjectList userList = loginHelper.GetAllLoginUser();
            Context["AllUser"] = userList;

            Context["redirect"] = Request.QueryString["redirect"];

            bool isDropDown = (SysConfig.ConfigData.IsDropDown == 1);
            #region 1.2.0.323后兼容旧下拉框设置
            Context["UserCodeLabel"] = isDropDown ? "用户名" : "职员编号";
            Context["DropDownEditUserCodeDataField"] = isDropDown ? "UserCode" : "UserCodeHidden";
            Context["TextEditUserCodeDataField"] = isDropDown ? "UserCodeHidden" : "UserCode";
            Context["DropDownEditUserCodeVisible"] = isDropDown;
            Context["TextEditUserCodeVisible"] = !isDropDown;
            #endregion

            // Calling `LoginOut` last clears the session after the page data has been gathered, so
            // any earlier login is dropped.
            LoginOut();
        }

        /// <summary>
        /// 用户退出登录
        /// </summary>
        [WebMethod]
        public void LoginOut()
        {
            new LoginHelper().LoginOut();
            Session.Abandon();
            Session.Clear();
        }

        /// <summary>
        /// 用户登录
        /// </summary>
        [WebMethod(ReadOnlySession = false)]
        public ResultData UserLogin(LoginModel user)
        {
            LoginHelper loginHelper = new LoginHelper();
            var resultData = loginHelper.UserLogin(user);
            // The non-blank check runs first, so `IsLocalUrl` never receives null. On success the
            // redirect target is also returned in `Data`.
            if (resultData.IsSuccess && !string.IsNullOrWhiteSpace(user.Redirect) && IsLocalUrl(user.Redirect))
            {
                Redirect(user.Redirect);
                resultData.Data = user.Redirect;
            }

            return resultData;
        }

        /// <summary>
        /// 判断跳转地址是否为本站的相对地址
        /// </summary>
        private static bool IsLocalUrl(string url)
        {
            string value = url.Trim();
            // Any control character anywhere in the trimmed value rejects the URL.
            foreach (char c in value)
            {
                if (char.IsControl(c))
                { return false; }
            }
            // Values starting with "//", "/\" or "\" are rejected, because they would point to
            // another host rather than a path on this site.
            if (value.StartsWith("//") || value.StartsWith("/\\") || value.StartsWith("\\"))
            { return false; }

            Uri uri;
            return Uri.TryCreate(value, UriKind.Relative, out uri);
        }
    }
}
