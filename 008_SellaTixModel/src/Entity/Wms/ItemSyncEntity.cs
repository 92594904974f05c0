/*
 * Defines the request for adding or updating one product in a warehouse system. An outer envelope
 * names the action, warehouse type, warehouse, owner and user, and carries a single WmsItemInfo
 * with the product's details. Description attributes label every envelope field and most item
 * fields, Required marks the mandatory ones, and Valid attributes pair some string fields with
 * fixed lists of codes. Sizes, weights, prices and Y/N flags are held as strings, and initializers
 * give some of them defaults, so an item built without those fields still carries "0" or "N".
 */
using Carpa.Web.Ajax;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
namespace SellaTix.Model.Entity.Wms
{
    /// <summary>
    /// 商品同步请求实体
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class ItemSyncEntity : DBModel
    {
        /// <summary>
        /// ActionType is paired with the two codes add and update, the only actions this envelope
        /// names.
        /// </summary>
        [Description("操作类型")]
        [Valid(new string[] { "add", "update" }, true)]
        [Required()]
        public string ActionType { get; set; }
        /// <summary>
        /// WmsType is an int here, while the order models use a WMSType enum. An int always has a
        /// value, so Required cannot detect it being left out, and an unset field arrives as 0.
        /// </summary>
        [Description("WMS仓库类型")]
        [Required()]
        public int WmsType { get; set; }
        [Description("仓库编码")]
        [Required()]
        public string WarehouseCode { get; set; }
        [Description("货主编码")]
        [Required()]
        public string OwnerCode { get; set; }
        [Description("UserID")]
        [Required()]
        public string UserID { get; set; }
        [Description("供应商编码")]
        public string SupplierCode { get; set; }
        [Description("供应商名称")]
        public string SupplierName { get; set; }
        /// <summary>
        /// Item is a single object, so each request carries one product, and Required flags a null
        /// Item when the model is validated.
        /// </summary>
        [Description("商品信息")]
        [Required()]
        public WmsItemInfo Item { get; set; }
    }

