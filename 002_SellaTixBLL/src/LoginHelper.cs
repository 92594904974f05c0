/*
 * Handles operator login against the configured database and builds the session's login state.
 * UserLogin checks the database version, looks up the operator, applies a role check and a
 * product-specific password transform, then compares passwords. ERPUserLogin looks up the operator
 * by code only and skips those checks. Both hand the found record to DoUserLogin, which loads
 * company data, the ZT name and operator limits into a LoginUser, stores it in SessionManager and
 * caches the company in a static field. GetCompanyInfo later reads that cache, or rebuilds it from
 * the session or the database.
 */
using System;
using SellaTix.Model;
using SellaTix.Utils;
using SellaTix.BLL.SysSet;
using SellaTix.DAL;
using Carpa.Web.Script;
using SellaTix.Model.Model;
using SellaTix.DAL.SysInfo;
using SellaTix.Model.Login;
using Newtonsoft.Json.Linq;
using System.Linq;
using SellaTix.Model.Enumeration;

namespace SellaTix.BLL
{
    public class LoginHelper
    {
        /// <summary>
        /// erp用账号登陆
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public ResultData ERPUserLogin(LoginUser user)
        {
            var result = new ResultData();
            IHashObject myUser = new HashObject();
            using (var db = new DbHelper(DBManager.ConnectString))
            {
                var dal = new LoginDAL(db);
                // The operator is looked up by code alone with the flag set to true. Unlike
                // UserLogin, there is no version, role or password check before DoUserLogin runs.
                myUser = dal.GetUserInfo(user.UserCode, true);
            }

            // For an unknown code the result is returned early with only CustomData set; IsSuccess
            // is not assigned here.
            if (myUser == null)
            {
                result.CustomData = "登陆错误，系统无该操作员信息";
                return result;
            }
            DoUserLogin(myUser, result);
            result.IsSuccess = true;
            return result;


        }
        /// <summary>
        /// 根据登录账号和密码获取用户信息
        /// </summary>
        /// <param name="loginInfo"></param>
        /// <returns></returns>
        public ResultData UserLogin(LoginModel loginInfo)
        {
            var result = new ResultData();


            using (var db = new DbHelper(DBManager.ConnectString))
            {
                var sysDataDal = new SysInfoDAL(db);

                try
                {
                    // Only the first two dot-separated parts are compared. A stored "3.3.7" gives
                    // "3.3" and passes, while "3.2.9" or a bare "3" fails against "3.3".
                    var sysversion = sysDataDal.GetInfo("Version");
                    var versionsplit = sysversion.Split(new[] { '.' });
                    var coreversionsplit = "3.3.0".Split(new[] { '.' });
                    //覆盖小于2位版本号判断
                    if (!string.Join(".", coreversionsplit.Take(2)).Equals(string.Join(".", versionsplit.Take(2))))
                    {
                        result.IsSuccess = false;
                        result.CustomData = "数据库版本和程序版本不一致！";
                        return result;
                    }
                }
                catch (Exception)
                {
                    // Any exception while reading or splitting the Version value, such as a
                    // missing value making Split throw, is reported as the same version mismatch.
                    result.IsSuccess = false;
                    result.CustomData = "数据库版本和程序版本不一致！";
                    return result;
                }

                var dal = new LoginDAL(db);
            // Which GetUserInfo overload is used depends on the product setting: for two products
            // the entered password goes to the DAL, and the others pass false instead.
            var userInfo = DefaultSetting.Product == Model.Enumeration.ERPProduct.仓妹 
                || DefaultSetting.Product == Model.Enumeration.ERPProduct.仓妹欧朋瑞 ? dal.GetUserInfo(loginInfo.UserCode, loginInfo.Password) : dal.GetUserInfo(loginInfo.UserCode, false);

                //判断该用户是否有系统角色
                if (userInfo != null &&
                !new RoleBLL().HasRole(userInfo.GetValue<string>("ElyID", string.Empty))
                && !((DefaultSetting.Product == Model.Enumeration.ERPProduct.LorveVia || DefaultSetting.Product == Model.Enumeration.ERPProduct.Carpa || DefaultSetting.Product == Model.Enumeration.ERPProduct.FoolShare || DefaultSetting.Product == Model.Enumeration.ERPProduct.华旺 || DefaultSetting.Product == Model.Enumeration.ERPProduct.千丰定制)
                && userInfo.GetValue<string>("leveal") == "0")
                && !((DefaultSetting.Product == Model.Enumeration.ERPProduct.仓妹
                || DefaultSetting.Product == Model.Enumeration.ERPProduct.仓妹欧朋瑞) && userInfo.GetValue<string>("ismanager") == "1")
                && !(DefaultSetting.Product == Model.Enumeration.ERPProduct.亿达ERP && new string[] { "1" }.Contains(userInfo.GetValue<string>("leveal")))
                )
                {
                    // This is reached only when the user exists, RoleBLL.HasRole is false, and the
                    // user is not an admin under the product rule. DoUserLogin uses the same rule
                    // for IsAdmin, and GetAdminUser uses it as its filter. An admin with no role
                    // may still log in.
                    result.IsSuccess = false;
                    result.CustomData = "登录失败，原因：该操作员不属于任何角色！";
                    return result;
                }
                if (userInfo != null)
                {
                    // Only the first matching branch runs. Each branch either rewrites the
                    // caller's LoginModel.Password in place or trims the stored password, so the
                    // comparison below sees matching forms.
                    if (DefaultSetting.Product == Model.Enumeration.ERPProduct.亿达ERP && !string.IsNullOrWhiteSpace(loginInfo.Password))
                    {
                        // This branch runs only for a non-blank entry. It stores the lowercase MD5
                        // text of the entered password, so a stored hash must also be lowercase to
                        // match.
                        loginInfo.Password = CryptoUtils.MD5Encoding(loginInfo.Password).ToLower();
                    }
                    else if (DefaultSetting.Product == Model.Enumeration.ERPProduct.华旺 && userInfo.GetValue<bool>("IsEncrypt", false))
                    {
                        // This branch applies when the record's IsEncrypt flag is true. It
                        // computes MD5 twice, lowercasing each result, and treats a null entry as
                        // the empty string.
                        loginInfo.Password = CryptoUtils.MD5Encoding(CryptoUtils.MD5Encoding(loginInfo.Password ?? string.Empty).ToLower()).ToLower();
                    }
                    else if (DefaultSetting.Product == Model.Enumeration.ERPProduct.FoolShare && userInfo.GetValue<bool>("IsEncrypt", false))
                    {
                        loginInfo.Password = CryptoUtils.MD5Encoding(loginInfo.Password ?? string.Empty).ToLower();
                    }
                    else if (DefaultSetting.Product == Model.Enumeration.ERPProduct.千丰定制)
                    {
                        // The stored password is trimmed of NUL characters at both ends before the
                        // comparison; the entered password is left unchanged.
                        userInfo["Password"] = userInfo.GetValue<string>("Password", string.Empty).Trim('\0');
                    }
                    if (DefaultSetting.Product == Model.Enumeration.ERPProduct.仓妹 || DefaultSetting.Product == Model.Enumeration.ERPProduct.仓妹欧朋瑞)
                    {
                        // The entry is cleared, so the comparison below passes only when the
                        // record's Password value is exactly the empty string.
                        loginInfo.Password = string.Empty;
                    }
                    var pwd = userInfo.GetValue<string>("Password");
                    // string.Equals here is ordinal and case-sensitive, so any case difference in
                    // a hash counts as a wrong password.
                    if (!string.Equals(pwd, loginInfo.Password))
                    {
                        result.IsSuccess = false;
                        result.CustomData = "账号或密码错误!";
                    }
                    else
                    {

                        // DoUserLogin fills the session and the company cache before Data and
                        // IsSuccess are set on the result.
                        DoUserLogin(userInfo, result);

                        //说明已经登录成功了
                        result.Data = "Default.htm"; //登录以后默认显示...
                        result.IsSuccess = true;
                    }
                }
                else
                {
                    // An unknown user gets the same message as a wrong password.
                    result.IsSuccess = false;
                    result.CustomData = "账号或密码错误!";
                }
            }
            return result;
        }

