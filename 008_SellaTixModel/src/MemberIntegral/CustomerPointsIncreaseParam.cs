using System;
using SellaTix.Model.Base;

namespace SellaTix.Model.MemberIntegral
{
    /// <summary>
    /// Points is an int change and can carry either sign. EShopType uses the enum type here.
    /// </summary>
    [Serializable]
    public class CustomerPointsIncreaseParam : EShopSole
    {
        /// <summary>
        /// EShopType
        /// </summary>
        /// <value>The type of the e shop.</value>
        public EShopType EShopType { get; set; }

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
        public int TableType { get; set; }
        public int ID { get; set; }

        /// <summary>
        /// 卡
        /// </summary>
        public string CardNum { get; set; }
    }
}
