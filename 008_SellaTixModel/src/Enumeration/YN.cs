namespace SellaTix.Model.Enumeration
{
    /// <summary>
    /// 是/否。调用方只用 ToString() 得到 "Y"/"N"，数值未被使用（取 N = 0，Y = 1）。
    /// </summary>
    public enum YN
    {
        /// <summary>
        /// 否
        /// </summary>
        N = 0,
        /// <summary>
        /// 是
        /// </summary>
        Y = 1
    }
}
