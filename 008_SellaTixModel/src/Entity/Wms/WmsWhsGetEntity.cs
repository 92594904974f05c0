using Carpa.Web.Ajax;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace SellaTix.Model.Entity.Wms
{
    /// <summary>
    /// 实体
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class WMSWhsGetEntity : DBModel
    {
        /// <summary>
        /// ERP仓库ID
        /// </summary>
        [Description("ERP仓库ID")]
        public string WhsErpID { get; set; } = string.Empty;

        /// <summary>
        /// 当前页码（从1开始）
        /// </summary>
        [Required()]
        public int Page { get; set; }

        /// <summary>
        /// 每页显示记录数
        /// </summary>
        [Required()]
        [MaxLength(100)]
        public int PageSize { get; set; }

        /// <summary>
        /// WMS账号ID
        /// </summary>
        [Description("WMS账号ID")]
        public int WMSAccountID { get; set; }

        /// <summary>
        /// 查询信息
        /// </summary>
        [Description("查询信息")]
        public string QueryStr { get; set; }

        /// <summary>
        /// 是否显示停用（0=不显示，1=显示，默认0不显示）
        /// </summary>
        [Description("是否显示停用（0=不显示，1=显示，默认0不显示）")]
        public int Stt { get; set; }
    }
}