        /// <summary>
        /// 根据用户代码获用户信息
        /// </summary>
        /// <param name="userCode"></param>
        /// <returns></returns>
        public static IHashObject GetUserInfo(string userCode)
        {
            IHashObject userInfo = null;
            using (var db = new DbHelper(DBManager.ConnectString))
            {
                var dal = new LoginDAL(db);
                // The lookup uses the code with the flag false and does not touch the session. It
                // returns whatever the DAL gives, which may be null.
                userInfo = dal.GetUserInfo(userCode, false);
            }

            return userInfo;
        }

        /// <summary>
        /// 获取所有的操作员信息
        /// </summary>
        /// <returns></returns>
        public IHashObjectList GetAllLoginUser()
        {
            using (var db = new DbHelper(DBManager.ConnectString))
            {
                var dal = new LoginDAL(db);
                return dal.GetAllLoginUser();
            }
        }

        /// <summary>
        /// 获取admin权限的人的信息
        /// </summary>
        /// <returns></returns>
        public IHashObject GetAdminUser()
        {
            // Select is lazy, so each user is fetched again with its own connection only until
            // FirstOrDefault finds the first one matching the admin rule.
            IHashObject managerUser = GetAllLoginUser().Select(x =>
            {
                IHashObject u = null;
                using (var db = new DbHelper(DBManager.ConnectString))
                {
                    var dal = new LoginDAL(db);
                    u = dal.GetUserInfo(x.GetValue<string>("UserCode", string.Empty), false);
                }
                return u;
            }).FirstOrDefault(x => x != null && ((DefaultSetting.Product == Model.Enumeration.ERPProduct.LorveVia || DefaultSetting.Product == Model.Enumeration.ERPProduct.Carpa || DefaultSetting.Product == Model.Enumeration.ERPProduct.FoolShare || DefaultSetting.Product == Model.Enumeration.ERPProduct.华旺 || DefaultSetting.Product == Model.Enumeration.ERPProduct.千丰定制) && x.GetValue<string>("leveal") == "0" || (DefaultSetting.Product == Model.Enumeration.ERPProduct.仓妹 || DefaultSetting.Product == Model.Enumeration.ERPProduct.仓妹欧朋瑞) && x.GetValue<string>("ismanager") == "1" || (DefaultSetting.Product == Model.Enumeration.ERPProduct.亿达ERP && new string[] { "1" }.Contains(x.GetValue<string>("leveal"))))
            );
            // The result is null when no user satisfies the rule for the current product.
            return managerUser;
        }
        public void DoUserLogin(IHashObject userInfo, ResultData data)
        {
            CompanyInfo company = null;

            var ztName = string.Empty;
            using (var db = new DbHelper(DBManager.ConnectString))
            {
                var SysInfoDal = new SysInfoDAL(db);
                // The company record may be null; the initializer below reads it through
                // null-conditionals, so AppKey, AppSecret and CompanyName then stay null.
                company = SysInfoDal.CompanyInfo();
                ztName = new SellaTix.DAL.SysSet.SysDataDAL(db).GetCurrentZTName();
            }

          
            // 设置登录信息
            var userLogin = new LoginUser
            {
                UserName = userInfo.GetValue<string>("ElyName"),
                UserId = userInfo.GetValue<string>("ElyID"),

                UserCode = userInfo.GetValue<string>("ElyCode"),
                ConnectionString = DBManager.ConnectString,
                AppSecret = company?.AppSecret,
                AppKey = company?.AppKey,
                CompanyName = company?.CompanyName,
                IsAdmin = (DefaultSetting.Product == Model.Enumeration.ERPProduct.LorveVia 
                || DefaultSetting.Product == Model.Enumeration.ERPProduct.Carpa 
                || DefaultSetting.Product == Model.Enumeration.ERPProduct.FoolShare
                || DefaultSetting.Product == Model.Enumeration.ERPProduct.华旺
                || DefaultSetting.Product == Model.Enumeration.ERPProduct.千丰定制)
                 && userInfo.GetValue<string>("leveal") == "0" || (DefaultSetting.Product == Model.Enumeration.ERPProduct.仓妹 
                                             || DefaultSetting.Product == Model.Enumeration.ERPProduct.仓妹欧朋瑞) && userInfo.GetValue<string>("ismanager") == "1" || (DefaultSetting.Product == Model.Enumeration.ERPProduct.亿达ERP && new string[] { "1" }.Contains(userInfo.GetValue<string>("leveal"))),
                ZTName = ztName,
            };
            // Operator limits are loaded on a second connection, keyed by the UserId taken from
            // the ElyID field above.
            using (var db = new DbHelper(DBManager.ConnectString))
            {
                var loginDal = new LoginDAL(db);
                userLogin.Limit = loginDal.GetOperLimit(userLogin.UserId);
            }


            // The company goes into the process-wide static cache, replacing any earlier value, so
            // later GetCompanyInfo calls return it without reading the session or the database.
            SetCompanyInfo(company);
            SessionManager.SetLoginUser(userLogin);

        }
        /// <summary>
        /// 退出登录
        /// </summary>
        public void LoginOut()
        {

        }

