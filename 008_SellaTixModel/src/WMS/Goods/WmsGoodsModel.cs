using System;
using System.ComponentModel.DataAnnotations;

namespace SellaTix.Model.WMS.Goods
{
    /// <summary>
    /// WMS同步ERP饿商品数据
    /// </summary>
    [Serializable()]
    public class WmsGoodsModel
    {
        /// <summary>
        /// WMS商品ID
        /// </summary>
        public int WMSGoodsID { get; set; }

        /// <summary>
        /// WMS账户ID
        /// </summary>
        public int WMSAccountID { get; set; }

        /// <summary>
        /// ERP商品ID
        /// </summary>
        public string GoodsERPID { get; set; }

        /// <summary>
        /// 0-未上传。1-已上传
        /// </summary>
        public int UPFlag { get; set; }
    }
}
