using Newtonsoft.Json;

namespace SellaTix.Model.Express.Third.ShowApi.Entity
{
    /// <summary>
    /// 物流追查实体
    /// </summary>
    public class ShowApiLogisticTrackEntity: AShowApiEntity
    {

        /// <summary>
        /// 取得api地址
        /// </summary>
        /// <returns></returns>
        public override string GetApiUrl()
        {
            // The address is fixed per instance and is not built from the request fields.
            return apiUrl;
        }

        #region 专有属性

        /// <summary>
        /// Endpoint for the logistics tracking query. It is readonly and set only here, from the ShowApiLogisticTrackUrl app setting when there is one.
        /// </summary>
        private readonly string apiUrl = System.Configuration.ConfigurationManager.AppSettings["ShowApiLogisticTrackUrl"] ?? "http://route.showapi.com/64-19";

        /// <summary>
        /// 快递单号
        /// </summary>
        [JsonProperty(PropertyName = "nu")]
        public string Number { get; set; } = string.Empty;

        /// <summary>
        /// Defaults to "auto" so the courier is recognised automatically when the caller does not
        /// name one.
        /// </summary>
        private string company = "auto";

        /// <summary>
        /// 快递公司标识，自动识别时传“auto”
        /// </summary>
        [JsonProperty(PropertyName = "com")]
        public string Company
        {
            // Never returns null, because both the default and the setter put "auto" in place of
            // null.
            get { return company; }
            set
            {
                // Only null turns into "auto". An empty string or whitespace is kept as given and
                // sent as it is.
                company = value ?? "auto";
            }
        }
        #endregion
    }
}
