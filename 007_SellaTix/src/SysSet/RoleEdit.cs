/*
 * Edit page for one role. A RoleID above 0 loads that role through the role-management business
 * object and labels the page 编辑. Otherwise the page is labelled 新增 and the incoming pageParams
 * serve as its data. Save and QueryOperatorRoleName go through the same bll.
 */
using System.Collections.Generic;
using SellaTix.Interface;
using SellaTix.BLL;
using SellaTix.Model.Entity;
using SellaTix.Model.SysSet;
using SellaTix.Model.Model;
using SellaTix.Model;
using SellaTix.Model.Enumeration;
using SellaTix.Utils;
using SellaTix.PageBase;
using Carpa.Web.Script;
using Carpa.Web.Ajax;

namespace SellaTix.SysSet
{
    public class RoleEdit : PageBase.PageBase<HashObject>
    {
        /// <summary>
        /// The factory result is cast to IAction&lt;RoleModel&gt;, so constructing the page throws
        /// InvalidCastException if the factory returns another type.
        /// </summary>
        protected IAction<RoleModel> bll = (IAction<RoleModel>)BusinessManager.CreateInstall<RoleQueryParams>(Model.Enumeration.BusinessType.RoleManage);

        public override void Initialize()
        {
            base.Initialize();
            int roleId = pageParams.GetValue("RoleID", 0);
            this.Context["Edit"] = roleId > 0 ? "编辑" : "新增";
            this.Context["DataSource"] = roleId > 0 ? bll.QueryData(new RoleModel(){ RoleID = roleId }).Data : pageParams;
            this.Context["CanEdit"] = new LimitBLL().QueryIsLoginUserRole(roleId) == false;
        }

        [WebMethod]
        public ResultData Save(RoleModel data)
        {
            return bll.Save(data);
        }

        [WebMethod]
        public ResultData QueryOperatorRoleName(List<RoleOperatorModel> listOper)
        {
            // The flag and operator list are set on an otherwise empty model and sent to the same
            // QueryData that Initialize uses.
            RoleModel md = new RoleModel();
            md.IsQueryOperator = true;
            md.Operators = listOper;
            return bll.QueryData(md);
        }
    }
}
