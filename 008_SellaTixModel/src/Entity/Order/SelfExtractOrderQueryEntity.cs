using Carpa.Web.Ajax;
using System;

namespace SellaTix.Model.Entity.Order
{
    /// <summary>
    /// 自提订单查询
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SelfExtractOrderQueryEntity : BaseModel
    {
        /// <summary>
        /// 电商平台编号
        /// </summary>
        public string EShopType { get; set; }

        /// <summary>
        /// 取货号（自提码）
        /// </summary>
        public string DeliveryCode { get; set; }

        /// <summary>
        /// CellPhone（手机号）
        /// </summary>
        public string CellPhone { get; set; }
    }
}
