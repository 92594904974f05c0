/*
 * Static helpers for an ASP.NET request: they read the host, URL, client and server IPs, session
 * id and the _ati cookie from HttpContext.Current, keep values in the logical call context,
 * download bytes, and post signed calls to the API at apiUrl. The DoPost variants share one path.
 * Each fills a HashObject with method, timestamp, app key, secret and JSON body and passes it to
 * CreateParms. CreateParms copies the non-null values through GetParameters, computes a sign and
 * removes the secret and body. The remaining pairs form the query string, and the JSON is sent as
 * a UTF-8 POST body. The two ERP variants throw on specific response codes, while the others
 * return the raw text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Web;
using Carpa.Logging;
using Carpa.Web.Script;
using ApiTest;
using Carpa.Web.Common;
using SellaTix.Model;
using SellaTix.Model.Entity.CompanyBind;

namespace SellaTix.Utils
{
    /// <summary>
    /// Http帮助工具类
    /// </summary>
    public class HttpHelper
    {
        //http帮助工具实例
        private static HttpHelper instance;
        //线程锁对象
        private static readonly object lockObj = new object();
        /// <summary>
        /// 获取Http帮助工具实例
        /// </summary>
        public static HttpHelper Instance
        {
            // Creates the shared instance lazily with double-checked locking. The outer null test
            // skips the lock once the instance exists, and the inner test stops two threads that
            // both saw null from each creating one.
            get
            {
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new HttpHelper();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Cookie中ati的Key
        /// </summary>
        private const string atiCookie = "_ati";
        /// <summary>
        /// 获取cookie的最大尝试次数
        /// </summary>
        private const int maxTry = 3;
        /// <summary>
        /// API地址，测试到正式需要改动
        /// </summary>
        public static readonly string apiUrl = System.Configuration.ConfigurationManager.AppSettings["ApiUrl"] ?? "https://openapi.sync-center.example";
        /// <summary>
        /// Only apiUrl is used by the request methods here; every DoPost variant builds its URL
        /// from apiUrl, so switching environments means changing that field (the ApiUrl app setting).
        /// </summary>
        public static readonly string qqdUrl = "https://www.sync-center.example";

        /// <summary>
        /// 二进制流接口
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static byte[] HttpDownloadFile(string url)
        {
            // Reads the response in 1024-byte chunks into a MemoryStream. Any exception, including
            // an HTTP error status raised by GetResponse, returns an empty array, so callers
            // cannot tell a failure from an empty body.
            try
            {
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                byte[] bytes = new byte[1024];
                using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                using (Stream stream = response.GetResponseStream())
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    int count = 0;
                    while ((count = stream.Read(bytes, 0, 1024)) > 0)
                    {
                        memoryStream.Write(bytes, 0, count);
                    }
                    memoryStream.Position = 0;
                    bytes = memoryStream.ToArray();
                    return bytes;
                }
            }
            catch (Exception)
            {
                return new byte[0];
            }
        }

        /// <summary>
        /// 获取域名
        /// </summary>
        /// <returns></returns>
        public static string GetRootDomain()
        {

            // Drops the first label of the host, so "a.b.c" becomes "b.c". A host with no dot,
            // such as "localhost", is returned whole.
            string domain = HttpContext.Current.Request.Url.DnsSafeHost;
            int rootDomainIndex = domain.IndexOf('.');
            if (rootDomainIndex == -1)
            {
                return domain;
            }
            domain = domain.Substring(rootDomainIndex + 1);
            // After the first label is cut, anything from a colon on is removed and the rest is
            // lowercased. Without a colon the remaining text is returned unchanged.
            rootDomainIndex = domain.IndexOf(':');

            if (rootDomainIndex == -1)
            {
                return domain;
            }

            return domain.Substring(0, rootDomainIndex).ToLower();
        }

        //主机名字
        private string hostName = string.Empty;

        /// <summary>
        /// 获取当前站点域名
        /// </summary>
        public static string CurrentDomainName
        {
            get
            {
                // Goes through the singleton, so the host seen last is kept in its hostName field
                // between calls.
                return Instance.GetCurrentDomainName();
            }
        }

        /// <summary>
        /// 请勿用此方法来新添加、更新cookie，只允许读取cookie
        /// </summary>
        public string GetCurrentDomainName()
        {
            try
            {
                var request = HttpContext.Current.Request;
                // When the request is null, the host from an earlier call is returned; otherwise
                // the field is refreshed. Any exception, such as a missing current HttpContext,
                // gives an empty string instead.
                if (request == null)
                {
                    return hostName;
                }
                hostName = request.Url.Host;
                return hostName;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }


        /// <summary>
        /// 获取url
        /// </summary>
        /// <returns></returns>
        public static string GetUrl()
        {
            try
            {
                var request = HttpContext.Current.Request;
                if (request == null)
                {
                    return string.Empty;
                }
                string url = request.Url.ToString();
                // Cuts off the query string, so a URL ending in "/p?a=1" comes back ending in
                // "/p".
                if (url.Contains("?"))
                {
                    url = url.Substring(0, url.IndexOf("?"));
                }
                return url;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }


        /// <summary>
        /// 获取用户IP
        /// </summary>
        public static string GetUserIP()
        {
            try
            {
                // Prefers the address from WebUtils.GetIP and falls back to the request's
                // UserHostAddress when that value is null or whitespace.
                string ip = WebUtils.GetIP();
                return string.IsNullOrWhiteSpace(ip) ? HttpContext.Current.Request.UserHostAddress : ip;

            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 获取当前客户端SERVERIP
        /// </summary>
        public static string GetServerIP()
        {
            try
            {
                var request = HttpContext.Current.Request;
                if (request == null)
                {
                    return string.Empty;
                }
                // LOCAL_ADDR is the server-side address the request arrived on. If reading it
                // raises an exception, the catch returns an empty string.
                return request.ServerVariables.Get("LOCAL_ADDR").ToString();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 获取ati
        /// </summary>
        /// <returns></returns>
        public static string GetAti()
        {
            HttpCookie cookie = null;
            // Tries up to maxTry (3) times and sleeps 200 ms after each miss, so a missing cookie
            // costs about 600 ms before the fallback is used.
            for (int i = 0; i < maxTry; i++)
            {
                cookie = GetCookie(atiCookie);
                if (cookie != null)
                {
                    break;
                }
                Thread.Sleep(200);
            }

            // Without the cookie, a value is built from two random integers in 1..1000000 joined
            // by "0", so 123456 and 789 give "1234560789". The value is not stored, so each call
            // made without the cookie returns a different one.
            var random = new Random();
            return cookie != null
                       ? cookie.Value
                       : string.Format(
                           "{0}0{1}",
                           Math.Floor(1000000 * random.NextDouble() + 1),
                           Math.Floor(1000000 * random.NextDouble() + 1));
        }

        /// <summary>
        /// 获取SessionID
        /// </summary>
        public static string GetSessionID()
        {
            try
            {
                // If there is no session for the request, the resulting exception is logged and an
                // empty string is returned.
                return HttpContext.Current.Session.SessionID;
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("获取SessionID发生异常：{0}", ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// 获取cookie信息
        /// </summary>
        /// <returns></returns>
        private static HttpCookie GetCookie(string cookiesName = atiCookie)
        {
            // Returns null outside a request or when the request has no _ati cookie, which lets
            // GetAti retry.
            if (HttpContext.Current == null)
            {
                return null;
            }

            var request = HttpContext.Current.Request;
            if (request == null
                || request.Cookies == null
                || !request.Cookies.AllKeys.Contains(atiCookie))
            {
                return null;
            }
            return request.Cookies[atiCookie];
        }

        /// <summary>
        /// 设置上下文逻辑键值
        /// </summary>
        /// <param name="key">键</param>
        /// <param name="value">值</param>
        public static void SetCallContextKey(string key, string value)
        {
            try
            {
                // LogicalSetData puts the value in the logical call context, so it flows to code
                // that runs later on the same logical flow, including tasks and async
                // continuations started from it. Failures are logged, not thrown.
                CallContext.LogicalSetData(key, value);
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("设置上下文逻辑键值发生异常：{0}", ex.Message);
            }
        }

        /// <summary>
        /// 获取上下文逻辑键值
        /// </summary>
        /// <returns></returns>
        public static string GetCallContextKey(string key)
        {
            try
            {
                // A missing key gives null, which is returned as an empty string, so an unset key
                // looks the same as an empty value.
                object value = CallContext.LogicalGetData(key);
                return value == null ? string.Empty : value.ToString();
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("获取上下文逻辑键值发生异常：{0}", ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// 清除上下文逻辑键值
        /// </summary>
        /// <returns></returns>
        public static void ClearCallContextKey(string key)
        {
            try
            {
                // Frees the named slot, so later GetCallContextKey calls for this key return an
                // empty string.
                CallContext.FreeNamedDataSlot(key);
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("清除上下文逻辑键值发生异常：{0}", ex.Message);
            }
        }



        ///   <summary>   
        ///   Returns   an   HTTP   POST   response.   
        ///   </summary>   
        ///   <param   name="httpurl">目标URL   </param>   
        ///   <param   name="data">POST的数据</param>   
        public static string DoPost(HashObject data, string httpurl)
        {
            // Precondition: data must hold a non-null appsercret and postParam, because
            // CreateParms and the body line call ToString on them. Each query value is
            // URL-encoded; keys are not.
            IDictionary<string, string> parameters = new Dictionary<string, string>(CreateParms(data));
            httpurl += string.Format("?{0}",
                string.Join("&", parameters.Select(c => string.Format("{0}={1}", c.Key, System.Web.HttpUtility.UrlEncode(c.Value)))).Trim('&'));
            System.GC.Collect();
            var req = (HttpWebRequest)WebRequest.Create(httpurl);
            byte[] postBuffer = Encoding.UTF8.GetBytes(data["postParam"].ToString());
            // The timeout is five minutes (300000 ms). ContentLength is set to the exact byte
            // count written below, because the request stream rejects writes past the declared
            // length.
            req.Timeout = 5 * 60 * 1000;
            req.Method = "POST";
            req.ContentLength = postBuffer.Length;
            try
            {
                // The request stream is closed before GetResponse sends the request. Network
                // errors and HTTP error statuses reach the caller as exceptions.
                using (var PostData = req.GetRequestStream())
                {
                    PostData.Write(postBuffer, 0, postBuffer.Length);
                }
                using (var HttpWResp = (HttpWebResponse)req.GetResponse())
                {
                    using (var RspStream = HttpWResp.GetResponseStream())
                    {
                        using (var SR = new StreamReader(RspStream, Encoding.UTF8))
                        {
                            return SR.ReadToEnd();
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// 发送请求
        /// </summary>
        /// <param name="json">请求json</param>
        /// <param name="apiName">API方法名</param>
        /// <param name="user">操作用户</param>
        /// <returns></returns>
        public static string DoPost(string json, string apiName, CompanyInfo user)
        {
            // Builds the standard call envelope with the timestamp in local time, formatted
            // "yyyy-MM-dd HH:mm:ss". appsercret is only used for signing, and CreateParms removes
            // it before the URL is built.
            HashObject data = new HashObject();
            data["method"] = apiName;
            data["timestamp"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            data["format"] = "json";
            data["app_key"] = user.AppKey;
            data["appsercret"] = user.AppSecret;
            data["v"] = "1.0";
            data["postParam"] = json;
            data["sign_method"] = "md5";

            IDictionary<string, string> parameters = new Dictionary<string, string>(CreateParms(data));
            // Targets ERPApi on ERPService.asmx under apiUrl. The query holds method, timestamp,
            // format, app_key, v, sign_method and sign, while the JSON travels only in the body.
            string url = string.Format("{0}/Service/ERPService.asmx/ERPApi?{1}", apiUrl,
                string.Join("&", parameters.Select(c => string.Format("{0}={1}", c.Key, System.Web.HttpUtility.UrlEncode(c.Value)))).Trim('&'));
            System.GC.Collect();


            var req = (HttpWebRequest)WebRequest.Create(url);
            byte[] postBuffer = Encoding.UTF8.GetBytes(data["postParam"].ToString());
            req.Timeout = 5 * 60 * 1000;
            req.Method = "POST";
            req.ContentLength = postBuffer.Length;
            string retString = string.Empty;
            try
            {
                using (var PostData = req.GetRequestStream())
                {
                    PostData.Write(postBuffer, 0, postBuffer.Length);
                }
                using (var HttpWResp = (HttpWebResponse)req.GetResponse())
                {
                    using (var RspStream = HttpWResp.GetResponseStream())
                    {
                        using (var SR = new StreamReader(RspStream, Encoding.UTF8))
                        {
                            retString = SR.ReadToEnd();
                        }
                    }
                }
            }

            catch
            {
                throw;
            }
            //前面请求没有抛错则执行以下逻辑进行对code的判断和报错异常抛出的执行
            var result = StringHelper.DeserializeJson<BaseAnalysisResponse>(retString);
            // Codes -1021 and -1023 become an exception that carries the server's message. Any
            // other code, success or failure, is returned as raw JSON for the caller to parse.
            if (result.Code == -1021 || result.Code == -1023)
            {
                throw new Exception(result.Message);
            }
            return retString;
        }


        /// <summary>
        /// 发送请求(仅限畅管项目完结后发送，其他方式请勿使用)
        /// </summary>
        /// <param name="json">请求json</param>
        /// <param name="apiName">API方法名</param>
        /// <param name="user">操作用户</param>
        /// <returns></returns>
        public static string DoPostChenGuang(string json, string apiName, CompanyInfo user)
        {
            HashObject data = new HashObject();
            data["method"] = apiName;
            data["timestamp"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            data["format"] = "json";
            data["app_key"] = user.AppKey;
            data["appsercret"] = user.AppSecret;
            data["v"] = "1.0";
            data["postParam"] = json;
            data["sign_method"] = "md5";

            IDictionary<string, string> parameters = new Dictionary<string, string>(CreateParms(data));
            // Same envelope and signing as DoPost, but sent to ERPCGApi on ERPApiService.asmx.
            string url = string.Format("{0}/Service/ERPApiService.asmx/ERPCGApi?{1}", apiUrl,
                string.Join("&", parameters.Select(c => string.Format("{0}={1}", c.Key, System.Web.HttpUtility.UrlEncode(c.Value)))).Trim('&'));
            System.GC.Collect();


            var req = (HttpWebRequest)WebRequest.Create(url);
            byte[] postBuffer = Encoding.UTF8.GetBytes(data["postParam"].ToString());
            req.Timeout = 5 * 60 * 1000;
            req.Method = "POST";
            req.ContentLength = postBuffer.Length;
            string retString = string.Empty;
            try
            {
                using (var PostData = req.GetRequestStream())
                {
                    PostData.Write(postBuffer, 0, postBuffer.Length);
                }
                using (var HttpWResp = (HttpWebResponse)req.GetResponse())
                {
                    using (var RspStream = HttpWResp.GetResponseStream())
                    {
                        using (var SR = new StreamReader(RspStream, Encoding.UTF8))
                        {
                            retString = SR.ReadToEnd();
                        }
                    }
                }
            }

            catch
            {
                throw;
            }
            //前面请求没有抛错则执行以下逻辑进行对code的判断和报错异常抛出的执行
            var result = StringHelper.DeserializeJson<BaseAnalysisResponse>(retString);
            // Only -1021 is thrown here; -1023 is returned to the caller like any other code.
            if (result.Code == -1021)
            {
                throw new Exception(result.Message);
            }
            return retString;
        }


        /// <summary>
        /// 发送请求(绑定成功需要使用通用秘钥)
        /// </summary>
        /// <param name="request">请求实体</param>
        /// <param name="apiName">API方法名</param>
        /// <param name="user">操作用户</param>
        /// <returns></returns>
        public static string DoPostBind(CompanyEntity request, string apiName, CompanyInfo user)
        {
            const string productName = "通用版";
            HashObject data = new HashObject();
            
            string ra;
            if (string.IsNullOrEmpty(productName))
            {
                ra = StringHelper.SerializeJson(new { code = -999, message = "业务同步中心产品类型有误" });
            }
            else
            {
                // Changes the caller's CompanyEntity: the product tag becomes "通用版-3.3.0" and
                // CompanyName is replaced by its RSA-encrypted form before serialization. Passing
                // the same object again would encrypt the already encrypted name.
                request.PlugInProduct = $"{productName}-3.3.0";
                request.CompanyName = CryptoUtils.RSADefualtEncrypt(request.CompanyName, Encoding.UTF8);
                string json = StringHelper.SerializeJson(request);
                // The envelope matches DoPost except for the signing secret. app_key still comes
                // from the user, and no response code is checked afterwards.
                data["method"] = apiName;
                data["timestamp"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                data["format"] = "json";
                data["app_key"] = user.AppKey;
                data["appsercret"] = CryptoUtils.DefaultRSACryptoPublicKey;//DefaultRSACryptoPublicKey为通用的秘钥
                data["v"] = "1.0";
                data["postParam"] = json;
                data["sign_method"] = "md5";

                IDictionary<string, string> parameters = new Dictionary<string, string>(CreateParms(data));
                string url = string.Format("{0}/Service/ERPService.asmx/ERPApi?{1}", apiUrl,
                    string.Join("&", parameters.Select(c => string.Format("{0}={1}", c.Key, System.Web.HttpUtility.UrlEncode(c.Value)))).Trim('&'));
                System.GC.Collect();

                var req = (HttpWebRequest)WebRequest.Create(url);
                byte[] postBuffer = Encoding.UTF8.GetBytes(data["postParam"].ToString());
                req.Timeout = 5 * 60 * 1000;
                req.Method = "POST";
                req.ContentLength = postBuffer.Length;
                try
                {
                    using (var PostData = req.GetRequestStream())
                    {
                        PostData.Write(postBuffer, 0, postBuffer.Length);
                    }
                    using (var HttpWResp = (HttpWebResponse)req.GetResponse())
                    {
                        using (var RspStream = HttpWResp.GetResponseStream())
                        {
                            using (var SR = new StreamReader(RspStream, Encoding.UTF8))
                            {
                                ra = SR.ReadToEnd();
                            }
                        }
                    }
                }
                catch
                {
                    throw;
                }
            }
            // Holds the response text exactly as the server sent it.
            return ra;
        }

        //基础返回类
        class BaseAnalysisResponse : ApiResponse
        {

        }

        /// <summary>
        /// 生成参数
        /// </summary>
        /// <param name="data">参数</param>
        /// <returns></returns>
        private static IDictionary<string, string> CreateParms(HashObject data)
        {
            //生成需要请求的参数
            IDictionary<string, string> parameters = new Dictionary<string, string>();
            // Copies only non-null values, as strings. A null postParam therefore never reaches
            // parameters, and postData stays empty.
            GetParameters(data, parameters);
            //创建null验证后的请求字典对象
            // validated_dic wraps the same parameters; removals on it and on parameters are kept
            // separate, so both must drop appsercret and postParam before the sign is added.
            ApiDictionary validated_dic = new ApiDictionary(parameters);
            //请求参数去掉appsercret
            validated_dic.Remove("appsercret");
            string postData = string.Empty;
            //请求体不为空的话,将其从请求参数中移除
            if (validated_dic.ContainsKey("postParam"))
            {
                // The body text is read from data and removed from both dictionaries. It goes to
                // the sign as a separate argument and never appears in the query string.
                postData = data["postParam"].ToString();
                validated_dic.Remove("postParam");
                parameters.Remove("postParam");
            }
            //加密请求参数
            string sign = CryptoUtils.CreateSign(validated_dic, data["appsercret"].ToString(), postData);
            //添加加密后的请求参数
            parameters.Add("sign", sign);
            // appsercret is removed only after the sign has been computed from it, so the secret
            // never appears in the returned pairs. For example, data holding method, timestamp,
            // format, app_key, appsercret, v, postParam and sign_method yields method, timestamp,
            // format, app_key, v, sign_method and sign.
            parameters.Remove("appsercret");
            return parameters;
        }

        /// <summary>
        /// 递归取返回对象值
        /// </summary>
        /// <param name="param">对象</param>
        /// <param name="parameters">参数</param>
        private static void GetParameters(IHashObject param, IDictionary<string, string> parameters)
        {
            // Values are stored through ToString and are not expanded. An empty param adds
            // nothing, and Dictionary.Add throws if a key is already in parameters.
            if (param.Count > 0)
            {
                foreach (string key in param.Keys)
                {
                    if (param[key] != null)
                    {
                        parameters.Add(key, param[key].ToString());
                    }
                }
            }
        }
    }
}
