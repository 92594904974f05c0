using System;
using System.Collections.Generic;

namespace SellaTix.Model.Entity.WhsPT
{
    /// <summary>
    /// Carries one ActionType for all bins in Positons. The list is not initialised, so it stays
    /// null when the payload leaves it out.
    /// </summary>
    public class WhsPtSyncEntity
    {
        /// <summary>
        /// 操作类型
        /// </summary>
        public string ActionType { get; set; }
        /// <summary>
        /// 货位信息
        /// </summary>
        public List<WhsPtInfo> Positons { get; set; }
    }

    /// <summary>
    /// Bin record. IsValid starts as Y, and its Valid attribute allows only Y or N.
    /// </summary>
    [Serializable]
    public class WhsPtInfo
    {
        /// <summary>
        /// 货位编号
        /// </summary>
        public string PositonCode { get; set; }
        /// <summary>
        /// 货位描述
        /// </summary>
        public string PositonName { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [MaxLength(200)]
        public string Remark { get; set; }
        /// <summary>
        /// 是否有效Y有效N无效
        /// </summary>
        private string isValid = "Y";
        /// <summary>
        /// 是否有效Y有效N无效
        /// </summary>
        [Valid(new string[] { "Y", "N" }, true)]
        public string IsValid
        {
            get
            {
                return isValid;
            }
            set
            {
                isValid = value;
            }
        }
        /// <summary>
        /// 货位类型0普通货位1差错2集货
        /// </summary>
        
        public int WhsPtType { get; set; }
        /// <summary>
        /// erpID
        /// </summary>
        public string ErpID { get; set; }
        /// <summary>
        /// 仓库ERPID
        /// </summary>
        public string Whs_ErpID { get; set; }
    }
}
