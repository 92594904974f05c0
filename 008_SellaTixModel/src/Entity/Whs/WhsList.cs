using Carpa.Web.Ajax;
using System;
using System.Collections.Generic;

namespace SellaTix.Model.Entity.Whs
{
    /// <summary>
    /// A warehouse sync batch, with the action type and the list of warehouses. LowerCaseKey tells
    /// the framework to use lower-case keys.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class WhsSyncEntity
    {
        /// <summary>
        /// 操作类型add,update
        /// </summary>
        public string ActionType { get; set; }
        /// <summary>
        /// Not initialized, so it is null until assigned.
        /// </summary>
        public List<WhsInfo> Warehouses { get; set; } 
    }
    
    /// <summary>
    /// One warehouse record for sync, with lower-case keys. The string fields are null unless set.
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
        /// 仓库名称
        /// </summary> 
        public string WhsName { get; set; }

        /// <summary>
        /// 仓库类型 0为本地仓（默认） 1为第三方云仓 2为多级云仓 
        /// </summary>
        public  string WhsType { get; set; }
        /// <summary>
        /// 仓库联系人
        /// </summary>
        public  string LinkMan { get; set; }

        /// <summary>
        /// 联系座机
        /// </summary>
        public  string Tel { get; set; }

        /// <summary>
        /// 联系地址 (邮编，省，市，区，地址) 用“，”或者空格隔开
        /// </summary>
        public  string Address { get; set; }

        /// <summary>
        /// 邮编
        /// </summary>
        public  string PostCode { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public  string Remark { get; set; }

        /// <summary>
        /// 是否有效true为有效,不传默认为有效
        /// </summary>
        private string isValid = "Y";
        /// <summary>
        /// Starts as "Y", so an entry that never sets IsValid is sent as valid. Setting null sends
        /// null.
        /// </summary>
        public  string IsValid { get { return isValid; } set { isValid = value; } }

        /// <summary>
        /// ERP系统中仓库的ID
        /// </summary>
        public  string ErpID { get; set; }

        /// <summary>
        /// 门店ID(如果ErpID为门店ID,该值为空，如果ErpID为仓库Id,该值必须是门店Id)
        /// </summary>
        public  string Store_ErpID { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        public  string SendAddress { get; set; }
        /// <summary>
        /// 简拼
        /// </summary>
        public  string Spell { get; set; }
    }
}
