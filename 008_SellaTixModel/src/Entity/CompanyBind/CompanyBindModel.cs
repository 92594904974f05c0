namespace SellaTix.Model.Entity.CompanyBind
{
    /// <summary>
    /// 外部接口账号绑定保存参数实体
    /// </summary>
    public class CompanyBindModel
    {
        /// <summary>
        /// 外部帐套
        /// </summary>
        public string CompanyName { get; set; }
         /// <summary>
        /// 密码
        /// </summary>
        public string PassWord { get; set; }
    }
}
