/*
 * Identifies one voucher for a WMS sync check by voucher code, warehouse, voucher type, operator,
 * WMS type and vendor.
 */
using Carpa.Serialization.Xml;

namespace SellaTix.Model.WMS
{
    public class WMSCheckSyncModel
    {
        /// <summary>
        /// 单号
        /// </summary>
        public string Vchcode { get; set; }
        /// <summary>
        /// 仓库ID
        /// </summary>
        public int WhsID { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int VchType { get; set; }
        public string OperatorID { get; set; }
        public int WmsType { get; set; }
        public int WMSVendor { get; set; }
    }
}
