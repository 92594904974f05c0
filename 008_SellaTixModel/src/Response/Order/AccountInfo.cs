using System;
using System.ComponentModel.DataAnnotations;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Response.Order
{
    /// <summary>
    /// 帳款信息
    /// </summary>
    [Serializable, EntityClass(LowerCaseKey = true)]
    public class AccountInfo
    {
        /// <summary>
        /// 客戶代號
        /// </summary>
        public string Account_ErpID { get; set; }
        /// <summary>
        /// 總金額
        /// </summary>
        public decimal Total { get; set; }
    }
}
