/*
 * Prepares the add form for a WMS warehouse configuration. It loads up to 100 WMS owner accounts,
 * passes the page parameters through as "source", and supplies an inline style that marks required
 * field labels.
 */
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.BLL.WMS;
using SellaTix.Model.WMS.WhsConfig;
using SellaTix.PageBase;
using SellaTix.Utils;
using SellaTix.Model.WMS.Account;
namespace SellaTix.WMS.Whs
{
    [NeedLogin]
    public partial class WmsWhsGonfigAdd : PageBase<HashObject>
    {
        public override void Initialize()
        {
            // The account query runs before base.Initialize, and its list is stored under the key
            // "acconts".
            var accountList = WmsAccount.GetWmsAccount(new WMSAccountGetEntity() { Page = 1, PageSize = 100 });

            base.Initialize();
            Context["source"] = pageParams;
            Context["acconts"] = ConvertUtils.ListToHashObjectList(accountList);
            // The style puts a marker image at the left centre of the label, and the 12px left
            // padding keeps the label text clear of it.
            Context["LabelStyle"] = "background-image: url(\"R.axd?v=251134628&r=SellaTix/Image/Other/necItem.gif\");background-repeat: no-repeat;background-position:left center;padding-left:12px;";
        }

    }
}