    /// <summary>
    /// ERP系统中的商品详细信息模型
    /// </summary>
    public class WmsItemInfo
    {
        /// <summary>
        /// ItemCode is required together with ItemId below: one is the merchant's product code, the
        /// other the warehouse system's code.
        /// </summary>
        [Description("商品编码")]
        [Required()]
        public string ItemCode { get; set; }
        [Description("仓储系统商品编码")]
        [Required()]
        public string ItemId { get; set; }
        [Description("货号")]
        public string GoodsCode { get; set; }
        [Description("商品名称")]
        [Required()]
        public string ItemName { get; set; }
        [Description("商品简称")]
        public string ShortName { get; set; }
        [Description("英文名")]
        public string EnglishName { get; set; }
        [Description("条形码")]
        [Required()]
        public string BarCode { get; set; }
        [Description("商品属性")]
        public string SkuProperty { get; set; }
        [Description("商品计量单位")]
        public string StockUnit { get; set; }
        /// <summary>
        /// Length, Width and Height are strings, so the type itself checks neither their units nor
        /// their numeric format.
        /// </summary>
        [Description("长")]
        public string Length { get; set; }
        [Description("宽")]
        public string Width { get; set; }
        [Description("高")]
        public string Height { get; set; }
        [Description("颜色")]
        public string Color { get; set; }
        [Description("尺寸")]
        public string Size { get; set; }
        [Description("渠道中的商品标题")]
        public string Title { get; set; }
        [Description("商品类别ID")]
        public string CategoryId { get; set; }
        [Description("商品类别名称")]
        public string CategoryName { get; set; }
        [Description("计价货类")]
        public string PricingCategory { get; set; }
        /// <summary>
        /// SafetyStock is a decimal with no initializer, so an omitted value is 0.
        /// </summary>
        [Description("安全库存")]
        public decimal SafetyStock { get; set; }
        /// <summary>
        /// ItemType is required and paired with a fixed list of short type codes that ends in
        /// OTHER.
        /// </summary>
        [Description("商品类型")]
        [Valid(new string[] { "ZC", "FX", "ZH", "ZP", "BC", "HC", "HC", "FL", "XN", "FS", "CC", "OTHER" }, true)]
        [Required()]
        public string ItemType { get; set; }
        [Description("吊牌价")]
        public string TagPrice { get; set; }
        [Description("零售价")]
        public string RetailPrice { get; set; }
        [Description("成本价")]
        public string CostPrice { get; set; }
        [Description("采购价")]
        public string PurchasePrice { get; set; }
        [Description("季节编码")]
        public string SeasonCode { get; set; }
        [Description("季节名称")]
        public string SeasonName { get; set; }
        [Description("品牌代码")]
        public string BrandCode { get; set; }
        [Description("品牌名称")]
        public string BrandName { get; set; }
        [Description("生产日期")]
        public string ProductDate { get; set; }
        [Description("过期日期")]
        public string ExpireDate { get; set; }
        /// <summary>
        /// ShelfLife and the three lifecycle day counts after it are ints, so each is 0 when not
        /// sent.
        /// </summary>
        [Description("保质期")]
        public int ShelfLife { get; set; }
        [Description("保质期禁收天数")]
        public int RejectLifecycle { get; set; }
        [Description("保质期禁售天数")]
        public int LockupLifecycle { get; set; }
        [Description("保质期临期预警天数")]
        public int AdventLifecycle { get; set; }
        [Description("批次代码")]
        public string BatchCode { get; set; }
        [Description("批次备注")]
        public string BatchRemark { get; set; }
        [Description("包装代码")]
        public string PackCode { get; set; }
        [Description("箱规")]
        public string Pcs { get; set; }
        /// <summary>
        /// Volume and the two weights default to the string "0" rather than null, so they always
        /// hold a value unless a caller sets them to null.
        /// </summary>
        [Description("体积")]
        public string Volume { get; set; } = "0";
        [Description("毛重")]
        public string GrossWeight { get; set; } = "0";
        [Description("净重")]
        public string NetWeight { get; set; } = "0";
        [Description("商品的原产地")]
        public string OriginAddress { get; set; }
        [Description("批准文号")]
        public string ApprovalNumber { get; set; }
        /// <summary>
        /// Every Y/N flag, IsValid included, starts as "N", so each feature is off unless the
        /// caller sets it to "Y".
        /// </summary>
        [Description("是否需要串号管理")]
        [Valid(new string[] { "Y", "N" }, true)]
        public string IsSNMgmt { get; set; } = "N";
        [Description("过期日期")]
        [Valid(new string[] { "Y", "N" }, true)]
        public string IsShelfLifeMgmt { get; set; } = "N";
        [Description("是否需要批次管理")]
        [Valid(new string[] { "Y", "N" }, true)]
        public string IsBatchMgmt { get; set; } = "N";
        [Description("是否易碎品")]
        [Valid(new string[] { "Y", "N" }, true)]
        public string IsFragile { get; set; } = "N";
        [Description("是否危险品")]
        [Valid(new string[] { "Y", "N" }, true)]
        public string IsHazardous { get; set; } = "N";
        [Description("是否有效")]
        [Valid(new string[] { "Y", "N" }, true)]
        public string IsValid { get; set; } = "N";
        [Description("是否sku")]
        [Valid(new string[] { "Y", "N" }, true)]
        public string IsSku { get; set; } = "N";
        [Description("备注")]
        public string Remark { get; set; }
        [Description("创建时间")]
        public string CreateTime { get; set; }
        [Description("更新时间")]
        public string UpdateTime { get; set; }
        [Description("商品包装材料类型")]
        public string PackageMaterial { get; set; }
        /// <summary>
        /// LogisticsType has no initializer, so unlike the Y/N flags it is null unless set. Its
        /// list holds the codes 0 and 1 as strings.
        /// </summary>
        [Description("销售配送方式")]
        [Valid(new string[] { "0", "1" }, true)]
        public string LogisticsType { get; set; }
        /// <summary>
        /// ErpID is the third required identifier, after ItemCode and ItemId.
        /// </summary>
        [Description("ErpID")]
        [Required()]
        public string ErpID { get; set; }
        /// <summary>
        /// The fields from here to the end of the class carry no Description or validation
        /// attributes.
        /// </summary>
        public string Def1 { get; set; } 
        public string Spell { get; set; } 
        public string Spec { get; set; } 
        public string  Model { get; set; } 
        public decimal FuZhuUnitQty { get; set; } 
        public string BrandErpID { get; set; } 
    }
}
