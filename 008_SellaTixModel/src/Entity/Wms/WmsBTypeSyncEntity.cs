/*
 * Defines the request for syncing one trading-partner record to a warehouse system. An envelope
 * holds the action, warehouse type, warehouse, owner and user, and carries one BTypeInfo with the
 * partner's code, name, contact details and ERP ID. Required and MaxLength attributes bound the
 * key strings, and IsValid is backed by a field that starts at "Y".
 */
using Carpa.Web.Ajax;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace SellaTix.Model.Entity.Wms
{
    /// <summary>
    /// 同步客户信息
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class WmsBTypeSyncEntity : DBModel
    {
        /// <summary>
        /// 同步类型
        /// </summary>
        public string ActionType { get; set; }

        /// <summary>
        /// As in the item sync envelope, WmsType is an int, so Required cannot detect it being left
        /// out, and a missing value becomes 0.
        /// </summary>
        [Description("WMS仓库类型")]
        [Required()]
        public int WmsType { get; set; }

        [Description("仓库编码")]
        [Required()]
        public string WarehouseCode { get; set; }

        [Description("货主编码")]
        [Required()]
        public string OwnerCode { get; set; }
        [Description("UserID")]
        [Required()]
        public string UserID { get; set; }


        /// <summary>
        /// SupplierCode and SupplierName have no Required attribute, unlike the three fields above
        /// them.
        /// </summary>
        [Description("供应商编码")]
        public string SupplierCode { get; set; }

        [Description("供应商名称")]
        public string SupplierName { get; set; }

        /// <summary>
        /// 来往单位基本信息
        /// </summary>
        public BTypeInfo BType { get; set; }

    }


    /// <summary>
    /// 来往单位基本信息(客户)
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class BTypeInfo
    {
        /// <summary>
        /// 往来单位编号
        /// </summary>
        [Description("往来单位编号")]
        [Required()]
        [MaxLength(50)]
        public string BTypeCode { get; set; }

        /// <summary>
        /// 往来单位名称
        /// </summary>
        [MaxLength(100)]
        public string BTypeName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [MaxLength(200)]
        public string Remark { get; set; }

        /// <summary>
        /// 联系人
        /// </summary>
        public string LinkMan { get; set; }

        /// <summary>
        /// 电话
        /// </summary>
        public string Tel { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// 是否有效
        /// </summary>
        [Valid(new string[] { "Y", "N" }, true)]
        public string IsValid { get => isValid; set => isValid = value; }
        /// <summary>
        /// The backing field starts at "Y", so a partner is marked valid unless the caller sends
        /// "N". The item sync flags work the other way round and start at "N".
        /// </summary>
        private string isValid = "Y";

        /// <summary>
        /// 往来单位编号
        /// </summary>
        [Required()]
        [MaxLength(50)]
        public string ErpID { get;set;}

        /// <summary>
        /// 往来单位编号
        /// </summary>
        public string ItemID { get; set; }

        /// <summary>
        /// Spell
        /// </summary>
        public string Spell { get; set; }

        /// <summary>
        /// 地区名称
        /// </summary>
        public string AreaName { get; set; }
    }
}
