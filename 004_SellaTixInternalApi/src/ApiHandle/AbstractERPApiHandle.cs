/*
 * Runs ERP API requests: system parameters arrive as URL parameters in UrlParam, and the business
 * payload arrives as a JSON or XML body in BodyParam. The caller sets UrlParam, BodyParam, Format
 * and MethodName before calling Execute. Execute runs DoCheckParameters, which validates app_key,
 * loads the secret and deserializes the body into ApiParam. It then runs DoCheckSign, which checks
 * the timestamp window and the signature over the URL parameters plus the body. Only after both
 * does it call DoExecute. Errors become an ApiResponse, and every response is serialized as JSON
 * when Format is JSON and as XML otherwise. The GetApiParam helpers let subclasses read typed URL
 * values with defaults.
 */
using Carpa.Logging;
using Carpa.Web.Script;
using SellaTix.InternalApi.Utils;
using SellaTix.Interface;
using SellaTix.Model;
using SellaTix.Model.Enumeration;
using SellaTix.Utils;
using System;
using System.Collections.Generic;
using System.Web;

namespace SellaTix.InternalApi.ApiHandle
{
    public abstract class AbstractERPApiHandle<T> : IERPApiHandle where T : BaseModel
    {
        protected const string MISSING = "缺少必须的参数: {0}.";
        protected const string EMPTY = "参数【{0}】不能为空.";
        protected const string INVALID = "非法的参数: {0}.";
        protected IHashObject urlParam;
        public IHashObject UrlParam
        {
            get { return urlParam; }
            set { urlParam = value; }
        }
        protected string companyName;
        /// <summary>
        /// Set only once DoCheckParameters has read app_key, and appended to error log lines.
        /// </summary>
        private string appKeyStr;
        protected string sign;
        /// <summary>
        /// Filled from the bound company in DoCheckParameters and used as the signing key, so
        /// DoCheckSign must run after it.
        /// </summary>
        protected string appSecret;
        public FormatType Format { get; set; }
        protected string bodyParam;
        public string BodyParam { get { return bodyParam; } set { bodyParam = value; } }
        protected int product;
        public string MethodName { get; set; }

        protected T ApiParam;
        protected long appKey = 0;
        protected abstract ApiResponse DoExecute();

        public string Execute()
        {
            ApiResponse result = null;
            try
            {
                this.DoCheckParameters();
                this.DoCheckSign();
                result = DoExecute();
            }
            catch (ApiException ex)
            {
                // A timestamp failure is logged unless product equals Licsense流量控制; every other
                // ApiException is returned without logging.
                if (product != (int)ProductFormType.Licsense流量控制 && ex.ErrorCode == (int)StatusCode.Invalid_TimeStamp)
                {
                    Log.InfoFormat("接收到的主体参数：{0}", bodyParam);
                    Log.ErrorFormat(string.Format("接口系统错误：{0}{1}", ex.Message, appKeyStr));
                }
                result = ApiUtils.CreateInfoResponse(ex.ErrorCode, ex.Message);
            }
            catch (System.Exception ex)
            {
                Log.InfoFormat("接收到的主体参数：{0}", bodyParam);
                Log.ErrorFormat(string.Format("接口系统错误：{0}{1}", ex.Message, appKeyStr));
                // Unlike the ApiException path, the exception message is not passed to the caller,
                // only a fixed text.
                result = ApiUtils.CreateInfoResponse(StatusCode.Program_Inner_Error, string.Format("程序内部错误"));
            }
            // Every format other than JSON yields XML.
            if (Format != FormatType.JSON)
            {
                return result.SerializeXml();
            }
            return result.SerializeJson();
        }
        /// <summary>
        /// 检查授权、key及请求合法性，继承层扩展重写该方法可以覆盖默认的验证方式
        /// </summary>
        protected virtual void DoCheckParameters()
        {
            if (!UrlParam.ContainsKey("app_key"))
            {
                throw new ApiException(StatusCode.Missing_Required_Arguments, string.Format(AbstractERPApiHandle<T>.MISSING, "app_key"));
            }
            appKeyStr = UrlParam.GetValue<string>("app_key");
            if (string.IsNullOrWhiteSpace(appKeyStr))
            {
                throw new ApiException(StatusCode.Required_Arguments_Empty, string.Format(AbstractERPApiHandle<T>.EMPTY, "app_key"));
            }
            var info = BLL.LoginHelper.GetCompanyInfo(true);
            // A null company, a null AppKey or a different key all make the expression not true,
            // so each fails as an invalid app_key.
            if (info?.AppKey?.Equals(appKeyStr) != true)
            {
                throw new ApiException(StatusCode.Invalid_Arguments, string.Format(AbstractERPApiHandle<T>.INVALID, "app_key"));
            }

            appSecret = info.AppSecret;

            // The body is deserialized only after app_key has been accepted.
            this.DoGetBodyParam();
        }
        protected virtual void DoGetBodyParam()
        {
            try
            {
                if (Format == FormatType.XML)
                {
                    ApiParam = StringHelper.DeserializeXml<T>(BodyParam);
                }
                else
                {
                    ApiParam = StringHelper.DeserializeJson<T>(BodyParam);
                }
            }
            catch (System.Exception)
            {
                // Any deserialization exception is mapped to Invalid_Xml or Invalid_JsonData,
                // chosen by Format.
                throw new ApiException(Format == FormatType.XML ? (int)StatusCode.Invalid_Xml : (int)StatusCode.Invalid_JsonData, "请求数据格式错误");

            }
        }
        protected virtual void DoGetZTAndSecret()
        {

        }
        protected virtual void DoCheckSign()
        {
                // The timestamp must fall within DefaultSetting.ValidTimeSpan minutes either side
                // of local server time.
                DateTime? time = urlParam.GetValue<DateTime?>("timestamp");
                DateTime now = DateTime.Now;
                if (time < now.AddMinutes(-DefaultSetting.ValidTimeSpan) || time > now.AddMinutes(DefaultSetting.ValidTimeSpan))
                {
                    throw new ApiException(StatusCode.Invalid_TimeStamp, "客户端系统时间与服务器不一致");
                }

            sign = urlParam.GetValue<string>("sign");
            // sign is removed from urlParam itself, so later reads of UrlParam in this handler no
            // longer see it. The remaining URL parameters plus the raw body are then signed with
            // appSecret.
            urlParam.Remove("sign");
            string waitForSing;
            if (!CryptoUtils.CreateSign(urlParam, appSecret, out waitForSing, bodyParam).Equals(sign))
            {
                // The pre-sign string is logged so that signature mismatches can be compared with
                // the client's input.
                Log.Info("签名错误,签名前字符串: " + waitForSing);
                throw new ApiException(StatusCode.Invalid_Sign, "签名错误");
            }
        }

