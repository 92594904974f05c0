/*
 * Defines a one-value account query, a WMS account request whose Action is AUTH, CANCEL or CHECK,
 * and a response returning a URL.
 */
using Carpa.Web.Ajax;
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace SellaTix.Model.WMS.Account
{
    /// <summary>
    /// 账号查询条件
    /// </summary>
    public class AccountQuery
    {
        public string Value { get; set; }
    }

    /// <summary>
    /// Inherits ZTID from DBModel. Action matches in any case, and a blank Action passes because it
    /// carries no Required.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class WMSAccountAuthEntity : DBModel
    {
        /// <summary>
        /// WMS账户自增ID
        /// </summary>
        public int WMSAccountID { get; set; }
        /// <summary>
        /// WMS服务类型ID
        /// </summary>
        public int WMSTypeID { get; set; }
        /// <summary>
        /// WMS服务商ID
        /// </summary>
        public int WMSVenderID { get; set; }

        /// <summary>
        /// 授权
        /// </summary>
        [Valid(new string[] { "AUTH", "CANCEL", "CHECK" })]
        public string Action { get; set; }
    }

    /// <summary>
    /// Adds a Url to the message and code from the response base.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class WMSAccountAuthResponse : ApiResponse
    {
        /// <summary>
        /// url
        /// </summary>
        public string Url { get; set; }
    }
}
