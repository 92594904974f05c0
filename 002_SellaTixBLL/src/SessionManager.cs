/*
 * Keeps the logged-in user in ASP.NET session state: a LoginUser object under one key, its user id
 * under a second key, and a log value under a third. Most read properties go through
 * GetLoginUser(false), so they throw InvalidOperationException when there is no session or nobody
 * has logged in. Check IsLogin first where that can happen. Writers must run inside a request that
 * has session state.
 */
using SellaTix.Model;
using SellaTix.Utils;
using System;
using System.Web;

namespace SellaTix.BLL
{
    public class SessionManager
    {
        private const string key = "userLogin";
        private const string atiKey = "userAti";

        public static bool IsLogin
        {
            get
            {
                // Never throws: the result is false when there is no request, no session or no
                // stored user.
                if (HttpContext.Current == null || HttpContext.Current.Session == null || HttpContext.Current.Session[key] == null)
                {
                    return false;
                }
                return true;
            }
        }

        public static string UserID
        {
            get
            {
                return GetLoginUser(false).UserId;
            }
        }

        public static string AppKey
        {
            get
            {
                return GetLoginUser(false).AppKey;
            }
        }

        public static string AppSecret
        {
            get
            {
                return GetLoginUser(false).AppSecret;
            }
        }

        public static string CompanyName
        {
            get
            {
                return GetLoginUser().CompanyName;
            }
        }
        public static string ZTName
        {
            get { return GetLoginUser(false).ZTName; }
        }

        public static bool IsAdmin
        {
            // True for the user code "admin", or when the stored LoginUser's own IsAdmin flag is
            // set (see IsSuper).
            get { return GetLoginUser(false).UserCode == "admin" || IsSuper; }
        }
        public static string UserName
        {
            get { return GetLoginUser(false).UserName; }
        }
        /// <summary>
        /// This field is public and not readonly, so the key under which SetSessionValue stores the
        /// user id can be reassigned at runtime.
        /// </summary>
        public static string LoginUserKey = "loginUserId";
        public static string ConnectionString
        {
            get { return GetLoginUser(false).ConnectionString; }
        }
        public static bool IsSuper
        {
            get
            {
                return GetLoginUser().IsAdmin;
            }
        }

        // log密钥
        internal static string LogAti
        {
            get
            {
                // A missing context, session or value gives an empty string instead of an
                // exception.
                if (HttpContext.Current == null || HttpContext.Current.Session == null || HttpContext.Current.Session[atiKey] == null)
                {
                    return string.Empty;
                }
                return HttpContext.Current.Session[atiKey].ToString();
            }
        }
        /// <summary>
        /// Throws when there is no request or session. When no user is stored, it returns a new
        /// empty LoginUser if checkLogion is true, and throws otherwise.
        /// </summary>
        public static LoginUser GetLoginUser(bool checkLogion = false)
        {
            if (HttpContext.Current == null || HttpContext.Current.Session == null)
            {
                throw new InvalidOperationException("找不到当前用户会话");
            }
            if (HttpContext.Current.Session[key] == null)
            {
                if (checkLogion)
                {
                    return new LoginUser();
                }

                throw new InvalidOperationException("当前会话已失效，请重新登录");
            }
            return (LoginUser)HttpContext.Current.Session[key];
        }
        /// <summary>
        /// 修改登录对象
        /// </summary>
        /// <param name="login"></param>
        internal static void ChangeLoginUser(LoginUser login)
        {
            // Overwrites the stored user. It reads HttpContext.Current directly, so it needs a
            // live request with session state.
            HttpContext.Current.Session[key] = login;
        }

        /// <summary>
        /// 设置登录信息
        /// </summary>
        /// <param name="login"></param>
        public static void SetLoginUser(LoginUser login)
        {
            ChangeLoginUser(login);
        }

        /// <summary>
        /// 设置会话登录信息
        /// </summary>
        /// <param name="context"></param>
        /// <param name="login"></param>
        internal static void SetSessionValue(HttpContext context, LoginUser login)
        {
            // A null or empty user id writes nothing, so any id stored earlier under LoginUserKey
            // stays.
            if (!string.IsNullOrEmpty(login.UserId))
            {
                context.Session[LoginUserKey] = login.UserId;
            }
        }
        /// <summary>
        /// 设置Ati日志值
        /// </summary>
        internal static void SetAtiValue()
        {
            if (HttpContext.Current != null && HttpContext.Current.Session != null)
            {
                // Without a request or session nothing is stored, and LogAti returns empty in that
                // case as well.
                HttpContext.Current.Session[atiKey] = HttpHelper.GetAti();
            }
        }
    }
}
