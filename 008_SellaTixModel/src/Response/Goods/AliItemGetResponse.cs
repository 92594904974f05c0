using System;
using System.Collections.Generic;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Response.Goods
{
    /// <summary>
    /// Goods query result. Code and Message come from ApiResponse.
    /// </summary>
    [Serializable]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class AliItemGetResponse : ApiResponse
    {
        #region Fields

        #endregion

        #region Constructors

        public AliItemGetResponse()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Taken from the reply as is and never derived from Goods.Count, so the two can differ.
        /// </summary>
        public int Total { get; set; }

        /// <summary>
        /// 获取商品结果集
        /// </summary>
        public List<GoodsInfo> Goods { get; set; } = new List<GoodsInfo>();

        #endregion
    }

    /// <summary>
    /// One goods record. GoodsID is numeric while EShopGoodsID is text. Unlike Goods on the
    /// response, skus and units start as null and stay null when the reply omits them.
    /// </summary>
    [Serializable]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class GoodsInfo
    {
        #region Properties
        /// <summary>
        /// 商品ID
        /// </summary>
        public long GoodsID { get; set; }
        
        /// <summary>
        /// 网店商品ID
        /// </summary>
        public string EShopGoodsID { get; set; }

        /// <summary>
        /// 商品编号
        /// </summary>
        public string GoodsCode { get; set; }
        
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }

        /// <summary>
        /// 计量单位
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// SKU列表
        /// </summary>
        public List<SkuInfo> skus { get; set; }

        /// <summary>
        /// Unit List
        /// </summary>
        public List<UnitInfo> units { get; set; }

        #endregion
    }

    /// <summary>
    /// One SKU. Weight is in grams and Size is a decimal here. Price through Price5 are five
    /// separate price tiers that nothing in this class keeps in step.
    /// </summary>
    [Serializable]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class SkuInfo
    {
        #region Properties

        /// <summary>
        /// SkuID
        /// </summary>
        public long SkuID { get; set; }
        
        /// <summary>
        /// SKU
        /// </summary>
        public string SkuCode { get; set; }
        
        /// <summary>
        /// 名称
        /// </summary>
        public string SkuName { get; set; }

        /// <summary> 
        /// 条码
        /// </summary>
        public string BarCode { get; set; }

        /// <summary>
        /// 重量(g)
        /// </summary>
        public decimal Weight { get; set; }

        /// <summary>
        /// 尺码
        /// </summary>
        public decimal Size { get; set; }


        /// <summary>
        /// 价格1
        /// </summary>
        public decimal Price { get; set; }
        
        /// <summary>
        /// 价格2
        /// </summary>
        public decimal Price2 { get; set; }
        
        /// <summary>
        /// 价格3
        /// </summary>
        public decimal Price3 { get; set; }
        
        /// <summary>
        /// 价格4
        /// </summary>
        public decimal Price4 { get; set; }
        
        /// <summary>
        /// 价格5
        /// </summary>
        public decimal Price5 { get; set; }
        
        /// <summary>
        /// 国标码
        /// </summary>
        public string LCMCCode { get; set; }

        #endregion
    }

    /// <summary>
    /// One unit of measure with its own barcode and five price tiers. Rate is a decimal, so
    /// fractional conversion ratios are kept.
    /// </summary>
    [Serializable]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class UnitInfo
    {
        #region Properties

        /// <summary>
        /// 单位名称
        /// </summary>
        public string UnitName { get; set; }
        
        /// <summary> 
        /// 条码
        /// </summary>
        public string BarCode { get; set; }

        /// <summary>
        /// 转化比例
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 价格1
        /// </summary>
        public decimal Price { get; set; }
        
        /// <summary>
        /// 价格2
        /// </summary>
        public decimal Price2 { get; set; }
        
        /// <summary>
        /// 价格3
        /// </summary>
        public decimal Price3 { get; set; }
        
        /// <summary>
        /// 价格4
        /// </summary>
        public decimal Price4 { get; set; }
        
        /// <summary>
        /// 价格5
        /// </summary>
        public decimal Price5 { get; set; }
        #endregion
    }
}
