using System;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Entity.Limit
{
    /// <summary>
    /// 当前操作员的权限货品查询条件
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class LimitItemsEntity : DBModel
    {
        /// <summary>
        /// ERPUserCode
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 是否为管理员账号
        /// </summary>
        public bool IsAdmin { get; set; }
    }
}
