/*
 * Entry point for internal JSON API calls. The raw body is deserialized into ApiSysParam only to
 * check the common fields and resolve the method name. StructureMap then supplies the IApiHandle
 * registered under that name, and the handler receives the full raw string to deserialize and
 * validate itself. Failures before the handler runs are logged with the body and returned as a
 * JSON status response.
 */
using Carpa.Logging;
using SellaTix.InternalApi.Utils;
using SellaTix.Interface;
using SellaTix.Model;
using SellaTix.Model.Api;
using SellaTix.Model.Enumeration;
using SellaTix.Utils;
using Newtonsoft.Json;
using StructureMap;

namespace SellaTix.InternalApi
{
    public class ApiManager
    {
        public string Execute(string postParam)
        {
            try
            {
                ApiSysParam pubParams = StringHelper.DeserializeJson<ApiSysParam>(postParam);
                ApiUtils.CheckCommParamExists(pubParams);
                // The method name must map to an ApiName member, and that member's name is the
                // handler's registration name.
                var methodName = ApiUtils.GetApiName(pubParams.Method).ToString();
                IApiHandle apiHandle = ObjectFactory.GetNamedInstance<IApiHandle>(methodName);
                apiHandle.Param = postParam;
                apiHandle.MethodName = methodName;
                // The handler returns its own serialized errors, so these catch blocks serve the
                // parsing, lookup and checks before it.
                return apiHandle.Execute();
            }
            catch (ApiException ex)
            {
                Log.InfoFormat("接收到的主体参数：{0}", postParam);
                Log.ErrorFormat("调用接口发生错误：{0}", ex.Message);
                var rsp = ApiUtils.CreateInfoResponse(ex.ErrorCode, ex.Message);
                return JsonConvert.SerializeObject(rsp);

            }
            catch (System.Exception ex)
            {
                Log.InfoFormat("接收到的主体参数：{0}", postParam);
                Log.ErrorFormat("调用接口发生错误：{0}", ex.Message);
                var rsp = ApiUtils.CreateInfoResponse(StatusCode.Program_Inner_Error, ex.Message);
                return JsonConvert.SerializeObject(rsp);
            }
        }
    }
}
