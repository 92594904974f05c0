/*
 * Shows and saves the detailed permissions of the role given by pageParams RoleID. Initialize
 * copies into Context each result entry whose key is listed in the result's SecondKeys map, then
 * the full result, with editing always on. Save passes the edited list and role ID to LimitBLL.
 */
using System.Collections;
using System.Collections.Generic;
using SellaTix.BLL;
using SellaTix.Model.Entity;
using SellaTix.Model.SysSet;
using SellaTix.Model.Model;
using SellaTix.Model.Enumeration;
using SellaTix.Utils;
using SellaTix.PageBase;
using Carpa.Web.Script;
using Carpa.Web.Ajax;

namespace SellaTix.SysSet
{
    public class RoleLimitEdit : Page<HashObject>
    {
        private LimitBLL bll = new LimitBLL();
        public override void Initialize()
        {
            base.Initialize();
            int roleId = pageParams.GetValue("RoleID", 0);
            IHashObject result = bll.QueryData(roleId);
            foreach (KeyValuePair<string, object> kv in (IHashObject)result["SecondKeys"])
            {
                this.Context[kv.Key] = result[kv.Key];
            }
            this.Context["DataSource"] = result;
            this.Context["CanEdit"] = true;
        }

        [WebMethod]
        public ResultData Save(IList data, int roleID)
        {
            return bll.Save(data, roleID);
        }

    }
}
