/*
 * Logs a user in from a signed link and then redirects. The signature is recomputed over every
 * query parameter except `sign`, using the company `AppSecret`. The link must be within five
 * minutes of server time, the signature must match and `redirect` must be non-empty. If the
 * current session already belongs to the requested user, the page redirects straight away.
 * Otherwise it clears the session, looks up the account, calls `DoUserLogin` and redirects. The
 * special code "qqdadmin" maps to the admin account. Each failure sends the user to the login page
 * instead.
 */
using SellaTix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Carpa.Web.Ajax;
using Carpa.Web.Common;
using Carpa.Web.Script;
using Carpa.Web.Script.UI;
using System.Web.UI;
using System.Web;
using SellaTix.BLL.SysSet;
using SellaTix.BLL;
using SellaTix.Model.Model;
using SellaTix.Utils;
using SellaTix.Model;

namespace SellaTix
{
    /// <summary>
    /// 奇门管理端登录
    /// </summary>
    public class QQDLogin : Carpa.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
            
            #region 校验签名
            // Every query key is copied so that the signature covers whatever parameters the link
            // carries, not a fixed list.
            var queryStringArray = Request.QueryString.AllKeys.ToDictionary(x => x, x => Request.QueryString[x]);

            CompanyInfo companyInfo = LoginHelper.GetCompanyInfo(true);

            string sign = null;
            if (queryStringArray.ContainsKey("sign"))
            {
                sign = queryStringArray["sign"];
                // `sign` is removed before signing, because it cannot be part of its own input.
                queryStringArray.Remove("sign");
            }

            string userCode= Request.QueryString["userCode"];
            string redirect = Request.QueryString["redirect"];

            var calSign = CryptoUtils.CreateSign(queryStringArray, companyInfo.AppSecret);

            #endregion

            string time = Request.QueryString["timestamp"];

            long t = 0;
            long.TryParse(time, out t);

            // `Duration` makes the check symmetric, so the link is refused when it is more than
            // five minutes away from server time in either direction. A timestamp that fails to
            // parse leaves `t` at 0 and is converted as it stands.
            if (StringHelper.ConvertIntDateTime(t).Subtract(DateTime.Now).Duration() > TimeSpan.FromMinutes(5))
            {
                Redirect("~/Login.gspx?redirect=" + HttpUtility.UrlEncode(redirect));
            }
            else
            {
                // A valid signature with an empty `redirect` still goes to the plain login page,
                // with no redirect.
                if (string.Equals(calSign, sign) && !string.IsNullOrWhiteSpace(Request.QueryString["redirect"]))
                {
                    // For "qqdadmin", any logged-in admin counts as a match. For any other code,
                    // the session's `UserCode` must equal it exactly.
                    if (SessionManager.IsLogin && ((!"qqdadmin".Equals(userCode) && SessionManager.GetLoginUser(false).UserCode == userCode)
                        || ("qqdadmin".Equals(userCode) && SessionManager.GetLoginUser(false).IsAdmin)))
                    {
                        Redirect(Request.QueryString["redirect"]);
                    }
                    else
                    {
                        #region 获取需要的登录账号

                        // Clearing the session first ensures the new login does not mix with the
                        // previous user's session data.
                        Session.Clear();

                        string password = string.Empty;
                        string loginCode = userCode;

                        IHashObject account = null;
                        if ("qqdadmin".Equals(userCode))
                        {
                            var accountAdmin = new LoginHelper().GetAdminUser();
                            if (accountAdmin == null)
                            {
                                Redirect("~/Login.gspx?redirect=" + HttpUtility.UrlEncode(redirect));
                                // This `return` keeps execution from reaching `DoUserLogin` with a
                                // null account, whether or not `Redirect` ends the request itself.
                                return;
                            }
                            else
                            {
                                account = accountAdmin;
                                password= accountAdmin.GetValue<string>("Password"); ;
                            }
                        }
                        else
                        {
                            var allUser = new LoginHelper().GetAllLoginUser();
                            // The incoming `userCode` is matched against each user's `UserName`
                            // field. The account is then loaded by that user's `UserCode`, so the
                            // two values can differ.
                            var accountUser = allUser.FirstOrDefault(x => x.GetValue("UserName", string.Empty) == userCode);
                            if(accountUser!=null)
                            {
                                account = LoginHelper.GetUserInfo(accountUser.GetValue<string>("UserCode"));
                              }
                            
                            if (account==null)
                            {
                                Redirect("~/Login.gspx?redirect=" + HttpUtility.UrlEncode(redirect));
                                return;
                            }
                            else
                            {
                                password = account.GetValue<string>("Password");
                            }
                        }
                        #endregion
                        new LoginHelper().DoUserLogin(account, null);
                        Redirect(redirect);
                    }
                }
                else
                {
                    Redirect("~/Login.gspx");
                }
            }
         }

    }
}
