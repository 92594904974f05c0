/*
 * Paged result of warehouse configurations. It holds a total and one page of rows, each extending
 * a config entry with warehouse, shipper and vendor details.
 */
using Carpa.Web.Ajax;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SellaTix.Model.WMS.WhsConfig
{
    public class WmsWhsConfigGetResponse
    {
        public int Total { get; set; }
        public IEnumerable<WmsWhsConfigGetResponseInfo> WmsWhsList { get; set; }
    }

    public class WmsWhsConfigGetResponseInfo : WmsWhsConfigInfo
    {
        /// <summary>
        /// These members have no JsonProperty, so they keep their C# names, unlike the lowercase
        /// names inherited from WmsWhsConfigInfo.
        /// </summary>
        public int RowCount { get; set; }
        public int WhsID { get; set; }
        public string WhsCode { get; set; }
        public string WhsName { get; set; }
        public int WmsTypeID { get; set; }
        public string ShipperCode { get; set; }
        public string ShipperName { get; set; }
        public int WmsVendorID { get; set; }
        public string WmsVendorName { get; set; }
    }
}
