/*
 * Request to add, update or delete a batch of WMS accounts, checked for action type and batch
 * size.
 */
using Carpa.Web.Ajax;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace SellaTix.Model.WMS.Account
{
    /// <summary>
    /// 同步账号信息的Model
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    [Serializable]
    public class WMSAccountSyncEntity : DBModel
    {
        /// <summary>
        /// 操作类型
        /// </summary>
        [Description("操作类型")]
        [Valid(new string[] { "addorupdate", "delete" })]
        [Required]
        public string ActionType { get; set; }

        /// <summary>
        /// WMS账户列表
        /// </summary>
        [Description("WMS账号同步列表")]
        [MaxLength(100)]
        [Required]
        public List<WMSAccountSyncInfo> AccountList
        { 
            // ActionType must be addorupdate or delete in any case; being Required, a blank value
            // fails.
            get
            {
                return this._accountList;
            }

            // The setter accepts null. Required then fails for null and for an empty list, and
            // MaxLength(100) fails above 100 entries.
            set
            {
                this._accountList = value;
            }
        }

        /// <summary>
        /// Starts empty, so an object built without a list fails Required until entries are added.
        /// </summary>
        private List<WMSAccountSyncInfo> _accountList = new List<WMSAccountSyncInfo>();

    }
}
