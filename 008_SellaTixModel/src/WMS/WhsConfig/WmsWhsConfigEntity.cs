/*
 * Write request for WMS warehouse settings: a list of WMS-to-ERP warehouse mappings plus an action
 * type, under lowercase JSON names.
 */
using Carpa.Web.Ajax;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SellaTix.Model.WMS.WhsConfig
{
    /// <summary>
    /// 写入数据实体
    /// </summary>
    public class WmsWhsConfigEntity
    {
        [JsonProperty("wmswhslist")]
        public IEnumerable<WmsWhsConfigInfo> WmsWhsList { get; set; }

        /// <summary>
        /// Defaults to addorupdate, and nothing here validates other values.
        /// </summary>
        [JsonProperty("actiontype")]
        public string ActionType { get; set; } = "addorupdate";
    }

    /// <summary>
    /// 写入数据实体
    /// </summary>
    public class WmsWhsConfigInfo
    {
        [JsonProperty("wmswhsid")]
        public int WmsWhsID { get; set; }

        [JsonProperty("whserpid")]
        public string WhsErpID { get; set; }

        [JsonProperty("wmsaccountid")]
        public int WmsAccountID { get; set; }

        [JsonProperty("wmswhscode")]
        public string WmsWhsCode { get; set; }

        [JsonProperty("paymentaccount")]
        public string PaymentAccount { get; set; }

        [JsonProperty("isvalid")]
        public string Isvalid { get; set; }

        /// <summary>
        /// Stt defaults to 1 when not set. Isvalid, by contrast, is a free string.
        /// </summary>
        [JsonProperty("stt")]
        public int Stt { get; set; } = 1;
    }
}
