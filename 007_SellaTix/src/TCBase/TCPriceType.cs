/*
 * Price type selection page: puts the SearchStr and ShowMut page parameters into Context,
 * defaulting to empty and false, and fills GridData from the TCPriceType business object.
 */
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.Model.Enumeration;
using SellaTix.Model.TCBase;

namespace SellaTix.TCBase
{
    public class TCPriceType : PageBase.PageBase<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["SearchStr"] = this.pageParams.GetValue("SearchStr", string.Empty);
            Context["ShowMut"] = this.pageParams.GetValue("ShowMut", false);
            Context["GridData"] = SellaTix.BLL.BusinessManager.CreateInstall<TCPriceTypeModel>(BusinessType.TCPriceType).PageDataSource(this.GetQueryModel());
        }

        /// <summary>
        /// Carries only the search text, which is empty when the parameter is absent.
        /// </summary>
        private TCPriceTypeModel GetQueryModel()
        {
            return new TCPriceTypeModel
            {
                SearchStr = this.pageParams.GetValue("SearchStr", string.Empty)
            };
        }   
    }
}
