/*
 * Selection page for TCSType records: passes SearchStr and ShowMut to Context, defaulting to empty
 * and false, and loads GridData from the TCSType business object.
 */
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.Model.Enumeration;
using SellaTix.Model.TCBase;

namespace SellaTix.TCBase
{
    public class TCSType : PageBase.PageBase<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["SearchStr"] = this.pageParams.GetValue("SearchStr", string.Empty);
            Context["ShowMut"] = this.pageParams.GetValue("ShowMut", false);
            Context["GridData"] = SellaTix.BLL.BusinessManager.CreateInstall<TCSTypeModel>(BusinessType.TCSType).PageDataSource(this.GetQueryModel());
        }

        /// <summary>
        /// Only the search text goes into the query model.
        /// </summary>
        private TCSTypeModel GetQueryModel()
        {
            return new TCSTypeModel()
            {
                SearchStr = this.pageParams.GetValue("SearchStr", string.Empty)
            };
        }
    }
}
