using System.Collections.Generic;

namespace SellaTix.Model.Entity.Order
{
    /// <summary>
    /// 批量更新订单物流与发货信息
    /// </summary>
    public class OrderBatchDeliveryEntity : BaseModel
    {
        /// <summary>
        /// 订单信息
        /// </summary>
        public List<OrderBatchInfo> OrderInfos { get; set; }
    }

    public class OrderBatchInfo
    {
        /// <summary>
        /// JsonIgnore keeps BillID out of Json.NET output and input. A deserialised OrderBatchInfo
        /// always has BillID 0 until code sets it.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        /// <summary> 订单ID </summary>
        public long BillID { get; set; }
        /// <summary>
        /// 电商单号
        /// </summary>
        public string OrderCode { get; set; }
        /// <summary>
        /// Erp单号
        /// </summary>
        public string ErpOrderCode { get; set; }
        /// <summary>
        /// 订单类型 零售单OM 出库单BS
        /// </summary>
        public string OrderType { get; set; }
    }
}
