using System;
using Newtonsoft.Json;

namespace SellaTix.Model.Express.Third.ShowApi.Response
{
    /// <summary>
    /// 基类
    /// </summary>
    /// <typeparam name="T">响应类型</typeparam>
    [Serializable]
    public class ShowApiResponse<T>
    {

        /// <summary>
        /// 编号
        /// </summary>
        [JsonProperty(PropertyName = "showapi_res_id")]
        public string Id { get; set; }


        /// <summary>
        /// 编码 0表示成功
        /// </summary>
        [JsonProperty(PropertyName = "showapi_res_code")]
        public int Code { get; set; }

        /// <summary>
        /// 错误提示
        /// </summary>
        [JsonProperty(PropertyName = "showapi_res_error")]
        public string Error { get; set; }

       /// <summary>
        /// 响应体
        /// </summary>
        [JsonProperty(PropertyName = "showapi_res_body")]
        public T Body { get; set; }


    }
}
