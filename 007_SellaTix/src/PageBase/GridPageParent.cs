/*
 * Base class for master-detail grid pages. Initialize builds the business object for the business
 * type the subclass reports and loads the first grid data using GetQueryParams. In combined menu
 * mode on one of the listed list pages, it halves the default height and publishes a half width
 * and layout flags. Subclasses that call base.Initialize first can then overwrite any of these
 * Context keys.
 */
using System;
using System.Linq;
using System.Data;
using System.Net.Sockets;
using System.Web;

using SellaTix.Model;

using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.Model.Entity.Order;
using SellaTix.BLL;
using SellaTix.Model.SysSet;
using SellaTix.Model.PageParam;
using SellaTix.Model.Enumeration;
using SellaTix.Interface;
using SellaTix.Utils;

namespace SellaTix.PageBase
{
    /// <summary>
    /// 实现主从结构的表格界面父类
    /// </summary>
    public abstract class GridPageParent<QModel> : PageBase<HashObject>
        where QModel : BaseQueryParams, new()
    {
        #region 成员变量

        /// <summary>
        /// Created in Initialize from GetBusinessType; it stays null until then.
        /// </summary>
        protected IBusiness<QModel> business;

        #endregion

        /// <summary>
        /// 获取当前网格对应的业务类型
        /// </summary>
        /// <returns></returns>
        public abstract BusinessType GetBusinessType();

        public override void Initialize()
        {
            base.Initialize();

            //创建业务实例
            business = BusinessManager.CreateInstall<QModel>(GetBusinessType());

            //绑定默认数据
            Context["GridData"] = business.PageDataSource(GetQueryParams());

            //合单菜单模式并且在合单菜单列表
            var url = Request.Url.ToString();

            // Each check is a substring match on the full request URL, query string included.
            if (BLL.SysSet.SysConfig.ConfigData.CombineQqd == 1 &&
                    (url.Contains("ATypeList") || url.Contains("OperatorList") ||
                    url.Contains("WhsList") || url.Contains("EmployeeList")
                    || url.Contains("BTypeList") || url.Contains("RoleList") || url.Contains("GoodsList")
                ))
            {
                // If GetClientHeight(700) and GetClientWidth(700) both return 700, this gives
                // height 330, width 710 and half width 355.
                Context["DefaultHeight"] = Context.GetClientHeight(700) / 2 - 20;
                Context["DefaultWidth"] = Context.GetClientWidth(700) + 10;
                Context["HalfDefaultWidth"] = (Context.GetClientWidth(700) + 10) / 2;
                Context["space"] = "space";//业务往来科目 banner
                // Inverts the type page parameter, so a missing value yields true.
                Context["type"] = !this.pageParams.GetValue<bool>("type", false);
            }
            else
            {
                Context["type"] = true;
                Context["space"] = "";//业务往来科目 banner
            }
        }

        /// <summary>
        /// 获取查询参数，可以在继承类中设置默认查询参数
        /// </summary>
        /// <returns></returns>
        public virtual QModel GetQueryParams()
        {
            QModel qm = new QModel();
            // Only DoQuery is taken from page parameters, defaulting to false; all other query
            // fields keep the QModel defaults.
            qm.DoQuery = pageParams.GetValue<bool>("DoQuery", false);

            return qm;
        }
    }
}
