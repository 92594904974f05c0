using Carpa.Web.Ajax;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace SellaTix.Model.Entity.Dept
{
    /// <summary>
    /// DeptSyncEntity:部门同步实体
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class DeptSyncEntity
    {
        /// <summary>
        /// 操作类型
        /// </summary>
        [Description("操作类型")]
        [Valid((new[] { "addorupdate", "delete" }), true)]
        [Required]
        public string ActionType { get; set; }
        /// <summary>
        /// 部门信息
        /// </summary>
        [Description("部门信息")]
        [Required]
        [MaxLength(100)]
        public List<DeptInfo> Depts { get; set; }
    }

    /// <summary>
    /// 部门信息
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class DeptInfo
    {        
        /// <summary>
        /// 部门编号
        /// </summary>
        [Description("部门编号")]
        [Required]
        [MaxLength(50)]
        public string DeptCode { get; set; }
        /// <summary>
        /// 部门名称
        /// </summary>
        [MaxLength(50)]
        public string DeptName { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [MaxLength(200)]
        public string Remark { get; set; }

        /// <summary>
        /// ERP系统内码
        /// </summary>
        [MaxLength(50)]
        [Required]
        public string ErpID { get; set; }

        /// <summary>
        /// 是否有效
        /// </summary>
        [Valid((new[] { "Y", "N" }), true)]       
        public string IsValid { get; set; } = "Y";
    }
}
