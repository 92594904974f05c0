namespace SellaTix.Model.Entity.Order
{
    /// <summary>
    /// All four fields default to 0. A zero OrderType therefore cannot be told apart from a retail
    /// order, the type coded 0.
    /// </summary>
    public class EShopBillRelation
    {
        /// <summary>
        /// 订单BillNo
        /// </summary>
        public long BillNO { set; get; } = 0;

        /// <summary>
        /// 0 零售单，1 退单，2 入库单 ， 3 渠道换货单
        /// <para>(10, '销售出库单')</para>
        /// <para> (11, '销售退货入库单')</para>
        /// <para>(12, '销售换货出库单')</para>
        /// <para>(13, '销售换货入库单')</para>
        /// <para>(14, '礼品出库单')</para>
        /// <para>(15, '礼品入库单')</para>
        /// </summary>
        public int OrderType { set; get; } = 0;

        /// <summary>
        /// 联查的单据号
        /// </summary>
        public long LCBillNO { set; get; } = 0;

        /// <summary>
        /// 联查的单据类型
        /// <para>(0, '零售单')</para>
        /// <para>(1, '退单')</para>
        /// <para>(2, '入库单')</para>
        /// <para>(3, '渠道换货单')</para>
        /// </summary>
        public int LCBillType{ set; get; } = 0;
    }
}
