using SellaTix.Model.Base;

namespace SellaTix.Model.MemberIntegral
{
    /// <summary>
    /// 会员购物返券Entiry
    /// </summary>
    public class CustomerPointsModel: EShopSole
    {
        /// <summary>
        /// 手机号码
        /// </summary>
        public string HolderTel { get; set; }

        public int AccountType { get; set; }

        /// <summary>
        /// 返券的数量
        /// </summary>
        public decimal IntegralTotal { get; set; }
        /// <summary>
        /// IntegralTotal and cusTotalPrice are decimal here, while the points params use int.
        /// Values copied across may need rounding.
        /// </summary>
        public string mark { get; set; }

        /// <summary>
        /// 电商类型
        /// </summary>
        public string EShopType { get; set; }

        public int TableType { get; set; }

        public int ID { get; set; }


        /// <summary>
        /// 送积分的卡号
        /// </summary>
        public string CardNo { get; set; }

        /// <summary>
        /// 原积分
        /// </summary>
        public decimal cusTotalPrice { get; set; }
    }
}
