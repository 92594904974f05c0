/*
 * Shop selection page: copies SearchStr, ShowMut and ShowStart into Context, each defaulting to
 * empty or false, and loads GridData from the TCShop business object.
 */
using Carpa.Web.Script;
using System.Web;
using SellaTix.Model.TCBase;
using SellaTix.BLL;
using SellaTix.Model.Enumeration;

namespace SellaTix.TCBase
{
    public class TCShop : PageBase.PageBase<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["SearchStr"] = this.pageParams.GetValue("SearchStr", string.Empty);
            Context["ShowMut"] = this.pageParams.GetValue("ShowMut", false);
            Context["ShowStart"] = this.pageParams.GetValue("ShowStart", false);
            Context["GridData"] = SellaTix.BLL.BusinessManager.CreateInstall<TCShopModel>(BusinessType.TCShop).PageDataSource(this.GetQueryModel());
        }

        /// <summary>
        /// Start defaults to -1 when the page parameter is absent; it is read separately from
        /// ShowStart, which only goes to Context.
        /// </summary>
        private TCShopModel GetQueryModel()
        {
            return new TCShopModel
            {
                SearchStr = this.pageParams.GetValue("SearchStr", string.Empty),
                Start=this.pageParams.GetValue("Start",-1)
            };
        }
    }
}
