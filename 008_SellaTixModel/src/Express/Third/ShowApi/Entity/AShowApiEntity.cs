using Newtonsoft.Json;

namespace SellaTix.Model.Express.Third.ShowApi.Entity
{
	/// <summary>
	/// Summary description for ApiEntity.
	/// </summary>
	public abstract class AShowApiEntity
	{
        /// <summary>
        /// 取得api地址
        /// </summary>
        /// <returns></returns>
        public abstract string GetApiUrl();

        /// <summary>
		/// 开发者账号的appId
		/// </summary>
		[JsonProperty(PropertyName = "showapi_appid")]
		public string AppID { get; set; } = "YOUR_APP_ID";
		
		/// <summary>
		/// 开发者账号的secret，用于md5编码生产签名认证使用
		/// </summary>
		[JsonProperty(PropertyName = "showapi_appsecret")]
		public string AppSecret { get; set; } = "YOUR_APP_SECRET";
		
		/// <summary>
		/// 签名算法 md5或sha1
		/// </summary>
		[JsonProperty(PropertyName = "showapi_sign_method")]
		public string SignMethod { get; set; } = "md5";
		
		/// <summary>
		/// 具体value由API接口说明中心提供
		/// </summary>
		[JsonProperty(PropertyName = "showapi_sign")]
		public string Sign { get; set; }
		
		/// <summary>
		/// 时间格式：yyyyMMddhhmmss，如transdate=20130513091200
		/// </summary>
		[JsonProperty(PropertyName = "showapi_timestamp")]
		public string Timestamp { get; set; }
		
		/// <summary>
		/// 非必需参数 1. 如果设置为1，那么响应数据压缩，如果不设置或设置0响应数据不压缩 2.仅当调用方保证能处理gzip压缩数据时才设置 3.响应数据在接口网关进行gzip压缩，调用方需要解压
		/// </summary>
		[JsonProperty(PropertyName = "showapi_res_gzip")]
		public string ResGZip { get; set; }

	}
}
