using System;

namespace SellaTix.Model.Entity.Customer
{
    /// <summary>
    /// 会员日志参数实体
    /// </summary>
    [Serializable]
    public class HHCustomerAddLogEntity
    {
        /// <summary>
        /// 会员卡ID
        /// </summary>
        public int CardID { get; set; }
        /// <summary>
        /// 增加积分数
        /// </summary>
        public int DealIntegral { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string InputNO { get; set; }
        /// <summary>
        /// 变更日期
        /// </summary>
        public string DealDate { get; set; }
        /// <summary>
        /// 说明此次变化的原因
        /// </summary>
        public string DealWhat { get; set; }
        /// <summary>
        /// IsSuccess and LogID record whether this points log was written and under which log id.
        /// </summary>
        public bool IsSuccess { get; set; }
        public int LogID { get; set; }
    }
}
