/*
 * Paged request for WMS warehouse mappings. It filters by optional WMS and ERP warehouse ids, an
 * account id, a warehouse code and shipper details, and comes with a response listing warehouse
 * pairs. JSON names are lowercase and nulls are left out, which affects only the nullable ids and
 * the strings. Page, PageSize and WmsAccountID are plain ints, so they are always written, 0
 * included. ShipperName and ShipperCode are capped at 200 and 100 encoded bytes.
 */
using SellaTix.Model.TCBase;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using Carpa.Web.Ajax;
using Carpa.Serialization.Xml;

namespace SellaTix.Model.WMS.Account
{
    /// <summary>
    /// 获取WMS仓库信息的Model
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class WmsWhsGetEntity : DBModel
    {
        #region 共用属性
        /// <summary>
        /// 当前页
        /// </summary>
        [JsonProperty("page", NullValueHandling = NullValueHandling.Ignore)]
        [Required]
        public int Page { get; set; }

        /// <summary>
        /// 每页数量
        /// </summary>
        [JsonProperty("pagesize", NullValueHandling = NullValueHandling.Ignore)]
        [Required]
        public int PageSize { get; set; }
        #endregion

        #region 接口入参

        /// <summary>
        /// WMS仓库ID
        /// </summary>
        [Description("WMS仓库ID")]
        [JsonProperty("wmswhsid", NullValueHandling = NullValueHandling.Ignore)]
        public int? WmsWhsID { get; set; }

        /// <summary>
        /// ERP仓库ID
        /// </summary>
        [Description("ERP仓库ID")]
        [JsonProperty("whserpid", NullValueHandling = NullValueHandling.Ignore)]
        public int? WhsErpID { get; set; }

        /// <summary>
        /// WMS账号自增ID
        /// </summary>
        [Description("WMS账号自增ID")]
        [JsonProperty("wmsaccountid", NullValueHandling = NullValueHandling.Ignore)]
        public int WmsAccountID { get; set; }

        /// <summary>
        /// WMS仓库代码
        /// </summary>
        [Description("WMS仓库代码")]
        [JsonProperty("wmswhscode", NullValueHandling = NullValueHandling.Ignore)]
        public string WmsWhsCode { get; set; }

        /// <summary>
        /// 货主名称
        /// </summary>
        [Description("货主名称")]
        [MaxLength(200)]
        [JsonProperty("shippername", NullValueHandling = NullValueHandling.Ignore)]
        public string ShipperName { get; set; }

        /// <summary>
        /// 货主代码
        /// </summary>
        [Description("货主代码")]
        [MaxLength(100)]
        [JsonProperty("shippercode", NullValueHandling = NullValueHandling.Ignore)]
        public string ShipperCode { get; set; }
        #endregion
    }

    /// <summary>
    /// Adds the warehouse list to the message and code from the response base.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class WmsWhsGetResponse : ApiResponse
    {
        /// <summary>
        /// WMS仓库列表
        /// </summary>
        [MaxLength(100)]
        public List<WmsWhsInfo> WmsWhsList
        {
            get
            {
                return wmsWhsList;
            }
            set
            {
                wmsWhsList = value;
            }
        }
        /// <summary>
        /// Starts empty. MaxLength(100) counts entries, so 101 fail validation, while a null list
        /// set through the property passes.
        /// </summary>
        private List<WmsWhsInfo> wmsWhsList = new List<WmsWhsInfo>();
    }

    /// <summary>
    /// WhsErpID is a string here but an int? in the request, so the two cannot be assigned to each
    /// other without conversion.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class WmsWhsInfo
    {
        /// <summary>
        /// ERP仓库Code
        /// </summary>
        public string WhsErpID { get; set; }

        /// <summary>
        /// WMS仓库Code
        /// </summary>
        public string WmsWhsCode { get; set; }

        /// <summary>
        /// 付款账户
        /// </summary>
        public string PaymentAccount { get; set; }
    }
}