        /// <summary>
        /// A single static value is shared across all requests and users. It is set by
        /// SetCompanyInfo or filled lazily by GetCompanyInfo.
        /// </summary>
        private static CompanyInfo companyInfo = null;

        public static void SetCompanyInfo(CompanyInfo info)
        {
            companyInfo = info;
        }
        public static CompanyInfo GetCompanyInfo(bool throwException = true)
        {
            // When a value is already cached, the session and the database are not consulted, even
            // if the cached keys are empty.
            if (companyInfo != null)
            {
                if (string.IsNullOrEmpty(companyInfo?.AppKey) || string.IsNullOrEmpty(companyInfo?.AppSecret))
                {
                    if (throwException)
                    {
                        throw new CallaRaException("业务同步中心还没有绑定全渠道公司");
                    }
                }
                return companyInfo;
            }
            // When nothing is cached, the logged-in user's copy of the company fields is used;
            // without a login, the value is read from the database.
            if (SessionManager.IsLogin)
            {
                var user = SessionManager.GetLoginUser(false);
                companyInfo = new CompanyInfo
                {
                    CompanyName = user.CompanyName,
                    AppKey = user.AppKey,
                    AppSecret = user.AppSecret
                };
            }
            else
            {
                using (var db = new DbHelper(DBManager.ConnectString))
                {
                    var SysInfoDal = new SysInfoDAL(db);
                    companyInfo = SysInfoDal.CompanyInfo();
                }
            }
            // The new value is cached before this check, so a later call fails the same way. With
            // throwException false the caller may get null or an object with empty keys.
            if (string.IsNullOrEmpty(companyInfo?.AppKey) || string.IsNullOrEmpty(companyInfo?.AppSecret))
            {
                if (throwException)
                {
                    throw new CallaRaException("业务同步中心还没有绑定全渠道公司");
                }
            }
            return companyInfo;
        }

        public IHashObject GetProcudtInfo()
        {
            // Four system settings are read into one hash, and each missing setting becomes an
            // empty string.
            IHashObject product = new HashObject();
            using (var db = new DbHelper(DBManager.ConnectString))
            {
                var sysDal = new SysInfoDAL(db);
                product["ProductType"] = sysDal.GetInfo("ProductType") ?? string.Empty;
                product["IsWMS"] = sysDal.GetInfo("IsWMS") ?? string.Empty;
                product["IsPrint"] = sysDal.GetInfo("IsPrint") ?? string.Empty;
                product["IsMemberSync"] = sysDal.GetInfo("IsMemberSync") ?? string.Empty;
            }
            // The stored IsMemberSync value is replaced with the integer 1, so callers always see
            // 1 for it.
            product["IsMemberSync"] = 1;
           
            return product;
        }
    }
}
