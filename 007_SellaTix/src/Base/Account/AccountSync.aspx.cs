/*
 * Serves the account sync grid page. It reports the AccountSync business type and sets two Context
 * entries from a system setting during initialization. It also exposes two web methods that pass a
 * list of strings unchanged to one business-logic object, one to add or update and one to delete.
 */
#region

using SellaTix.BLL;
using SellaTix.BLL.Base.Account;
using SellaTix.BLL.SysSet;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using SellaTix.PageBase;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Carpa.Web.Ajax;

#endregion

namespace SellaTix.Base.Account {
    /// <summary>
    /// 同步账户
    /// </summary>
    public class AccountSync : GridPageParent<Model.Base.Account.AccountSyncModel> {
        private BLL.Base.Account.AccountSyncBLL accountBll = new AccountSyncBLL();

        public override BusinessType GetBusinessType() {
            return BusinessType.AccountSync;
        }

        public override void Initialize() {
            base.Initialize();
            // A CombineQqd value of 1 sets space to "space" and isIntegration to true; any other
            // value sets an empty space and false.
            if(SysConfig.ConfigData.CombineQqd == 1) {
                Context["space"] = "space";
                Context["isIntegration"] = true;
            } else {
                Context["space"] = "";
                Context["isIntegration"] = false;
            }
        }

        /// <summary>
        /// 添加同步账户
        /// </summary>
        [WebMethod]
        public ResultData AccountAddOrUpdateSync(List<string> objList) {
            return accountBll.AccountAddOrUpdateSync(objList);
        }

        /// <summary>
        /// 删除同步账户
        /// </summary>
        [WebMethod]
        public ResultData AccountDeleteSync(List<string> objList) {
            return accountBll.AccountDeleteSync(objList);
        }
    }
}
