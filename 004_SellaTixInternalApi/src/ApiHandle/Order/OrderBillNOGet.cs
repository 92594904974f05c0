/*
 * Forwards a request to an ERP web-service endpoint. The signing fields taken from UrlParam become
 * the query string, and the postParam value becomes the UTF-8 POST body. CreateParms builds that
 * field set, and DoExecute sends the request and returns an OrderBillNOGetResponse. Exceptions
 * raised while sending or reading are logged and turned into a Program_Inner_Error response.
 * OrderGetHandle in the same namespace has no members.
 */
using SellaTix.Model;
using SellaTix.Model.Entity.Order;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Response.Order;
using SellaTix.Utils;
using Carpa.Web.Script;
using StructureMap;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using SellaTix.BLL;
using SellaTix.BLL.Order;
namespace SellaTix.InternalApi.ApiHandle.Order
{
    /// <summary>
    /// 生成出库单据编号
    /// </summary>
    [Pluggable("PlugIn_ERP_Order_BillNO_Get")]
    public class OrderBillNOGetHandle : AbstractERPApiHandle<BaseModel>
    {

        protected override ApiResponse DoExecute()
        {


            var urlParams = UrlParam;
            var gwUrl = "http://localhost:2117/Service/ERPService.asmx/ERPApi";

            var parms = new Dictionary<string, string>(CreateParms(urlParams));
            // Each value is URL-encoded but the keys are not. Pairs are written as key=value and
            // joined with &, for example method=a&timestamp=b. Trim('&') only strips separators at
            // the ends.
            string requestUrl = gwUrl + string.Format("?{0}", string.Join("&", parms.Select(c => string.Format("{0}={1}", c.Key, HttpUtility.UrlEncode(c.Value)))).Trim('&'));
            GC.Collect();
            //创建请求      
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(requestUrl);
            byte[] payload;
            // A null postParam throws here, before the try block, so the caller gets an exception
            // rather than an error response.
            payload = System.Text.Encoding.UTF8.GetBytes(urlParams["postParam"].ToString());

            // The timeout is in milliseconds. 1000 * 600000 is 600,000,000 ms, about 6.9 days,
            // which still fits in an int.
            httpWebRequest.Timeout = 1000 * 600000;
            httpWebRequest.Method = "POST";
            // ContentLength must equal the number of bytes written below, not the number of
            // characters, because UTF-8 can use several bytes for one character.
            httpWebRequest.ContentLength = payload.Length;

            try
            {
                using (Stream stream = httpWebRequest.GetRequestStream())
                {
                    stream.Write(payload, 0, payload.Length);
                }

                //读取反馈信息   
                using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                {
                    // The reply is read but not used; an empty response object is returned
                    // on success, and failures are logged and answered with code -1008.
                    StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream(), System.Text.Encoding.UTF8);
                    var ret = streamReader.ReadToEnd();

                    return new OrderBillNOGetResponse();
                }
            }
            catch (Exception e)
            {
                // The log gets both the message and the full exception text, while the caller sees
                // only e.Message.
                LogUtils.ErrorFormat("生成出库单据编号接口发生错误。提示信息：{0}，详细错误信息：{1}", e.Message, e.ToString());
                return new OrderBillNOGetResponse { Code = (int)StatusCode.Program_Inner_Error, Message = "程序内部错误。原因：" + e.Message };
            }
        }

        /// <summary>
        /// All six keys read from data must be present with non-null values, because ToString is
        /// called on each one. The sign entry is taken from sign, not from data.
        /// </summary>
        private IDictionary<string, string> CreateParms(IHashObject data)
        {
            var dic = new Dictionary<string, string>();
            dic.Add("method", data["method"].ToString());
            dic.Add("timestamp", data["timestamp"].ToString());
            dic.Add("format", data["format"].ToString());
            dic.Add("app_key", data["app_key"].ToString());
            dic.Add("v", data["v"].ToString());
            dic.Add("sign_method", data["sign_method"].ToString());
            dic.Add("sign", sign);
            return dic;
        }









    }

    class OrderGetHandle
    {



    }
}
