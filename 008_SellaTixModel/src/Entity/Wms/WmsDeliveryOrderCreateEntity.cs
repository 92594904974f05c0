using Carpa.Web.Ajax;
using System;
using System.Collections.Generic;

namespace SellaTix.Model.Entity.Wms
{
    /// <summary>
    /// 零售出库
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class WmsDeliveryOrderCreateEntity
    {
        /// <summary>
        /// 出库单信息(一个单位可能一次下达多个零售订单)
        /// </summary>
        public List<DeliveryOrderCreateModel> orderList { get; set; }
    }
}
