using System.ComponentModel.DataAnnotations;

namespace SellaTix.Model.WMS.DispatchFeedback
{
    /// <summary>
    /// Query keys for dispatch feedback.
    /// </summary>
    public class WmsOutOrderQueryParams
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        public long BillNO { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// WMS帐套ID
        /// </summary>
        public int WhsID { get; set; }

        /// <summary>
        /// WMS类型,饭点还是其他
        /// </summary>
        public int WMSType { get; set; }

        /// <summary>
        /// WMSOutOrderID
        /// </summary>
        public string WMSOutOrderID { get; set; }

        /// <summary>
        /// 出库单CODE
        /// </summary>
        public string OutOrderCode { get; set; }

        /// <summary>
        /// 1:未上传/2:已上传/3:已回传/4:已处理
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// 往来单位 ID
        /// </summary>
        public int LogistBTypeID { get; set; }

        /// <summary>
        /// 有无同步
        /// </summary>
        public bool SyncStatus { get; set; } = false;

    }
}
