// Stand-in for the ShowApi client's ShowApiRequest (com.show.api): only the members this project calls.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace com.show.api
{
    /// <summary>
    /// One signed request to a ShowApi address: the text parameters, showapi_appid,
    /// showapi_timestamp and showapi_sign (md5 of the sorted name/value pairs followed by the secret).
    /// </summary>
    public class ShowApiRequest
    {
        private readonly string url;
        private readonly string appSecret;
        private readonly SortedDictionary<string, string> paras = new SortedDictionary<string, string>(StringComparer.Ordinal);

        public ShowApiRequest(string url, string appId, string appSecret)
        {
            this.url = url;
            this.appSecret = appSecret;
            paras["showapi_appid"] = appId;
        }

        /// <summary>
        /// Adds a text parameter; returns this request so calls can be chained.
        /// </summary>
        public ShowApiRequest addTextPara(string name, string value)
        {
            paras[name] = value;
            return this;
        }

        /// <summary>
        /// Posts the signed parameters as a form to the address and returns the response text.
        /// </summary>
        public string post()
        {
            paras["showapi_timestamp"] = DateTime.Now.ToString("yyyyMMddHHmmss");
            paras.Remove("showapi_sign");
            string plain = string.Concat(paras.Select(p => p.Key + p.Value)) + appSecret;
            string sign;
            using (MD5 md5 = MD5.Create())
            {
                sign = string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(plain)).Select(b => b.ToString("x2")));
            }

            NameValueCollection form = new NameValueCollection();
            foreach (KeyValuePair<string, string> p in paras)
            {
                form.Add(p.Key, p.Value);
            }
            form.Add("showapi_sign", sign);
            using (WebClient client = new WebClient())
            {
                return Encoding.UTF8.GetString(client.UploadValues(url, "POST", form));
            }
        }
    }
}
