/*
 * Query parameters for roles, adding a role-only switch, a MenuID enum value and a string user ID
 * to DbQueryParams.
 */
using SellaTix.Model.Enumeration;
using SellaTix.Model.PageParam;
using System;

namespace SellaTix.Model.SysSet
{
    /// <summary>
    /// 查询
    /// </summary>
    [Serializable]
    public class RoleQueryParams : DbQueryParams
    {
        public bool IsOnlyQueryRole { get; set; }
        public MenuID MenuID { get; set; }
        public string UserID { get; set; }
    }
}
