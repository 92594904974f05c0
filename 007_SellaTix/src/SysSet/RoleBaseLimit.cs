/*
 * Loads the base permission settings of the role given by pageParams RoleID (0 when absent) for
 * the logged-in user. It exposes the whole result and its key entries to the page through Context.
 * Editing is allowed only when LimitBLL.QueryIsLoginUserRole returns false for that role.
 */
using SellaTix.BLL.SysSet;
using SellaTix.BLL;
using SellaTix.PageBase;
using Carpa.Web.Script;
using SellaTix.Model;
using Carpa.Web.Ajax;

namespace SellaTix.SysSet
{
    ///<summary>
    ///基础权限配置
    ///</summary>
    public class RoleBaseLimit : Page<HashObject>
    {
        private BaseLimitBLL bll = new BaseLimitBLL();

        public override void Initialize()
        {
            base.Initialize();
            int roleID = pageParams.GetValue("RoleID", 0);
            IHashObject result = bll.QueryData(roleID, SessionManager.GetLoginUser(false));
            this.Context["DataSource"] = result;
            this.Context["LimitAllKeys"] = result["LimitAllKeys"];
            this.Context["CanEdit"] = new LimitBLL().QueryIsLoginUserRole(roleID) == false;
            this.Context["HasAll"] = result["HasAll"];
            this.Context["CkbAllCanEdit"] = result["CurrentOperLimitHasAll"];
            this.Context["CurrentOperLimitAllKeys"] = result["CurrentOperLimitAllKeys"];
        }
    }
}
