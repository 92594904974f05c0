using System;

namespace SellaTix.Model.Entity.Order
{
    /// <summary>
    /// EShopOrderDetailModel(m-中间表，客户预备表)
    /// </summary>
    [Serializable]
    public class EShopOrderDetailModel
    {

        #region 属性

        /// <summary>
        /// BillID links each detail line to its order header.
        /// </summary>
        public long BillID { get; set; }
        /// <summary> 货品编号 </summary>
        public string GoodsID { get; set; }
        /// <summary> 货品名称 </summary>
        public string GoodsName { get; set; }
        /// <summary> 货品单价 </summary>
        public decimal Price { get; set; }

        /// <summary> 购买数量 </summary>
        public decimal Qty { get; set; }

        /// <summary> 总计 </summary>
        public decimal Total { get; set; }
        /// <summary> 是否赠品 </summary>
        public int IsGift { get; set; }
        /// <summary>
        /// UnitID and UnitQty are carried alongside Qty. This type does not keep them consistent
        /// with each other.
        /// </summary>
        public string UnitID { get; set; }
        public decimal UnitQty { get; set; }
        /// <summary>
        /// SKUERPID identifies the SKU of this line on the ERP side.
        /// </summary>
        public string SKUERPID { get; set; }

        /// <summary> 货物备注 </summary>
        public string Remark { get; set; }

        /// <summary> 货物外部编码 </summary>
        public string ItemID { get; set; }

        /// <summary> 货物别名外部编码 </summary>
        public string ItemID2 { get; set; }

        /// <summary> 货物别名类型</summary>
        public int ItemType { get; set; }

        /// <summary>金蝶添加参数，无储存</summary>
        public decimal Rate { get; set; }

        #endregion

    }
}
