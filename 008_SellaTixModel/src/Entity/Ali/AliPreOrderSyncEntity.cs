using System;
using System.Collections.Generic;
using System.ComponentModel;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Entity.Ali
{
    /// <summary>
    /// ali网店上传实体
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class AliPreOrderCreateEntity : BaseModel
    {
        /// <summary>
        /// 网店ID
        /// </summary>
        [Description("网店ID")]
        [Required]
        public int EShopID { get; set; }

        /// <summary>
        /// 预定单
        /// </summary>
        [Description("预定单")]
        [Required]
        [MaxLength(50)]
        public List<PreOrder> PreOrders { get; set; }
    }

    /// <summary>
    /// 预订单实体
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class PreOrder
    {
        /// <summary>
        /// 预定单编号
        /// </summary>
        [Description("预定单编号")]
        [Required]
        public string PreOrderCode { get; set; }

        /// <summary>
        /// 1线下配送 2快递配送 3送货上门
        /// </summary>
        public int LogisticsType { get; set; } = 1;

        /// <summary>
        /// 专业市场
        /// </summary>
        [Description("专业市场")]
        [Required]
        public string MarkerName { get; set; }

        /// <summary>
        /// 配送费
        /// </summary>
        public int PostFee { get; set; }

        /// <summary>
        /// 预定单总金额(=sum(订单详情Total)+配送费)
        /// </summary>
        public int TotalAmount { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 详情列表
        /// </summary>
        [Description("详情列表")]
        [Required]
        public List<PreOrderDetail> Details { get; set; }
    }

    /// <summary>
    /// One line of a pre-order. Total is expected to equal BuyAmount times AuctionPrice, e.g. 3
    /// pieces at 150 give 450. The parent TotalAmount is the sum of line totals plus PostFee. All
    /// amounts are ints, so the unit chosen must have no fractional part.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class PreOrderDetail
    {
        /// <summary>
        /// 货品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 款式编号
        /// </summary>
        public string GoodsErpID { get; set; }

        /// <summary>
        /// 货品编号
        /// </summary>
        public long GoodsID { get; set; }

        /// <summary>
        /// 颜色名称
        /// </summary>
        public string SKUName { get; set; }

        /// <summary>
        /// 颜色编号
        /// </summary>
        public string SKUErpID { get; set; }

        /// <summary>
        /// 单位名称
        /// </summary>
        public string UnitName { get; set; }

        /// <summary>
        /// 单位编号
        /// </summary>
        public string UnitErpID { get; set; }

        /// <summary>
        /// 购买数量
        /// </summary>
        public int BuyAmount { get; set; }

        /// <summary>
        /// 起批价
        /// </summary>
        public int AuctionPrice { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 订单详情总金额(=BuyAmount*AuctionPrice)
        /// </summary>
        public int Total { get; set; }

    }
}
