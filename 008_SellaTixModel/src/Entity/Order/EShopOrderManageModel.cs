using System;
using SellaTix.Model.PageParam;

namespace SellaTix.Model.Entity.Order
{
    /// <summary>
    /// 订单管理查询条件Model
    /// </summary>
    [Serializable]
    public class EShopOrderManageModel : SpQueryParams
    {
        /// <summary>
        /// 电商平台ID
        /// </summary>
        public int[] EShopID { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime StartDate { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndDate { get; set; }
        /// <summary>
        /// eshop单号
        /// </summary>
        public string OrderCode { get; set; } = string.Empty;
        /// <summary>
        /// 物流单号
        /// </summary>
        public string BillCode { get; set; } = string.Empty;
        /// <summary>
        /// 物流业务ID
        /// </summary>
        public string ElyID { get; set; }
        /// <summary>
        /// 订单状态0：在ERP中的状态1：在电商中的状态
        /// </summary>
        public int OrderStatus { get; set; }

        /// <summary>
        /// 出库单状态
        /// </summary>
        public int StockOrderStatus { get; set; }
        /// <summary>
        /// 类型0：普通零售1：退货2：入库3：渠道退货
        /// </summary>
        public int OrderType { get; set; }

        /// <summary>
        /// 筛选订单开关
        /// </summary>
        public bool IsOrder { get; set; }
    }
}
