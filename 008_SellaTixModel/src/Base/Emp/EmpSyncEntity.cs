/*
 * Describes an employee sync request. EmpSyncEntity pairs an action type limited to addorupdate or
 * delete with a list of EmpInfo records, each with a required ErpID and an optional department
 * ErpID. The Required, MaxLength and Valid attributes only state limits. The code itself acts only
 * in the setters of ClerkCode, ClerkName and Remark, which keep at most 20 characters. IsValid
 * defaults to Y.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Base.Emp
{
    /// <summary>
    /// 职员资料传输实体
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class EmpSyncEntity
    {
        /// <summary>
        /// 操作类型
        /// </summary>
        [Description("操作类型")]
        [Valid(new string[] { "addorupdate", "delete" }, true)]
        [Required]
        public string ActionType { get; set; }

        /// <summary>
        /// 职员信息
        /// </summary>
        [Description("职员信息")]
        [Required]
        [MaxLength(100)]
        public List<EmpInfo> Clerks { get; set; }

    }

    /// <summary>
    /// 职员资料实体
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class EmpInfo
    {
        /// <summary>
        /// 职员编号
        /// </summary>
        [Description("职员编号")]
        [Required]
        [MaxLength(20)]
        public string ClerkCode {
            set {
                // Keeps the first 20 characters, so a 25-character code is cut to 20 and a code of
                // 20 or fewer is stored unchanged. Length is read without a null check, so
                // assigning null throws NullReferenceException.
                if (value.Length >= 20)
                    clerkCode = value.Substring(0, 20);
                else
                    clerkCode = value;
            }
            get { return clerkCode; }
        }
        /// <summary>
        /// 职员名称
        /// </summary>
        [MaxLength(50)]
        public string ClerkName {
            set {
                // Null passes through unchanged. A 30-character name keeps only its first 20
                // characters, fewer than the MaxLength(50) on the property.
                if (value != null && value.Length >= 20)
                    clerkName = value.Substring(0, 20);
                else
                    clerkName = value;
            }
            get { return clerkName; }
        }
        /// <summary>
        /// 固定电话
        /// </summary>
        [MaxLength(20)]
        public string Tel { get; set; }
        /// <summary>
        /// 移动电话
        /// </summary>
        [MaxLength(20)]
        public string Mobile { get; set; }
        /// <summary>
        /// qq
        /// </summary>
        [MaxLength(20)]
        public string QQ { get; set; }
        /// <summary>
        /// Email
        /// </summary>
        [MaxLength(50)]
        public string Email { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [MaxLength(200)]
        public string Remark
        {
            set
            {
                // Same 20-character cut as ClerkName, although the attribute allows 200, so a
                // 150-character remark keeps 20.
                if (value != null && value.Length >= 20)
                    remark = value.Substring(0, 20);
                else
                    remark = value;
            }
            get { return remark; }
        }

        /// <summary>
        /// 职员erpid
        /// </summary>
        [MaxLength(50)]
        [Required]
        public string ErpID { get; set; }

        /// <summary>
        /// 对应部门ErpId
        /// </summary>
        [MaxLength(50)]
        public string Dept_ErpID { get; set; }

        /// <summary>
        /// Backing fields start as string.Empty, so each getter returns an empty string until its
        /// setter runs, and null is stored only when assigned to ClerkName or Remark.
        /// </summary>
        private string clerkCode = string.Empty;
        private string clerkName = string.Empty;
        private string remark = string.Empty;


        /// <summary>
        /// 是否有效Y/N 默认有效
        /// </summary>
        [Valid(new string[] {"Y", "N"}, true)]
        public string IsValid { get; set; } = "Y";
    }
}
