using System;
using System.ComponentModel;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Entity.Wms
{
    /// <summary>
    /// WMS仓库档案同步
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class WMSWhsSyncEntity : DBModel
    {
        /// <summary>
        /// 操作类型
        /// </summary>
        public string ActionType { get; set; }

        /// <summary>
        /// wms仓库类型
        /// </summary>
        [Description("WMS仓库类型")]
        [Required]
        public int WmsType { get; set; }

        /// <summary>
        /// 仓库编码
        /// </summary>
        [Description("仓库编码")]
        [Required]
        public string WarehouseCode { get; set; }

        /// <summary>
        /// 货主编码
        /// </summary>
        [Description("货主编码")]
        [Required]
        public string OwnerCode { get; set; }

        /// <summary>
        /// userid
        /// </summary>
        [Description("UserID")]
        [Required]
        public string UserID { get; set; }

        /// <summary>
        /// 供应商编码
        /// </summary>
        [Description("供应商编码")]
        public string SupplierCode { get; set; }

        /// <summary>
        /// 供应商名称
        /// </summary>
        [Description("供应商名称")]
        public string SupplierName { get; set; }
        /// <summary>
        /// 仓库信息
        /// </summary>
        public WhsInfo Whs { get; set; }

        /// <summary>
        /// 第三方账套号
        /// </summary>
        public int WMSAccountID { get; set; }
    }

    /// <summary>
    /// 仓库信息
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class WhsInfo
    {
        /// <summary>
        /// 仓库编码
        /// </summary>
        public string WhsCode { get; set; }

        /// <summary>
        /// 仓库名
        /// </summary>
        public string WhsName { get; set; }

        /// <summary>
        /// 仓库类型
        /// </summary>
        public string WhsType { get; set; }

        /// <summary>
        /// 联系人
        /// </summary>
        public string LinkMan { get; set; }

        /// <summary>
        /// 联系电话
        /// </summary>
        public string Tel { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// 邮编
        /// </summary>
        public string PostCode { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 是否有效Y有效N无效
        /// </summary>
        private string isValid = "Y";

        /// <summary>
        /// 是否有效Y有效N无效
        /// </summary>
        public string IsValid
        {
            // The backing field starts as "Y", so a WhsInfo built in code, or read from a payload
            // without IsValid, reads as valid.
            get
            {
                return isValid;
            }
            set
            {
                // The setter stores any value unchanged, null included. This property has no Valid
                // attribute, so nothing here limits it to Y or N, unlike WhsPtInfo.IsValid and
                // AccountInfo.IsValid.
                isValid = value;
            }
        }

        /// <summary>
        /// erpID
        /// </summary>
        public string ErpID { get; set; }
        /// <summary>
        /// 门店ERPID
        /// </summary>
        public string Store_ErpID { get; set; }
        /// <summary>
        /// 发货地址
        /// </summary>
        public string SendAddress { get; set; }
        /// <summary>
        /// 物料id
        /// </summary>
        public string ItemID { get; set; }

        /// <summary>
        /// 助记码
        /// </summary>
        public string Spell { get; set; }
    }
}
