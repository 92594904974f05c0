/*
 * Paged request for WMS accounts, matched by a query string and a status, and a response carrying
 * a total and one page of account records. Required on Page and PageSize cannot reject 0, because
 * an int's string form is never blank. MaxLength on the response list counts items; on the account
 * text fields it counts encoded bytes, not characters. Classes use the entity attribute with
 * lowercase keys, as the other response models do.
 */
using Carpa.Serialization.Xml;
using Carpa.Web.Ajax;
using SellaTix.Model.PageParam;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace SellaTix.Model.WMS.Account
{
    /// <summary>
    /// 获取账号信息的Model
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class WMSAccountGetEntity : DbQueryParams
    {
        /// <summary>
        /// 当前页
        /// </summary>
        [Required]
        public int Page { get; set; }

        /// <summary>
        /// 一页大小
        /// </summary>
        [Required]
        public int PageSize { get; set; }

        /// <summary>
        /// 查询字符串
        /// </summary>
        [Description("查询信息")]
        public string QueryStr { get; set; }

        /// <summary>
        /// 是否启用
        /// </summary>
        [Description("是否启用")]
        public int Stt { get; set; }
    }

    /// <summary>
    /// Total counts all matching accounts, while AccountList holds only the current page. The list
    /// starts empty rather than null. Its MaxLength(100) counts entries, so a page of 101 accounts
    /// fails validation, and a null list passes.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class WMSAccountGetResponse : ApiResponse
    {
        /// <summary>
        /// 符合条件的WMS账户数量
        /// </summary>
        public int Total { get; set; }

        /// <summary>
        /// WMS账户列表
        /// </summary>
        [MaxLength(100)]
        public List<WMSAccountInfo> AccountList { get; set; } = new List<WMSAccountInfo>();
    }

    /// <summary>
    /// Text fields carry byte limits. ShipperCode allows 100 encoded bytes, which under UTF-8 is
    /// about 33 Chinese characters. The ids and Stt are ints with no validation.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class WMSAccountInfo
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
        public int WMSVendorID { get; set; }

        /// <summary>
        /// 货主名称
        /// </summary>
        [MaxLength(200)]
        public string ShipperName { get; set; }

        /// <summary>
        /// 货主代码
        /// </summary>
        [MaxLength(100)]
        public string ShipperCode { get; set; }

        /// <summary>
        /// 供应商
        /// </summary>
        [MaxLength(200)]
        public string Supplier { get; set; }

        /// <summary>
        /// 用户ID
        /// </summary>
        [MaxLength(50)]
        public string UserID { get; set; }

        /// <summary>
        /// AppKey
        /// </summary>
        [MaxLength(200)]
        public string Appkey { get; set; }

        /// <summary>
        /// AppSecret
        /// </summary>
        [MaxLength(100)]
        public string AppSecret { get; set; }

        /// <summary>
        /// 合作伙伴编号或配送中心编号
        /// </summary>
        [MaxLength(50)]
        public string DivisionCode { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public int Stt { get; set; }

        /// <summary>
        /// These four members have no limits or doc comments, so nothing here constrains their
        /// values.
        /// </summary>
        public string BaseHandle { get; set; }
        public string SttImage { get; set; }
        public int IsAuth { get; set; }
        public int RelWMSAccountID { get; set; }
    }
}
