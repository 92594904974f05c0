/*
 * Runs internal API requests whose entire payload arrives as one JSON string in Param. Execute
 * deserializes it into the typed ApiParam, then runs DoCheckParameters, then DoCheckSign, then the
 * subclass's DoExecute, and serializes that response to JSON. An ApiException becomes a JSON
 * response carrying its own code and message and is traced. Any other exception becomes
 * Program_Inner_Error with the exception message and is logged as an error. Param must be set
 * before Execute, and ApiParam only holds a value once Execute has deserialized it.
 */
using Carpa.Logging;
using SellaTix.InternalApi.Utils;
using SellaTix.Interface;
using SellaTix.Model;
using SellaTix.Model.Api;
using SellaTix.Model.Enumeration;
using SellaTix.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace SellaTix.InternalApi.ApiHandle
{
    public abstract class AbstractApiHandle<T> : IApiHandle where T : ApiSysParam
    {
        /// <summary>
        /// Each handler instance gets a log group named by a fresh GUID in N format (32 hex digits,
        /// no hyphens).
        /// </summary>
        protected LogGroup _logGroup = new LogGroup(Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Format templates whose {0} receives a parameter name; MISMATCH is used for
        /// company-binding failures.
        /// </summary>
        protected const string MISSING = "缺少必须的参数: {0}.";
        protected const string EMPTY = "参数【{0}】不能为空.";
        protected const string INVALID = "非法的参数: {0}.";
        protected const string MISMATCH = "公司信息不匹配: {0}";

        /// <summary>
        /// Null until Execute deserializes Param, so the check methods and DoExecute rely on
        /// Execute having run first.
        /// </summary>
        protected T ApiParam;
        protected abstract ApiResponse DoExecute();

        public string MethodName { get; set; }

        public string Param { get; set; }
        public string Execute()
        {


            string result = string.Empty;
            try
            {
                ApiParam = JsonConvert.DeserializeObject<T>(Param);
                // Order matters: the parameter check confirms the token that DoCheckSign then uses
                // as the signing key, and DoExecute runs only when both checks pass.
                DoCheckParameters();
                DoCheckSign();
                result = JsonConvert.SerializeObject(DoExecute());

            }
            catch (ApiException ex)
            {
                // Validation failures go back to the caller with their own status code and are
                // traced rather than logged as errors.
                result = JsonConvert.SerializeObject(ApiUtils.CreateInfoResponse(ex.ErrorCode, ex.Message));
                _logGroup.TraceApi(MethodName, Param, result);
            }
            catch (System.Exception ex)
            {
                result = JsonConvert.SerializeObject(ApiUtils.CreateInfoResponse(StatusCode.Program_Inner_Error, ex.Message));
                _logGroup.Error(ex, "内部接口崩溃，接口名：{0}，入参：{1}，出参：{2}", MethodName, Param, result);
            }
            return result;
        }

        /// <summary>
        /// 检查授权、key及请求合法性，继承层扩展重写该方法可以覆盖默认的验证方式
        /// </summary>
        protected virtual void DoCheckParameters()
        {
            if (string.IsNullOrEmpty(ApiParam.AppKey))
            {
                throw new ApiException(StatusCode.Required_Arguments_Empty, string.Format(MISSING, "appKey"));
            }
            if (string.IsNullOrEmpty(ApiParam.Token))
            {
                throw new ApiException(StatusCode.Required_Arguments_Empty, string.Format(MISSING, "token"));
            }

            CompanyInfo info=null;
            try {
                // Any exception while loading the bound company is reported as a company mismatch
                // instead of an internal error.
                info = BLL.LoginHelper.GetCompanyInfo(true);
            }
            catch { throw new ApiException(StatusCode.Invalid_CompanyInfo, string.Format(MISMATCH, "未绑定")); }
            
            // Both values must equal the bound company's AppKey and AppSecret exactly, as ordinal,
            // case-sensitive string comparisons.
            if (ApiParam.AppKey != info.AppKey)
            {
                throw new ApiException(StatusCode.Invalid_CompanyInfo, string.Format(MISMATCH, "appKey"));
            }
            if (ApiParam.Token != info.AppSecret)
            {
                throw new ApiException(StatusCode.Invalid_CompanyInfo, string.Format(MISMATCH, "token"));
            }

            // Runs the attribute checks on ApiParam, recursing into nested models and model lists.
            ApiUtils.CheckParam(ApiParam);
        }
        protected virtual void DoCheckSign()
        {
                // The timestamp must lie within DefaultSetting.ValidTimeSpan minutes of local
                // server time on either side. For example, with 10 minutes, a stamp of 10:00
                // passes at any server time from 09:50 to 10:10. A string that cannot be parsed
                // throws and ends in the generic catch.
                DateTime time = Convert.ToDateTime(ApiParam.TimeStamp);
                DateTime now = DateTime.Now;
                if (time < now.AddMinutes(-DefaultSetting.ValidTimeSpan) || time > now.AddMinutes(DefaultSetting.ValidTimeSpan))
                {
                    throw new ApiException(StatusCode.Invalid_TimeStamp, "业务同步中心时间与服务器不一致");
                }

            string clientSign = ApiParam.Sign;
            //移除sign
            var keyUp = StringHelper.DeserializeJson<Dictionary<string, object>>(Param);
            keyUp.Remove("sign");
            // The signature is recomputed over the raw JSON fields minus sign, keyed by the token,
            // and must match the client's sign.
            if (!CryptoUtils.CreateSign(keyUp, ApiParam.Token).Equals(clientSign))
            {
                throw new ApiException(StatusCode.Invalid_Sign, string.Format(INVALID, "sign"));
            }
        }
    }
}
