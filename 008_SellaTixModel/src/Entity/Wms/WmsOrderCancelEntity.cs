using Carpa.Web.Ajax;
using SellaTix.Model.Enumeration.WMS;
using System;
using System.Collections.Generic;

namespace SellaTix.Model.Entity.Wms
{
    /// <summary>
    /// 订单取消
    /// </summary>
   [Serializable]
    [EntityClass(LowerCaseKey = true)]
   public class WmsOrderCancelEntity:DBModel
    {
        /// <summary>
        /// 批量取消的单据信息
        /// </summary>
        public List<OrderCancelModel> cancelOrders { get; set; }
    }

    /// <summary>
    /// 取消请求对象
    /// </summary>
    public class OrderCancelModel
    {
        /// <summary>
        /// Wms仓库源配ID
        /// </summary>
        public string WMSWhsCode { get; set; }

        /// <summary>
        /// WMS单据编号
        /// </summary>
        public string WMSOrderCode { get; set; }

        /// <summary>
        /// WMS来源ID
        /// </summary>
        public string WMSOrderID { get; set; }

        /// <summary>
        /// 订单类型
        /// </summary>
        public WMSOrderType OrderType { get; set; }

        /// <summary>
        /// 取消原因
        /// </summary>
        public string CancelReason { get; set; }

        /// <summary>
        /// 三方生成的单据编码，回传给WInt（单据编号对应）
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// 三方生成的单据编码，回传给WInt（单据编号对应）
        /// </summary>
        public string Vchcode { get; set; }

        /// <summary>
        /// VchType
        /// </summary>
        public int VchType { get; set; }

        /// <summary>
        /// UserID
        /// </summary>
        public string UserID { get; set; }

        /// <summary>
        /// WMS类型
        /// </summary>
        public WMSType WmsType { get; set; }

        /// <summary>
        /// 快递公司编码，用于回传运单号
        /// </summary>
        public string ShipperCode { get; set; }
    }

}
