/*
 * Result of a warehouse configuration write, listing error entries that each name the WMS
 * warehouse, ERP warehouse and account, with a message.
 */
using Carpa.Web.Ajax;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SellaTix.Model.WMS.WhsConfig
{
    public class WmsWhsConfigResponse
    {
        /// <summary>
        /// Not initialized, so it is null unless set.
        /// </summary>
        public IEnumerable<WmsWhsConfigResponseInfo> ErrorList { get; set; }
    }

    public class WmsWhsConfigResponseInfo
    {
        /// <summary>
        /// wms仓库ID
        /// </summary>
        [JsonProperty("wmswhsid")]
        public int WmsWhsID { get; set; }

        /// <summary>
        /// erp仓库ID
        /// </summary>
        [JsonProperty("whserpid")]
        public string WhsErpID { get; set; }

        /// <summary>
        /// wms账户自增ID
        /// </summary>
        [JsonProperty("wmsaccountid")]
        public int WmsAccountID { get; set; }

        /// <summary>
        /// Uses the lowercase key message, like the ids above.
        /// </summary>
        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
