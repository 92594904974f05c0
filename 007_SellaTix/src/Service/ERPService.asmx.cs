/*
 * Exposes two session-less web-service endpoints that read the raw request body, pass it to an API
 * manager and write the manager's string result as the response. ERPApi also hands the query
 * string to ERPApiManager and asks for JSON, while CallaRaApi passes only the body to ApiManager.
 */
using System.Web;
using System.Web.Services;
using SellaTix.InternalApi;
using SellaTix.InternalApi.Utils;
using SellaTix.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SellaTix.Service
{
    /// <summary>
    /// ERPService 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://www.erp-plugin.example/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Script.Services.ScriptService]
    public class ERPService : WebService
    {
        [WebMethod(EnableSession = false)]
        public void ERPApi()
        {
            ERPApiManager o = new ERPApiManager();
            try
            {
                string result = o.Execute(HttpContext.Current.Request.QueryString, ApiUtils.ReadInputStream(), Model.Enumeration.FormatType.JSON);
                ApiUtils.Respone(result);
            }
            catch (ApiException ex)
            {
                // An ApiException becomes a normal response built from its error code and message,
                // so the caller still gets a body. Other exceptions are not caught here.
                ApiUtils.Respone(Utils.StringHelper.SerializeJson(ApiUtils.CreateInfoResponse(ex.ErrorCode, ex.ErrorMsg)));
            }
        }

        [WebMethod(EnableSession = false)]
        public void CallaRaApi()
        {
            ApiManager o = new ApiManager();
            try
            {
                var result = o.Execute(ApiUtils.ReadInputStream());
                ApiUtils.Respone(result);
            }
            catch (ApiException ex)
            {
                // Same conversion as in ERPApi, serialized directly with JsonConvert.
                ApiUtils.Respone(JsonConvert.SerializeObject(ApiUtils.CreateInfoResponse(ex.ErrorCode, ex.ErrorMsg)));
            }
        }
    }
}
