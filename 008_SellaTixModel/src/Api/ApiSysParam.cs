using Newtonsoft.Json;

namespace SellaTix.Model.Api
{
    /// <summary>
    /// 公共参数封装
    /// </summary>
    public class ApiSysParam : BaseModel
    {
        /// <summary>
        /// 方法名
        /// </summary>
        [JsonProperty(PropertyName = "method", NullValueHandling = NullValueHandling.Ignore)]
        public string Method { get; set; }
        /// <summary>
        /// 时间戳，格式为yyyyMMddHHmmss，例如：20130101123456
        /// </summary>
        [JsonProperty(PropertyName = "timestamp", NullValueHandling = NullValueHandling.Ignore)]
        public string TimeStamp { get; set; }
        /// <summary>
        /// 调用方应用Key
        /// </summary>
        [JsonProperty(PropertyName = "appKey", NullValueHandling = NullValueHandling.Ignore)]
        public string AppKey { get; set; }
        /// <summary>
        /// 授权账户Token
        /// </summary>
        [JsonProperty(PropertyName = "token", NullValueHandling = NullValueHandling.Ignore)]
        public string Token { get; set; }
        /// <summary>
        /// 签名
        /// </summary>
        [JsonProperty(PropertyName = "sign", NullValueHandling = NullValueHandling.Ignore)]
        public string Sign { get; set; }
    }
}
