/*
 * Describes an operator sync request. OperatorSyncEntity pairs an action type limited to
 * addorupdate or delete with a list of OperatorInfo records, each with a required ErpID and
 * optional department and employee ErpIDs. As in EmpInfo, the code acts only in the setters of
 * OperatorCode, OperatorName and Remark, which keep at most 20 characters. The other attributes
 * only state limits. IsValid defaults to Y.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Base.Emp
{
    /// <summary>
    /// 操作员资料传输实体
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class OperatorSyncEntity
    {
        /// <summary>
        /// 操作类型
        /// </summary>
        [Description("操作类型")]
        [Valid(new string[] { "addorupdate", "delete" }, true)]
        [Required]
        public string ActionType { get; set; }

        /// <summary>
        /// 操作员信息
        /// </summary>
        [Description("操作员信息")]
        [Required]
        [MaxLength(100)]
        public List<OperatorInfo> Operators { get; set; }

    }

    /// <summary>
    /// 操作员资料实体
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class OperatorInfo
    {
        /// <summary>
        /// 操作员编号
        /// </summary>
        [Description("操作员编号")]
        [Required]
        [MaxLength(50)]
        public string OperatorCode
        {
            set
            {
                // Keeps the first 20 characters even though MaxLength allows 50, so a 35-character
                // code is stored as its first 20. Length is read without a null check, so null
                // throws NullReferenceException.
                if (value.Length >= 20)
                    operatorCode = value.Substring(0, 20);
                else
                    operatorCode = value;
            }
            get { return operatorCode; }
        }
        /// <summary>
        /// 操作员名称
        /// </summary>
        [MaxLength(50)]
        public string OperatorName
        {
            set
            {
                // Null is stored as null. A longer name keeps 20 characters, below its
                // MaxLength(50).
                if (value != null && value.Length >= 20)
                    operatorName = value.Substring(0, 20);
                else
                    operatorName = value;
            }
            get { return operatorName; }
        }
        /// <summary>
        /// 密码MD5加密后的值
        /// </summary>
        [MaxLength(50)]
        public string PassWord { get; set; }
        /// <summary>
        /// 移动电话
        /// </summary>
        [MaxLength(20)]
        public string Mobile { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [MaxLength(200)]
        public string Remark
        {
            set
            {
                // Same 20-character cut, so a 150-character remark keeps 20 despite
                // MaxLength(200).
                if (value != null && value.Length >= 20)
                    remark = value.Substring(0, 20);
                else
                    remark = value;
            }
            get { return remark; }
        }

        /// <summary>
        /// 操作员erpid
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
        /// 对应职员ErpId
        /// </summary>
        [MaxLength(50)]
        public string Emp_ErpID { get; set; }
        /// <summary>
        /// Backing fields start as string.Empty, so getters return an empty string until set.
        /// </summary>
        private string operatorCode = string.Empty;
        private string operatorName = string.Empty;
        private string remark = string.Empty;


        /// <summary>
        /// 是否有效Y/N 默认有效
        /// </summary>
        [Valid(new string[] {"Y", "N"}, true)]
        public string IsValid { get; set; } = "Y";
    }
}
