using System;
using SellaTix.Model.PageParam;

namespace SellaTix.Model.Entity.Order
{
    /// <summary>
    /// 天猫订单管理
    /// </summary>
    [Serializable]
    public class AliOrderManageModel :SpQueryParams
    {
        /// <summary>
        /// 订单编号
        /// </summary>
        public string AliBillCode { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndDate { get; set; }

        /// <summary>
        /// 商品code
        /// </summary>
        public string GoodsCode { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }

        /// <summary>
        /// 是否当面付
        /// </summary>
        public int IsFacePay { get; set; }

        /// <summary>
        /// 当面付状态
        /// </summary>
        public int IsFacePayStateMemo { get; set; }

        /// <summary>
        /// 是否已经上传数据
        /// </summary>
        public int IsUpLoad { get; set; }

        /// <summary>
        /// 匹配状态
        /// </summary>
        public int RelateState { get; set; }

        /// <summary>
        /// 箱号
        /// </summary>
        public string SaleNumber { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime StartDate { get; set; }
    }
}
