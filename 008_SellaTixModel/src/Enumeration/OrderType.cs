namespace SellaTix.Model.Enumeration
{
    /// <summary>
    /// All is 0 and works as the no-filter choice. The other values are implicit, so reordering the
    /// members changes their numbers.
    /// </summary>
    public enum OrderType
    {
        /// <summary>
        /// 全部
        /// </summary>
        [Model.EnumDescription("全部")]
        All,

        /// <summary>
        /// 已发货（正向订单）
        /// </summary>
        [Model.EnumDescription("已发货")]
        Delivered,

        /// <summary>
        /// 换货
        /// </summary>
        [Model.EnumDescription("换货")]
        Exchange,

        /// <summary>
        /// 退款退货
        /// </summary>
        [Model.EnumDescription("退款退货")]
        Return,

        /// <summary>
        /// 仅退款
        /// </summary>
        [Model.EnumDescription("仅退款")]
        Refund,

        // WMS outbound bill types, as the outbound page's filter numbers them (0 is All).
        XSCCD = 1,
        DBD = 2,
        CGTHD = 3,
        DWHBD = 4,
        JMSHHD = 5,
        CJXTD = 6,
        BSD = 7
    }
}
