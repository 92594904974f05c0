/*
 * Ties one operator, identified by OperID, ErpID, code and name, to a role ID, and also carries a
 * role name.
 */
using System;
using SellaTix.Model.PageParam;

namespace SellaTix.Model.SysSet
{
    [Serializable]
    public class RoleOperatorModel : DBModel
    {
        public int RoleID { get; set; }
        public string OperID { get; set; }
        public string ErpID { get; set; }
        public string OperatorCode { get; set; }
        public string OperatorName { get; set; }
        public string OperRoleName { get; set; }
    }
}
