/*
 * Defines the WMS request payloads: the stocktake confirmation, the dispatch-order acceptance
 * message and the outbound-order confirmation. An InventoryOrder header carries its detail rows in
 * Items, and each InventoryOrderItem repeats the header's order code under the same "danjbh" key,
 * with its own line number added. The header and the rows both hold book, counted and difference
 * quantities. JsonProperty maps each C# name to its short wire key. NullValueHandling.Ignore drops
 * only reference-type fields whose value is null, so the int and decimal fields are always
 * written. For example, a header with no rows still sends "number": 0 and "chaysl": 0, while a
 * null Items is left out entirely and an empty list is sent as []. The two classes that extend
 * ApiSysParam have no JsonProperty attributes, so their property names go out unchanged.
 */
namespace SellaTix.Model.Api.WMS
{
    using Carpa.Web.Script;
    using SellaTix.Model;
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// 盘点单确认接口-盘点单
    /// </summary>
    public class InventoryOrder
    {
        /// <summary>
        /// 必填项
        /// </summary>
        [Required]
        [JsonProperty(PropertyName = "danjbh", NullValueHandling = NullValueHandling.Ignore)]
        [Description("danjbh")]
        public string WmsOrderCode { get; set; }

        /// <summary>
        /// 必填项-单据明细数
        /// </summary>
        [Required]
        [JsonProperty(PropertyName = "number", NullValueHandling = NullValueHandling.Ignore)]
        [Description("number")]
        public int DetailNum { get; set; }

        /// <summary>
        /// 日期
        /// </summary>
        [JsonProperty(PropertyName = "rq", NullValueHandling = NullValueHandling.Ignore)]
        [Description("rq")]
        public string Date { get; set; }

        /// <summary>
        /// 时间
        /// </summary>
        [JsonProperty(PropertyName = "ontime", NullValueHandling = NullValueHandling.Ignore)]
        [Description("ontime")]
        public string Time { get; set; }

        /// <summary>
        /// 部门名称
        /// </summary>
        [JsonProperty(PropertyName = "bummc", NullValueHandling = NullValueHandling.Ignore)]
        [Description("bummc")]
        public string DeptName { get; set; }

        /// <summary>
        /// 操作员
        /// </summary>
        [JsonProperty(PropertyName = "caozy", NullValueHandling = NullValueHandling.Ignore)]
        [Description("caozy")]
        public string Operator { get; set; }

        /// <summary>
        /// 业务员    
        /// </summary>
        [JsonProperty(PropertyName = "yewy", NullValueHandling = NullValueHandling.Ignore)]
        [Description("danjbh")]
        public string Remark { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        [JsonProperty(PropertyName = "zhaiy", NullValueHandling = NullValueHandling.Ignore)]
        [Description("zhaiy")]
        public string Summary { get; set; }

        /// <summary>
        /// 总账面数量
        /// </summary>
        [JsonProperty(PropertyName = "zhangmsl", NullValueHandling = NullValueHandling.Ignore)]
        [Description("zhangmsl")]
        public decimal BookQty { get; set; }

        /// <summary>
        /// 实盘数量
        /// </summary>
        [JsonProperty(PropertyName = "shipsl", NullValueHandling = NullValueHandling.Ignore)]
        [Description("shipsl")]
        public decimal ActualQty { get; set; }

        /// <summary>
        /// 差异数量
        /// </summary>
        [JsonProperty(PropertyName = "chaysl", NullValueHandling = NullValueHandling.Ignore)]
        [Description("chaysl")]
        public decimal DiffQty { get; set; }

        /// <summary>
        /// 盘点明细
        /// </summary>
        [JsonProperty(PropertyName = "wmsPdmxs", NullValueHandling = NullValueHandling.Ignore)]
        [Description("wmsPdmxs")]
        public List<InventoryOrderItem> Items { get; set; }
    }

    /// <summary>
    /// 盘点单确认接口-盘点明细
    /// </summary>
    public class InventoryOrderItem
    {
        /// <summary>
        /// 必填项
        /// </summary>
        [JsonProperty(PropertyName = "danjbh", NullValueHandling = NullValueHandling.Ignore)]
        [Description("danjbh")]
        public string WmsOrderCode { get; set; }

