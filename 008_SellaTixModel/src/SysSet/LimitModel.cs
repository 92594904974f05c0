/*
 * Describes permissions in two forms. LimitItem holds a permission, its type and its menu as enum
 * values. LimitModel is the DBModel form, keeping the same IDs as plain ints together with the
 * permission's names, its order and a HasLimit flag.
 */
using SellaTix.Model.Model;
using System;

namespace SellaTix.Model.SysSet
{
    /// <summary>
    /// 权限项
    /// </summary>
    [Serializable]
    public class LimitItem
    {
        private Enumeration.JurID jurID;

        public Enumeration.JurID JurID
        {
            get { return jurID; }
            set { jurID = value; }
        }
        /// <summary>
        /// JurType is an auto-property, while JurID and MenuID use explicit backing fields; all
        /// three read and write the same way.
        /// </summary>
        public Enumeration.JurType JurType { get; set; }
        private Enumeration.MenuID menuID;
        public Enumeration.MenuID MenuID
        {
            get { return menuID; }
            set { menuID = value; }
        }
    }

    [Serializable]
    public class LimitModel : DBModel
    {
        ///权限ID
        public Int32 JurID { get; set; }
        ///权限名字
        public String JurName { get; set; }
        ///权限操作名字
        public String JurOperName { get; set; }
        ///菜单ID
        public Int32 MenuID { get; set; }
        ///权限类型
        public Int32 JurTypeID { get; set; }
        ///顺序ID
        public Int32 OrderID { get; set; }

        /// <summary>
        /// Unlike the int ID columns above, this is a yes/no flag carried with each permission row.
        /// </summary>
        public Boolean HasLimit { get; set; }
    }
}