        /// <summary>
        /// 从ERApi参数中获取指定类型的数值
        /// </summary>
        /// <typeparam name="Tparam"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        protected Tparam GetMustApiParam<Tparam>(string key)
        {
            // Lookup uses the lowercased key, so callers may pass any case. A missing key and a
            // blank value both carry the Missing_Required_Arguments code, but they use different
            // message templates.
            key = key.ToLower();
            if (!urlParam.ContainsKey(key))
            {
                throw new ApiException(StatusCode.Missing_Required_Arguments, string.Format(AbstractERPApiHandle<T>.MISSING, key));
            }
            if (string.IsNullOrWhiteSpace(urlParam[key].ToString()))
            {
                throw new ApiException(StatusCode.Missing_Required_Arguments, string.Format(AbstractERPApiHandle<T>.EMPTY, key));
            }
            return GetApiParam<Tparam>(key);
        }

        /// <summary>
        /// 从ApiMessage参数中获取指定类型的数值
        /// </summary>
        /// <typeparam name="Tparam"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        protected Tparam GetApiParam<Tparam>(string key)
        {
            return this.GetApiParam<Tparam>(key, null);
        }

        /// <summary>
        /// 从ApiMessage参数中获取指定类型的数值
        /// </summary>
        /// <typeparam name="Tparam"></typeparam>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        protected Tparam GetApiParam<Tparam>(string key, object defaultValue)
        {
            key = key.ToLower();
            object value = null;
            if (urlParam.ContainsKey(key))
            {
                value = urlParam[key];
                // DBNull is treated the same as an absent key.
                if (value == DBNull.Value)
                {
                    value = null;
                }
            }
            if (value == null)
            {
                // Fallback order: the given default first, then 0 for value types, then an empty
                // string for string; any other reference type stays null.
                if (defaultValue != null)
                {
                    value = defaultValue;
                }
                else if (typeof(Tparam).IsSubclassOf(typeof(ValueType)))
                {
                    // A boxed int 0 that ChangeType then converts to the target type, for example
                    // 0m for decimal or false for bool.
                    value = 0;
                }
                else if (typeof(Tparam) == typeof(string))
                {
                    value = string.Empty;
                }
            }
            try
            {
                if (typeof(Tparam).IsEnum)
                {
                    // Enums go through Convert.ToInt32, so "3" or 3 both yield the member with
                    // value 3. Enum.ToObject does not check that value is defined.
                    return (Tparam)Enum.ToObject(typeof(Tparam), Convert.ToInt32(value));
                }
                else
                {
                    return (Tparam)Convert.ChangeType(value, typeof(Tparam));
                }
            }
            catch
            {
                // Any conversion failure is reported as an invalid argument that names the key.
                throw new ApiException(StatusCode.Invalid_Arguments, string.Format(AbstractERPApiHandle<T>.INVALID, key));
            }
        }
    }
}
