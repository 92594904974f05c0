using System;

namespace SellaTix.Model.Entity.Order
{
    [Serializable]
    public class EShopOrderBuyInfoModel
    {
        #region 属性

        /// <summary>
        /// BillID links this buyer and address record to its order header. The other fields are
        /// free-form strings with no length limits here.
        /// </summary>
        public long BillID { get; set; }
        /// <summary> 会员名称</summary>
        public string BuyerAccount { get; set; }
        /// <summary> 收货人 </summary>
        public string Receiver { get; set; }
        /// <summary> 固定电话 </summary>
        public string Tel { get; set; }
        /// <summary> 移动电话 </summary>
        public string MTel { get; set; }
        /// <summary> 省份 </summary>
        public string Province { get; set; }
        /// <summary> 城市 </summary>
        public string City { get; set; }
        /// <summary> 城区 </summary>
        public string District { get; set; }
        /// <summary> 收货地址 </summary>
        public string Address { get; set; }
        /// <summary> 邮编 </summary>
        public string PostCode { get; set; }

        #endregion
    }
}
