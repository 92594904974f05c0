using Carpa.Web.Ajax;
using System;
using System.Collections.Generic;

namespace SellaTix.Model.Entity.Goods.GoodsDownload
{
    /// <summary>
    /// 天猫货品绑定
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class AliItemMatchEntity
    {
        /// <summary>
        /// 货品信息清单
        /// </summary>
        public List<GoodsInfo> Items { get; set; } = new List<GoodsInfo>();

    }

    /// <summary>
    /// A separate type from Goods.GoodsInfo. It has a long GoodsID and uses ErpID where that class
    /// has ERPID.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class GoodsInfo
    {
        /// <summary>
        /// 货品ID
        /// </summary>
        public long GoodsID { get; set; }

        /// <summary>
        /// 货品编码
        /// </summary>
        public string GoodsCode { get; set; }
        /// <summary>
        /// 产品名称同GoodsName ，登陆后已删除
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// EPR货品编码
        /// </summary>
        public string ErpID { get; set; }
        /// <summary>
        /// 颜色、规格
        /// </summary>
        public List<SkuInfo> Skus { get; set; } = new List<SkuInfo>();

        /// <summary>
        ///辅助单位计量
        /// </summary>
        private List<UnitInfo> secondaryUnit = new List<UnitInfo>();
        /// <summary>
        ///辅助单位计量
        /// </summary>
        public List<UnitInfo> SecondaryUnit
        {
            get
            {
                return secondaryUnit;
            }
            // The backing list starts empty, but the setter accepts null, so SecondaryUnit can be
            // null after assignment.
            set
            {
                secondaryUnit = value;
            }
        }

    }

    /// <summary>
    /// SkuID is a long. ErpID links the SKU to its ERP spec code.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SkuInfo
    {
        /// <summary>
        /// 颜色规格ID
        /// </summary>
        public long SkuID { get; set; }
        /// <summary>
        /// 颜色规格编码
        /// </summary>
        public string SkuCode { get; set; }
        /// <summary>
        /// 颜色规格名称
        /// </summary>
        public string SkuName { get; set; }
        /// <summary>
        /// EPR规格编码
        /// </summary>
        public string ErpID { get; set; }
    }

    /// <summary>
    /// Carries only a name and an ERP code, with no rate, barcode or prices as in
    /// Goods.SecondaryUnit.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class UnitInfo
    {
        /// <summary>
        /// 天猫绑定的计量单位名称
        /// </summary>
        public string UnitName { get; set; }
        /// <summary>
        /// 计量单位编码
        /// </summary>
        public string ErpID { get; set; }
    }
}
