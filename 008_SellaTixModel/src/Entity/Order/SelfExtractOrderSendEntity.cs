using Carpa.Web.Ajax;
using System;
using System.Collections.Generic;

namespace SellaTix.Model.Entity.Order
{
    /// <summary>
    /// 自提订单确认发货
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SelfExtractOrderSendEntity : BaseModel
    {
        /// <summary>
        /// 电商平台编号
        /// </summary>
        public string EShopType { get; set; }

        /// <summary>
        /// Erp订单号列表
        /// </summary>
        public List<string> BillNo { get; set; }
    }
}
