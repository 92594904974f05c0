/*
 * Role management page that adds nothing to RoleManage; its Initialize only calls the base
 * version.
 */
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.DAL;
using SellaTix.DAL.SysSet;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using SellaTix.Model.SysSet;

namespace SellaTix.SysSet
{
    public class QqdRoleManage:RoleManage
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
