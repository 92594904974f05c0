/*
 * Request shape for syncing financial accounts: AccountSyncEntity carries an ActionType that its
 * Valid attribute limits to "addorupdate" or "delete", plus a list of AccountInfo rows in which
 * AccountCode and ErpID are Required. All length and value limits exist only as attributes, so
 * they apply only where the Carpa validation reads them; the types themselves check nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Carpa.Web.Ajax;


namespace SellaTix.Model.Entity.Account
{
    /// <summary>
    /// 财务账单同步
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class AccountSyncEntity
    {
        /// <summary>
        /// 操作类型
        /// </summary>
        [Description("操作类型")]
        [Valid(new string[] { "addorupdate", "delete" }, true)]
        [Required]
        public string ActionType { get; set; }
        /// <summary>
        /// 账户信息
        /// </summary>
        [Description("账户信息")]
        [Required]
        [MaxLength(100)]
        public List<AccountInfo> Accounts { get; set; }
    }
    /// <summary>
    /// 账户信息
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class AccountInfo
    {
        /// <summary>
        /// 会计科目编号
        /// </summary>
        [Description("账户编号")]
        [Required]
        [MaxLength(50)]
        public string AccountCode { get; set; }
        /// <summary>
        /// 会计科目名称
        /// </summary>
        [MaxLength(100)]
        public string AccountName { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [MaxLength(200)]
        public string Remark { get; set; }
        /// <summary>
        /// 是否有效Y有效N无效
        /// </summary>
        private string isValid = "Y";
        /// <summary>
        /// 是否有效Y有效N无效
        /// </summary>
        [Valid(new string[] { "Y", "N" }, true)]
        public string IsValid
        {
            get
            {
                return isValid;
            }
            // The setter stores any string, including null or values other than "Y" and "N"; only
            // the Valid attribute names those two. An instance whose IsValid is never set reads
            // "Y".
            set
            {
                isValid = value;
            }
        }
        /// <summary>
        /// erpID
        /// </summary>
        [MaxLength(50)]
        [Required]
        public string ErpID { get; set; }
    }
}
