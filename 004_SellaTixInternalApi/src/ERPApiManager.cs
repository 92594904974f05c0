/*
 * Entry point for ERP API calls. The URL parameter collection is converted to an IHashObject, and
 * its common parameters are checked against the expected format. The method is resolved to a named
 * IERPApiHandle from StructureMap. The handler then receives the URL parameters, the raw body, the
 * format and the method name before Execute runs. Errors raised outside the handler are serialized
 * in the requested format, and every request is logged at the end.
 */
using Carpa.Logging;
using Carpa.Web.Script;
using SellaTix.InternalApi.Utils;
using SellaTix.Interface;
using SellaTix.Model;
using SellaTix.Model.Enumeration;
using SellaTix.Utils;
using StructureMap;
using System.Collections.Specialized;

namespace SellaTix.InternalApi
{
    public class ERPApiManager
    {
        public string Execute(NameValueCollection urlParam, string postParam, FormatType format = FormatType.JSON)
        {
            
            string result = string.Empty;
            try
            {
                IHashObject pubParams = ConvertUtils.ConvertNameValueCollection(urlParam);
                ApiUtils.CheckCommParamExists(pubParams, format);
                // The method value goes through the same name-to-enum mapping as the internal API.
                var methodName = ApiUtils.GetApiName(pubParams["method"]).ToString();
                IERPApiHandle apiHandle = ObjectFactory.GetNamedInstance<IERPApiHandle>(methodName);
                apiHandle.UrlParam = pubParams;
                apiHandle.BodyParam = postParam;
                apiHandle.Format = format;
                apiHandle.MethodName = methodName;
                result = apiHandle.Execute();
                return result;
            }
            catch (ApiException ex)
            {
                Log.InfoFormat("接收到的主体参数：{0}", postParam);
                Log.ErrorFormat("调用接口发生错误：{0}", ex.Message);
                var rsp = ApiUtils.CreateInfoResponse(ex.ErrorCode, ex.Message);
                // Error responses are JSON only for the JSON format; every other format gets XML.
                return format == FormatType.JSON
                    ? rsp.SerializeJson()
                    : rsp.SerializeXml();
            }
            catch (System.Exception ex)
            {
                Log.InfoFormat("接收到的主体参数：{0}", postParam);
                Log.ErrorFormat("调用接口发生错误：{0}", ex.Message);
                var rsp = ApiUtils.CreateInfoResponse(StatusCode.Program_Inner_Error, ex.Message);

                return format == FormatType.JSON
                    ? rsp.SerializeJson()
                    : rsp.SerializeXml();
            }
            finally
            {
                // Runs on every path; result stays empty when an exception was caught, because the
                // catch blocks return without assigning it.
                Log.Info($"消息日志:请求UrlParam:{urlParam}\r\n,body:{postParam}\r\n,返回{result}");
            }

        }
    }
}
