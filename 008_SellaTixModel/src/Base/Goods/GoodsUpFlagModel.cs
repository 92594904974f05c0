namespace SellaTix.Model.Base.Goods
{
    /// <summary>
    /// 商品状态更新实体
    /// </summary>
    public class GoodsUpFlagModel
    {
        /// <summary>
        /// ErpID names the goods whose UpFlag is updated.
        /// </summary>
        public string ErpID { get; set; }
        /// <summary>
        /// 商品状态字段
        /// </summary>
        public int UpFlag { get; set; }
    }
}
