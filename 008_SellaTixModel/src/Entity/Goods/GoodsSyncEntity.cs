using System;
using System.Collections.Generic;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Entity.Goods
{
    /// <summary>
    /// 货品同步
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class GoodsSyncEntity
    {
        /// <summary>
        /// 操作类型
        /// </summary>
        public string ActionType { set; get; }
        /// <summary>
        /// 货品信息清单
        /// </summary>
        public List<GoodsInfo> Items { get; set; } = new List<GoodsInfo>();

    }

    /// <summary>
    /// Goods record for sync. IsValid starts as Y, and Skus and SecondaryUnit start empty, so a
    /// payload that omits them yields empty lists, not null. XiWaMaxNumber is JsonIgnore, so it is
    /// never read from or written to JSON and stays 0 after deserialisation. Another class named
    /// GoodsInfo exists in the GoodsDownload namespace, and each file's using directives decide
    /// which one it gets.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class GoodsInfo
    {
        /// <summary>
        /// 货品编码
        /// </summary>
        public string GoodsCode { get; set; }
        /// <summary>
        /// 产品名称同GoodsName ，登陆后已删除
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 是否有效Y有效N无效
        /// </summary>
        public string IsValid { get; set; } = "Y";

        /// <summary>
        /// 类别
        /// </summary>
        public string CategoryName { get; set; }

        /// <summary>
        /// 基本单位--辅助属性
        /// </summary>
        public string StockUnit { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 0--普通;1--虚拟;
        /// </summary>
        public int IsService { get; set; }

        /// <summary>
        /// ERPID
        /// </summary>
        public string ERPID { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        public string Spec { get; set; }
        /// <summary>
        /// 型号
        /// </summary>
        public string Model { get; set; }
        /// <summary>
        /// 最大喜娃码值
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public long XiWaMaxNumber { get; set; }
        //颜色规格 SKU信息
        public List<SkuInfo> Skus { get; set; } = new List<SkuInfo>();
        /// <summary>
        /// 副计量单位
        /// </summary>
        public List<SecondaryUnit> SecondaryUnit { get; set; } = new List<SecondaryUnit>();
    }

    /// <summary>
    /// Weight, size and prices are float. Values such as 0.1 are stored only approximately, and
    /// converting them to decimal can show small rounding differences.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SkuInfo
    {
        /// <summary>
        /// 颜色规格编码
        /// </summary>
        public string SkuCode { get; set; }
        /// <summary>
        /// 颜色规格名称
        /// </summary>
        public string SkuName { get; set; }
        /// <summary>
        /// 重量
        /// </summary>
        public float Weight { get; set; }
        /// <summary>
        /// 体积
        /// </summary>
        public float Size { get; set; }
        /// <summary>
        /// 价格1※二维
        /// </summary>
        public float Price1{ get; set; }
        /// <summary>
        /// 价格2
        /// </summary>
        public float Price2 { get; set; }
        /// <summary>
        /// 价格3
        /// </summary>
        public float Price3 { get; set; }
        /// <summary>
        /// 价格4
        /// </summary>
        public float Price4 { get; set; }
        /// <summary>
        /// 价格5
        /// </summary>
        public float Price5{ get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// GTIN 单品编码
        /// </summary>
        public string BarCode { get; set; }
        /// <summary>
        /// ERPID
        /// </summary>
        public string ERPID { get; set; }
    }

    /// <summary>
    /// Rate is the conversion ratio, stored as a float. IsBase starts as Y, so every unit added
    /// without setting it claims to be the base unit.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SecondaryUnit
    {
        /// <summary>
        /// 单位编码
        /// </summary>
        public string UnitName { get; set; }
        /// <summary>
        /// GTIN 单品编码
        /// </summary>
        public string BarCode { get; set; }
        /// <summary>
        /// 换算比率
        /// </summary>
        public float Rate { get; set; }
        /// <summary>
        /// ERPID
        /// </summary>
        public string ERPID { get; set; }
        /// <summary>
        /// 价格1
        /// </summary>
        public float Price1 { get; set; }
        /// <summary>
        /// 价格2
        /// </summary>
        public float Price2 { get; set; }
        /// <summary>
        /// 价格3
        /// </summary>
        public float Price3 { get; set; }
        /// <summary>
        /// 价格4
        /// </summary>
        public float Price4 { get; set; }
        /// <summary>
        /// 价格5
        /// </summary>
        public float Price5 { get; set; }
        /// <summary>
        /// 是否基本单位--"Y/N"
        /// </summary>
        public string IsBase { get; set; } = "Y";
    }
}
