namespace SellaTix.AutoService.Entity
{
    /// <summary>
    /// 自动服务定时器处理类型
    /// </summary>
    public enum HandleType: int
    {
        /// <summary>
        /// 必备
        /// </summary>
        Public = 0,

        #region 可配置

        /// <summary>
        /// 单据下载
        /// </summary>
        OrderDown = 1,

        /// <summary>
        /// 库存同步
        /// </summary>
        StockSync = 2,

        /// <summary>
        /// 单据回写
        /// </summary>
        OrderInv = 3,

        #endregion

        /// <summary>
        /// 省市区绑定校验
        /// </summary>
        BindingVerify = 4,

        /// <summary>
        /// 客户地址
        /// </summary>
        CustomAddress = 5,

        /// <summary>
        /// 商品档案
        /// </summary>
        Goods = 6,

        /// <summary>
        /// 客户、供应商档案
        /// </summary>
        BType = 7,
    }
}
