namespace SellaTix.Model.Api.Callara
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    /// <summary>
    /// 库存推送模型
    /// </summary>
    public class StockPushModel : ApiSysParam
    {
        /// <summary>
        /// 库存数据集合
        /// </summary>
        [JsonProperty(PropertyName = "Stocks", NullValueHandling = NullValueHandling.Ignore)]
        public List<Stock> Stocks { get; set; }

    }

    /// <summary>
    /// 库存模型
    /// </summary>
    public class Stock
    {
        /// <summary>
        /// 仓库编码
        /// </summary>
        [JsonProperty(PropertyName = "WhsID", NullValueHandling = NullValueHandling.Ignore)]
        public string WhsID { get; set; }

        /// <summary>
        /// 商品SKU
        /// </summary>
        [JsonProperty(PropertyName = "SKUID", NullValueHandling = NullValueHandling.Ignore)]
        public string SKUID { get; set; }

        /// <summary>
        /// 虚仓编号
        /// </summary>
        [JsonProperty(PropertyName = "WhsPtID", NullValueHandling = NullValueHandling.Ignore)]
        public string WhsPtID { get; set; }

        /// <summary>
        /// 锁定量
        /// </summary>
        [JsonProperty(PropertyName = "LockQty", NullValueHandling = NullValueHandling.Ignore)]
        public decimal LockQty { get; set; }

    }
}
