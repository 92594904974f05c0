/*
 * Carries WMS account records for synchronization and the response that reports per-account
 * errors. WMSAccountSyncInfo marks its fields with Description, Required, MaxLength and Valid
 * attributes, and its status fields start as enabled and "Y". WMSAccountSyncResponse extends
 * ApiResponse with an error list that starts empty; each WMSAccountSyncError names the account,
 * the WMS type, the shipper and a message. All three classes use EntityClass with LowerCaseKey set
 * to true.
 */
using Carpa.Web.Ajax;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace SellaTix.Model.WMS.Account
{
    [EntityClass(LowerCaseKey = true), Serializable]
    public class WMSAccountSyncInfo
    {
        [Description("WMS账号自增ID")]
        public int WMSAccountID { get; set; }
        [Description("WMS类型")]
        [Required]
        public int WMSTypeID { get; set; }
        [Description("WMS厂商ID")]
        [Required]
        public int WMSVendorID { get; set; }
        
        [Description("货主名称")]
        [MaxLength(200)]
        [Required]
        public string ShipperName { get; set; }

        [Description("货主代码")]
        [MaxLength(100)]
        [Required]
        public string ShipperCode { get; set; }
        [Description("供应商")]
        [MaxLength(200)]
        public string Supplier { get; set; }
        [Description("用户ID")]
        [MaxLength(50)]
        public string UserID { get; set; }

        /// <summary>
        /// A new record starts enabled (1) unless the caller sets Stt, which matches the
        /// description's note that new accounts are enabled by default.
        /// </summary>
        private int _stt = 1;
        [Description("0=停用，1=启用（新增：默认启用）")]
        public int Stt { get { return _stt; } set { _stt = value; } }
        /// <summary>
        /// IsValid starts as "Y", and the Valid attribute lists "Y" and "N" as its values.
        /// </summary>
        private string isValid = "Y";
        [Valid(new string[] { "Y", "N" }, true)]
        public string IsValid { get { return isValid; } set { isValid = value; } }
        public int RelWMSAccountID { get; set; }
    }
    [EntityClass(LowerCaseKey = true), Serializable]
    public class WMSAccountSyncResponse : ApiResponse
    {
        /// <summary>
        /// ErrorList starts as an empty list, so errors can be added to it directly; the setter can
        /// replace the whole list.
        /// </summary>
        private List<WMSAccountSyncError> _errorList = new List<WMSAccountSyncError>();
        public List<WMSAccountSyncError> ErrorList
        {
            get { return _errorList; }
            set { _errorList = value; }
        }
    }
    [EntityClass(LowerCaseKey = true), Serializable]
    public class WMSAccountSyncError
    {
        public int WMSAccountID { get; set; }
        public int WMSTypeID { get; set; }
        public string ShipperName { get; set; }
        public string ShipperCode { get; set; }
        public string Message { get; set; }
    }
}
