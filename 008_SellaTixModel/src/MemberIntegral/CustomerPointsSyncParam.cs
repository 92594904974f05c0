using SellaTix.Model.Base;

namespace SellaTix.Model.MemberIntegral
{
    /// <summary>
    /// 会员积分增加和减少
    /// </summary>
    public class CustomerPointsSyncParam: EShopSole
    {
        /// <summary>
        /// 人员ID
        /// </summary>
        public string AccountID { get; set; }


        public int AccountType { get; set; }

        /// <summary>
        /// 积分变化
        /// </summary>
        public int Points { get; set; }

        /// <summary>
        /// 原因
        /// </summary>
        public string Reason { get; set; }
        /// <summary>
        /// EShopType
        /// </summary>
        /// <value>The type of the e shop.</value>
        public EShopType EShopType { get; set; }
        /// <summary>
        /// EShopType here is the EShopType type, while CustomerPointsModel holds it as a string.
        /// cusTotalPrice is an int here but a decimal there.
        /// </summary>
        public int TableType { get; set; }

        public int ID { get; set; }


        /// <summary>
        /// 卡号
        /// </summary>
        public string CardNo { get; set; }

        /// <summary>
        /// 多余积分
        /// </summary>
        public int cusTotalPrice { get; set; }
    }
}
