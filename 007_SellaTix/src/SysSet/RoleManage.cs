/*
 * Role list grid page bound to the RoleManage business type. Its query parameters always carry the
 * role menu ID and the current user ID. Initialize publishes the role-menu permission flags to
 * Context, and Delete and ChangeStt both go through RoleBLL.
 */
using System.Collections.Generic;
using SellaTix.BLL;
using SellaTix.PageBase;
using Carpa.Web.Script;
using SellaTix.Model;
using SellaTix.Model.Model;
using Carpa.Web.Ajax;
using SellaTix.Utils;
using SellaTix.BLL.SysSet;
using SellaTix.Model.SysSet;
using SellaTix.Model.Enumeration;

namespace SellaTix.SysSet
{
    public class RoleManage : GridPageParent<RoleQueryParams>
    {
        public override BusinessType GetBusinessType()
        {
            return BusinessType.RoleManage;
        }

        public override void Initialize()
        {
            base.Initialize();
            BindLimit();
        }

        public override RoleQueryParams GetQueryParams()
        {
            RoleQueryParams args = base.GetQueryParams();
            args.MenuID = MenuID.Sys_Role;
            args.UserID = SessionManager.UserID;
            return args;
        }

        /// <summary>
        /// 绑定权限
        /// </summary>
        private void BindLimit()
        {
            Dictionary<JurID, bool> dic = LimitBLL.GetLimits(MenuID.Sys_Role);
            IHashObject hoTemp = new HashObject();
            foreach (KeyValuePair<JurID, bool> kv in dic)
            {
                // Each permission flag is stored twice: as a top-level Context value named after
                // its JurID, and inside the Limits object that gathers all of them.
                string key = kv.Key.ToString();
                this.Context[key] = kv.Value;
                hoTemp[key] = this.Context[key];
            }
            this.Context["Limits"] = hoTemp;
            bool isShowHandle = false;
            dic.TryGetValue(JurID.Sys_Role, out isShowHandle);
            Context["IsShowHandle"] = true;//判断列表是否显示状态这一列
        }

        [WebMethod]
        public ResultData Delete(string pagerId, RoleModel data)
        {
            return new RoleBLL().Delete(data);
        }

        [WebMethod]
        public ResultData ChangeStt(RoleModel data)
        {
            // ChangeStt reuses Save, with IsUpdateStt set to true to mark the call as a state
            // change.
            data.IsUpdateStt = true;
            return new RoleBLL().Save(data);
        }
    }
}