        /// <summary>
        /// 必填项-单据行号
        /// </summary>
        [JsonProperty(PropertyName = "danjxh", NullValueHandling = NullValueHandling.Ignore)]
        [Description("danjxh")]
        public int OrderLineNo { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        [JsonProperty(PropertyName = "shangpid", NullValueHandling = NullValueHandling.Ignore)]
        [Description("shangpid")]
        public string GoodsErpID { get; set; }

        /// <summary>
        /// 货主ID
        /// </summary>
        [JsonProperty(PropertyName = "huozid", NullValueHandling = NullValueHandling.Ignore)]
        [Description("huozid")]
        public string OwnerCode { get; set; }

        /// <summary>
        /// 仓库实体ID
        /// </summary>
        [JsonProperty(PropertyName = "cangksxid", NullValueHandling = NullValueHandling.Ignore)]
        [Description("cangksxid")]
        public string WhsErpID { get; set; }

        /// <summary>
        /// 批号
        /// </summary>
        [JsonProperty(PropertyName = "pih", NullValueHandling = NullValueHandling.Ignore)]
        [Description("pih")]
        public string BatchNo { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        [JsonProperty(PropertyName = "shengcrq", NullValueHandling = NullValueHandling.Ignore)]
        [Description("shengcrq")]
        public string ManufactureDate { get; set; }

        /// <summary>
        /// 有效期至
        /// </summary>
        [JsonProperty(PropertyName = "youxqz", NullValueHandling = NullValueHandling.Ignore)]
        [Description("youxqz")]
        public string ValidityTerm { get; set; }

        /// <summary>
        /// 总账面数量
        /// </summary>
        [JsonProperty(PropertyName = "zhangmsl", NullValueHandling = NullValueHandling.Ignore)]
        [Description("zhangmsl")]
        public decimal BookQty { get; set; }

        /// <summary>
        /// 实盘数量
        /// </summary>
        [JsonProperty(PropertyName = "shipsl", NullValueHandling = NullValueHandling.Ignore)]
        [Description("shipsl")]
        public decimal ActualQty { get; set; }

        /// <summary>
        /// 差异数量
        /// </summary>
        [JsonProperty(PropertyName = "chaysl", NullValueHandling = NullValueHandling.Ignore)]
        [Description("chaysl")]
        public decimal DiffQty { get; set; }
    }

    /// <summary>
    /// 派车单接单接口
    /// </summary>
    public class DispatchTAFeedbackMsgModel : ApiSysParam
    {
        /// <summary>
        /// Starting as string.Empty rather than null means code that reads or concatenates the
        /// order code on a newly built model needs no null check. It also means a serializer that
        /// skips nulls will still emit this property.
        /// </summary>
        public string OutOrderCode { get; set; } = string.Empty;
        
        /// <summary>
        /// The initializer runs for each new model, so every instance gets its own HashObject.
        /// Callers can add dispatch fields straight away without creating the container first, and
        /// entries added to one model never show up in another. Replacing the property with null
        /// undoes this guarantee.
        /// </summary>
        public IHashObject DispatchTA { get; set; } = new HashObject();
    }
    
    /// <summary>
    /// 出库单确认接口
    /// </summary>
    public class StockOutConfirmModel: ApiSysParam
    {
        /// <summary>
        /// Unlike the dispatch model above, these three strings have no initializers, so each stays
        /// null until the caller assigns it. Code that reads them must therefore handle null.
        /// </summary>
        public string OutOrderCode { get; set; }
        /// <summary>
        /// The logistics details are carried as one opaque string, so this model neither parses nor
        /// checks them.
        /// </summary>
        public string LogisticsInfo { get; set; }
        /// <summary>
        /// The order lines are likewise kept as a single string instead of a typed list, so any
        /// structure inside it is left to whoever builds or reads the request.
        /// </summary>
        public string OrderLine { get; set; }
    }
}
