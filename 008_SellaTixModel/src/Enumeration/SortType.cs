namespace SellaTix.Model.Enumeration
{
    /// <summary>
    /// 当添加新项时，注意对应表格标题设置。
    /// </summary>
    public enum SortType
    {
        /// <summary>
        /// 默认
        /// </summary>
        Default=0,
        /// <summary>
        /// 按显示文本
        /// </summary>
        DisplayText=1,
        /// <summary>
        /// 按等级
        /// </summary>
        Rank=2
    }
}
