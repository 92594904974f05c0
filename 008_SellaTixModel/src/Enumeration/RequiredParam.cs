namespace SellaTix.Model.Enumeration
{
    /// <summary>
    /// These are the parameters a WMS call must carry. They are numbered 1 to 5, so 0 is not a
    /// valid parameter.
    /// </summary>
    public enum RequiredParam
    {
        /// <summary>
        /// 方法名
        /// </summary>
        Method = 1,
        /// <summary>
        /// 时间戳
        /// </summary>
        TimeStamp = 2,
        /// <summary>
        /// WMS服务平台授权码
        /// </summary>
        AppKey = 3,
        /// <summary>
        /// WMS会话TOKEN，即凭证
        /// </summary>
        Token = 4,
        /// <summary>
        /// 签名验证
        /// </summary>
        Sign = 5
    }
}
