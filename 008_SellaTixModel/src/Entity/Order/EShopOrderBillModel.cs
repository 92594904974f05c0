using System;

namespace SellaTix.Model.Entity.Order
{
    /// <summary>
    /// EShopOrderBillModel(电商单头表)
    /// </summary>
    [Serializable]
    public class EShopOrderBillModel
    {
        #region 属性

        /// <summary>
        /// Order header. The date and time fields are strings, not DateTime, so this type neither
        /// parses nor checks their format.
        /// </summary>
        public long BillNO { get; set; }
        /// <summary>
        /// OrderType is a plain int, and this type puts no range check on it.
        /// </summary>
        public int OrderType { get; set; }
        /// <summary> 订单号 </summary>
        public string OrderCode { get; set; }
        /// <summary> 物流单号 </summary>
        public string EShopBillCode { get; set; }
        /// <summary> 平台名称 </summary>
        public string PlatformName { get; set; }
        /// <summary> 电商平台ID </summary>
        public int EShopID { get; set; }
        /// <summary>
        /// Carrier name. LogisticsCode below holds the carrier code and ElyID the express number.
        /// </summary>
        public string LogisticsName { get; set; }

        /// <summary>物流代码 </summary>  
        public string LogisticsCode { get; set; }

        /// <summary> 快递单号  </summary>
        public string ElyID { get; set; }

        /// <summary>
        /// WhsID, BTypeID and AccountID are string IDs. Quantities and amounts are decimal.
        /// </summary>
        public string WhsID { get; set; }

        /// <summary> 客户编码 </summary>
        public string BTypeID { get; set; }
        /// <summary> 财务账号 </summary>
        public string AccountID { get; set; }
        /// <summary> 订单数量 </summary>
        public decimal Qty { get; set; }
        /// <summary> 实付金额 </summary>
        public decimal Total { get; set; }
        /// <summary> 买家留言 </summary>
        public string BuyerMessage { get; set; }
        /// <summary> 订单优惠 </summary>
        public decimal Privilege { get; set; }
        /// <summary> 买家运费 </summary>
        public decimal BuyFreight { get; set; }
        /// <summary> 订单摘要 </summary>
        public string Remark { get; set; }
        /// <summary> 创建时间 </summary>
        public string CreateTime { get; set; }
        /// <summary> 订单日期 </summary>
        public string BillDate { get; set; }
        /// <summary> 发货日期 </summary>
        public string SendDate { get; set; }
        /// <summary> net接口时的下载类型 </summary>
        public int DownType { get; set; }
        /// <summary> 总运费 </summary>
        public decimal FreightTotal { get; set; }
        /// <summary> 打印单号与物流单号一致 </summary>
        public string DDTMSDeliveryCode { get; set; }

        #endregion

    }
}
