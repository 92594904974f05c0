/*
 * Logs a user in from a signed query string. `Initialize` reads the query values into `pageParams`
 * (`GetParam`), then validates them (`CheckParam`). Only then does it pass `Code` to
 * `ERPUserLogin` and store the result for the page. Every check throws a plain `Exception` naming
 * the bad parameter, so a failed check stops `Initialize` before any login is attempted. The
 * signature is recomputed from the same four fields, with the same `AppSecret`, that
 * `Default.GetQQDUrl` signs.
 */
using SellaTix;
using System;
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
using SellaTix.Interface;
using SellaTix.Model.Login;
using SellaTix.Model;

namespace SellaTix
{
    public class ERPLogin : Page<ERPLoginParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            ResultData loginResult = new ResultData();
            GetParam();
            CheckParam();

            LoginUser loginModel = new LoginUser(); //验证账号

            loginModel.UserCode = pageParams.Code;
            loginResult = new LoginHelper().ERPUserLogin(loginModel);

            Context["LoginResult"] = loginResult;
        }

        /// <summary>
        /// 获取参数
        /// </summary>
        private void GetParam()
        {
            pageParams = new ERPLoginParam();

            pageParams.App_Key = Request.QueryString["app_key"];
            pageParams.Code = Request.QueryString["code"];
            pageParams.Sign = Request.QueryString["sign"];
            pageParams.V = Request.QueryString["v"];
            pageParams.Timestamp = Request.QueryString["timestamp"];
        }

        /// <summary>
        /// 检验参数
        /// </summary>
        private void CheckParam()
        {
            // `sign` is not in the required list. When it is missing it is null, so it cannot
            // equal the computed signature in `CheckSign`.
            CheckMustValue(pageParams.App_Key, "app_key");
            CheckMustValue(pageParams.Code, "code");
            CheckMustValue(pageParams.Timestamp, "timestamp");
            CheckMustValue(pageParams.V, "v");

            // The caller's `app_key` must match the company's `AppKey` exactly; the comparison is
            // ordinal and case-sensitive.
            CheckValidValue(LoginHelper.GetCompanyInfo(true).AppKey.Equals(pageParams.App_Key), "appkey");

            DateTime timestamp = DateTime.Now;
            // A timestamp that `DateTime.TryParse` cannot read throws here, before the age check
            // below could use the default value.
            CheckValidValue(DateTime.TryParse(pageParams.Timestamp, out timestamp), "timestamp");

            double totalMinute = (DateTime.Now - timestamp).TotalMinutes;
            // The window is `ValidTimeSpan` minutes on both sides of the server clock. For
            // example, with a span of 10, a timestamp 12 minutes old gives 12 and fails, and one 3
            // minutes in the future gives -3 and passes.
            CheckValidValue(totalMinute >= -DefaultSetting.ValidTimeSpan && totalMinute <= DefaultSetting.ValidTimeSpan, "timestamp");

            CheckValidValue(pageParams.V == "1.0", "v");

            CheckSign();
        }

        /// <summary>
        /// 检验参数必填
        /// </summary>
        /// <param name="value"></param>
        /// <param name="paramName"></param>
        private void CheckMustValue(string value, string paramName)
        {
            if (string.IsNullOrWhiteSpace(value))
            { throw new Exception(string.Format("缺少必要的参数：{0}", paramName)); }
        }

        /// <summary>
        /// 检验签名
        /// </summary>
        private void CheckSign()
        {
            var ht = new HashObject();
            ht["timestamp"] = pageParams.Timestamp;
            ht["code"] = pageParams.Code;
            ht["app_key"] = pageParams.App_Key;
            ht["v"] = pageParams.V;

            string sign = CryptoUtils.CreateSign(ht, LoginHelper.GetCompanyInfo(true).AppSecret);
            // The signature is compared as a plain string, so letter case and encoding must match
            // what `CreateSign` produces.
            CheckValidValue(pageParams.Sign == sign, "sign");
        }

        /// <summary>
        /// 验证参数是否有效
        /// </summary>
        /// <param name="isValid"></param>
        /// <param name="paramName"></param>
        private void CheckValidValue(bool isValid, string paramName)
        {
            if (!isValid)
            { throw new Exception(string.Format("非法的参数：{0}", paramName)); }
        }

    }
}
