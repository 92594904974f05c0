/*
 * Subclass of AccountSync that adds nothing: Initialize only calls the base, so it keeps the same
 * business type, Context flags and web methods.
 */
#region

using SellaTix.BLL;
using SellaTix.BLL.Base.Account;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using SellaTix.PageBase;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Carpa.Web.Ajax;

#endregion

namespace SellaTix.Base.Account {
    /// <summary>
    /// 同步账户
    /// </summary>
    public class QqdAccountSync : AccountSync {
        public override void Initialize() {
            base.Initialize();
        }

    }
}
