/*
 * Links a role ID to a permission ID, with an operation value Opp.
 */
using System;

namespace SellaTix.Model.SysSet
{
    [Serializable]
    public class RoleLimitModel : DBModel
    {
        ///角色ID
        public Int32 RoleID { get; set; }
        ///权限ID
        public Int32 JurID { get; set; }
        /// <summary>
        /// Opp is 1 unless the caller sets it, so a newly built link carries operation 1.
        /// </summary>
        private Int32 opp = 1;
        ///操作
        public Int32 Opp { get { return opp; } set { opp = value; } }
    }
}
