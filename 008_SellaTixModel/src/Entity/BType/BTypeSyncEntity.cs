using System;
using System.Collections.Generic;
using System.ComponentModel;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Entity.BType
{
    /// <summary>
    /// 往来单位传输数据
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class BTypeSyncEntity
    {
        /// <summary>
        /// 操作类型
        /// </summary>
        public string ActionType { get; set; }
        /// <summary>
        /// Every entry in BTypes is processed with the single ActionType of this request.
        /// </summary>
        public List<BTypeInfo> BTypes { get; set; }
    }

    /// <summary>
    /// 往来单位传输数据
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class BTypeInfo
    {
        /// <summary>
        /// 往来单位编号
        /// </summary>
        [Description("往来单位编号")]
        [Required]
        [MaxLength(50)]
        public string BTypeCode { get; set; }

        /// <summary>
        /// 往来单位名称
        /// </summary>
        [MaxLength(100)]
        public string BTypeName { get; set; }


        /// <summary>
        /// Defemperpid has no length limit, unlike the other code fields.
        /// </summary>
        public string Defemperpid { get; set; }

        /// <summary>
        /// 往来单位备注
        /// </summary>
        [MaxLength(200)]
        public string Remark { get; set; }

        /// <summary>
        /// 联系人
        /// </summary>
        public string LinkMan { get; set; }
        /// <summary>
        /// 固定电话
        /// </summary>
        public string Tel { get; set; }
        /// <summary>
        /// 地址
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// The backing field starts as "Y", so a partner with no value given is treated as valid.
        /// The Valid attribute restricts any supplied value to "Y" or "N".
        /// </summary>
        private string isValid = "Y";

        /// <summary>
        /// 是否有效Y/N 默认有效
        /// </summary>
        [Valid(new string[] { "Y", "N" }, true)]
        public string IsValid { get { return isValid; } set { isValid = value; } }
        /// <summary>
        /// ERP传来的往来单位ＩＤ
        /// </summary>
        [MaxLength(50)]
        [Required]
        public string ErpID { get; set; }
        /// <summary>
        /// 往来单位拼音
        /// </summary>
        public string Spell { get; set; }
        /// <summary>
        /// 省市名
        /// </summary>
        public string AreaName { get; set; }

    }

}
