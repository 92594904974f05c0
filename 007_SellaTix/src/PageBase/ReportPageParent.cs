/*
 * Base class for report pages. After the grid setup in GridPageParent, Initialize loads the
 * operation permissions for the menu the subclass names. It publishes them to Context both as one
 * key per permission and as a single object under LimitKeyName.
 */
using System.Collections.Generic;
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
    /// 报表界面父类
    /// </summary>
    public abstract class ReportPageParent<QModel> : GridPageParent<QModel>
        where QModel : BaseQueryParams, new()
    {
        /// <summary>
        /// 菜单操作权限
        /// </summary>
        protected Dictionary<JurID, bool> jurLimit;


        /// <summary>
        /// 获取具体的菜单ID
        /// </summary>
        /// <returns></returns>
        protected abstract MenuID GetMenuID();


        public override void Initialize()
        {
            base.Initialize();

            //获取操作权限
            this.GetLimit();
        }

        /// <summary>
        /// 获取与当前实例关联的菜单的操作权限
        /// </summary>
        /// <returns></returns>
        protected virtual void GetLimit()
        {
            MenuID menuID = GetMenuID();

            // Kept in jurLimit for subclasses. Each entry is written both to Context and to ret
            // under its enum name; for example, a permission with value true becomes Context[name]
            // = true and Limits[name] = true.
            jurLimit = LimitBLL.GetLimits(menuID);

            IHashObject ret = new HashObject();

            foreach (var de in jurLimit)
            {
                string jurName = de.Key.ToString();
                Context[jurName] = de.Value;

                ret[jurName] = Context[jurName];
            }
            //提交权限到上下文
            Context[LimitKeyName] = ret;
        }

        /// <summary>
        /// Subclasses can override this to publish the permission object under another key.
        /// </summary>
        protected virtual string LimitKeyName
        {
            get { return "Limits"; }
        }
    }
}
