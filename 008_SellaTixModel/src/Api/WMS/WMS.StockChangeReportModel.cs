/*
 * Defines the request for a stock adjustment report. StockChangeReportModel inherits the call
 * parameters method, timestamp, appKey, token and sign from ApiSysParam and carries the body in
 * Data. StockChangeReportParam holds an array of MItem lines plus a free-form ExtendProps object.
 * XmlSerializer attributes give every member a lowerCamel element name. Required and MaxLength on
 * MItem and MBatch only state limits: nothing in these classes enforces or trims a value. Batch
 * details travel inside MItem as one string (Batchs), while MBatch gives the same batch fields as
 * a typed shape.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace SellaTix.Model.Api.WMS
{
    /// <summary>
    /// Model,存货调整单结构
    /// </summary>
    public class StockChangeReportModel : ApiSysParam
    {
        /// <summary>
        /// Body of the report. Unlike the inherited ApiSysParam members it has no JsonProperty
        /// attribute, so Json.NET names it by the property name unless a contract resolver changes
        /// that. The XmlElement and XmlArray names inside StockChangeReportParam apply only under
        /// XmlSerializer. There the Items array is written as an items wrapper element whose
        /// entries are also named items. For example, two lines give one items element holding two
        /// items children.
        /// </summary>
        public StockChangeReportParam Data { get; set; }
    }

    /// <summary>
    /// 参数属性结构类
    /// </summary>
    public class StockChangeReportParam
    {
        /// <summary>
        /// 库存同步信息列表
        /// </summary>
        [XmlArray("items")]
        [XmlArrayItem("items", typeof(MItem))]
        public MItem[] Items { get; set; }
        /// <summary>
        /// 扩展字段
        /// </summary>
        [XmlElement("extendProps", typeof(object))]
        public object ExtendProps { get; set; }

        /// <summary>
        /// 用于初始化库存请求参数列表信息 Model 对象  
        /// </summary>
        [Serializable]
        public class MItem
        {
            /// <summary>
            /// 货主账户
            /// </summary>
            [Required]
            [MaxLength(50)]
            [XmlElement("ownerCode", typeof(string))]
            public string OwnerCode { get; set; }
            /// <summary>
            /// 仓库代码
            /// </summary>
            [Required]
            [MaxLength(50)]
            [XmlElement("warehouseCode", typeof(string))]
            public string WarehouseCode { get; set; }
            /// <summary>
            /// 出库单据号
            /// </summary>
            [Required]
            [MaxLength(50)]
            [XmlElement("orderCode", typeof(string))]
            public string OrderCode { get; set; }
            /// <summary>
            /// 出库单固定值（CKD）
            /// </summary>
            [MaxLength(50)]
            [XmlElement("orderType", typeof(string))]
            public string OrderType { get; set; }
            /// <summary>
            /// 外部出库业务单据号
            /// </summary>
            [Required]
            [MaxLength(50)]
            [XmlElement("outBizCode", typeof(string))]
            public string OutBizCode { get; set; }
            /// <summary>
            /// 商品外部标识号
            /// </summary>
            [Required]
            [MaxLength(50)]
            [XmlElement("itemCode", typeof(string))]
            public string ItemCode { get; set; }
            /// <summary>
            /// 商品序列号
            /// </summary>
            [MaxLength(50)]
            [XmlElement("itemId", typeof(string))]
            public string ItemId { get; set; }
            /// <summary>
            /// 商品质量
            /// </summary>
            [MaxLength(50)]
            [XmlElement("inventoryType", typeof(string))]
            public string InventoryType { get; set; }
            /// <summary>
            /// 商品数量
            /// </summary>
            [Required]
            [XmlElement("quantity",typeof(double))]
            public double Quantity { get; set; }
            /// <summary>
            /// 批次号
            /// </summary>
            [MaxLength(50)]
            [XmlElement("batchCode", typeof(string))]
            public string BatchCode { get; set; }
            /// <summary>
            /// 生产日期
            /// </summary>
            [MaxLength(10)]
            [XmlElement("productDate", typeof(string))]
            public string ProductDate { get; set; }
            /// <summary>
            /// 失效日期
            /// </summary>
            [MaxLength(10)]
            [XmlElement("expireDate", typeof(string))]
            public string ExpireDate { get; set; }
            /// <summary>
            /// 产地
            /// </summary>
            [MaxLength(50)]
            [XmlElement("produceCode",typeof(string))]
            public string ProduceCode { get; set; }
            /// <summary>
            /// 操作时间,yyyy-MM-dd HH:mm:ss
            /// </summary>
            [MaxLength(19)]
            [XmlElement("changeTime", typeof(string))]
            public string ChangeTime { get; set; }
            /// <summary>
            /// 批次信息,XML格式数据
            /// </summary>
            [XmlElement("batchs", typeof(string))]
            public string Batchs { get; set; }
            /// <summary>
            /// 备注
            /// </summary>
            [MaxLength(500)]
            [XmlElement("remark", typeof(string))]
            public string Remark { get; set; }
            /// <summary>
            /// 锁定
            /// </summary>
            [MaxLength(1)]
            [XmlElement("isLocked", typeof(string))]
            public string IsLocked { get; set; }
                
        }

        /// <summary>
        /// Typed form of one batch, with the same batch code, product date, expire date, origin and
        /// quality fields as MItem, each under the same element name and length limit. Quantity is
        /// a nullable double and IsNullable is true, so XmlSerializer writes a missing quantity as
        /// an element marked xsi:nil instead of dropping it. MItem.Quantity, by contrast, is a
        /// plain double and is written even when it is 0.
        /// </summary>
        [Serializable]
        public class MBatch
        {
            /// <summary>
            /// 批次号
            /// </summary>
            [MaxLength(50)]
            [XmlElement("batchCode", typeof(string))]
            public string BatchCode { get; set; }
            /// <summary>
            /// 生产日期
            /// </summary>
            [MaxLength(10)]
            [XmlElement("productDate", typeof(string))]
            public string ProductDate { get; set; }
            /// <summary>
            /// 失效日期
            /// </summary>
            [MaxLength(10)]
            [XmlElement("expireDate", typeof(string))]
            public string ExpireDate { get; set; }
            /// <summary>
            /// 产地
            /// </summary>
            [MaxLength(50)]
            [XmlElement("produceCode", typeof(string))]
            public string ProduceCode { get; set; }
            /// <summary>
            /// 质量
            /// </summary>
            [MaxLength(50)]
            [XmlElement("inventoryType", typeof(string))]
            public string InventoryType { get; set; }
            /// <summary>
            /// 商品数量
            /// </summary>
            [XmlElement("quantity", typeof(double?), IsNullable = true)]
            public double? Quantity { get; set; }
        }
    }
}
