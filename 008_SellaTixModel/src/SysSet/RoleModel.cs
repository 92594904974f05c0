/*
 * Describes a role: its ID, name, description and enable flag, two boolean switches, and the
 * operators assigned to it.
 */
using System;
using System.Collections.Generic;
using SellaTix.Model.PageParam;
using SellaTix.Model.Model;

namespace SellaTix.Model.SysSet
{
    [Serializable]
    public class RoleModel : DBModel
    {
        ///角色ID
        public int RoleID { get; set; }

        ///角色名称
        public string RoleName { get; set; }

        ///描述
        public string Describe { get; set; }

        ///启用
        public bool Stt { get; set; }

        public bool IsQueryOperator { get; set; }

        public bool IsUpdateStt { get; set; }

        /// <summary>
        /// There is no initializer, so Operators is null until a list is assigned.
        /// </summary>
        public List<RoleOperatorModel> Operators { get; set; }
    }
}
