using System;
using System.Collections.Generic;
using Carpa.Web.Ajax;
using SellaTix.Model.Enumeration.WMS;

namespace SellaTix.Model.Entity.Wms
{
    /// <summary>
    /// 订单状态查询模型
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class WmsOrderStatusQueryRequest : DBModel
    {
        /// <summary>
        /// Defaults to an empty string rather than null, so the query type is always present when
        /// serialized.
        /// </summary>
        public string QueryType { set; get; } = string.Empty;

        /// <summary>
        /// 注册success时返回的物流公司编码
        /// </summary>
        public string ShipperCode { set; get; }

        /// <summary>
        /// UserID
        /// </summary>
        public string UserID { set; get; }

        /// <summary>
        /// WMS类型
        /// </summary>
        public WMSType WmsType { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public string OrderType { get; set; }

        /// <summary>
        /// ERP单据号集合
        /// </summary>
        public List<string> ErpOrderCodes { set; get; }
    }
}
