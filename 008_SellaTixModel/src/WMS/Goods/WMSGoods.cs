using Newtonsoft.Json;
using System.Collections.Generic;

namespace SellaTix.Model.WMS.Goods
{
    /// <summary>
    /// WMS商品SKU数据
    /// </summary>
    public class WMSGoodsInfo : SellaTix.Model.Entity.Goods.GoodsInfo
    {
        /// <summary>
        /// ERP商品ITEM
        /// </summary>
        public string ItemID { get; set; }

        /// <summary>
        /// 条码 
        /// </summary>
        public string BarCode { get; set; }

        /// <summary>
        /// 零售价
        /// </summary>
        public decimal RetailPrice { get; set; }

        /// <summary>
        /// 拼音
        /// </summary>
        public string Spell { get; set; }

        /// <summary>
        /// 存储区域
        /// </summary>
        public string Area { get; set; }

        /// <summary>
        /// 辅助常规比例
        /// </summary>
        public decimal FuZhuUnitQty { get; set; }

        /// <summary>
        /// 品牌ID
        /// </summary>
        public string BrandErpID { get; set; }

        /// <summary>
        /// 品牌名称
        /// </summary>
        public string BrandName { get; set; }

        /// <summary>
        /// 品牌编号
        /// </summary>
        public string BrandCode { get; set; } = string.Empty;

        /// <summary>
        /// No meaning is given. It defaults to empty, not null.
        /// </summary>
        public string PricingCategory { get; set; } = string.Empty;

        /// <summary>
        /// 体积
        /// </summary>
        public string Volume { get; set; } = "0";

        /// <summary>
        /// sku列表
        /// </summary>
        public List<WMSSkuInfo> Skus { get; set; } = new List<WMSSkuInfo>();

        /// <summary>
        /// 类别ID 不序列化
        /// </summary>
        [JsonIgnore]
        public string TypeID { get; set; }

    }

    /// <summary>
    /// WMS商品SKU数据
    /// </summary>
    public class WMSSkuInfo : SellaTix.Model.Entity.Goods.SkuInfo
    {
        /// <summary>
        /// ERP商品ITEM
        /// </summary>
        public string ItemID { get; set; }

        /// <summary>
        /// 是否单SKU商品
        /// </summary>
        public bool NoneSku { get; set; }

        /// <summary>
        /// 保质期
        /// </summary>
        public int ShelfLife { get; set; }

        /// <summary>
        /// 拒收效期
        /// </summary>
        public int RejectLifecycle { get; set; }

        /// <summary>
        /// 自定义属性1
        /// </summary>
        public string Def1 { get; set; }
    }
}
