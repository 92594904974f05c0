namespace SellaTix.Model.MemberIntegral
{
    /// <summary>
    /// 会员积分变更记录
    /// </summary>
    public class MemberShipPointsLogModel
    {
        /// <summary>
        /// 记录编号
        /// </summary>
        public int LogID { get; set; }

        /// <summary>
        /// 积分
        /// </summary>
        public int Amount { get; set; }

        /// <summary>
        /// 会员编号
        /// </summary>
        public int MemberShipID { get; set; }
    }
}
