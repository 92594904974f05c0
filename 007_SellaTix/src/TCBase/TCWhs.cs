/*
 * Warehouse selection page: copies SearchStr and ShowMut to Context and loads GridData from the
 * TCWhs business object, passing the IsWMSWhs page parameter on inside the query model.
 */
using Carpa.Web.Script;
using SellaTix.Model.TCBase;
using SellaTix.BLL;
using SellaTix.Model.Enumeration;

namespace SellaTix.TCBase
{
    public class TCWhs : PageBase.PageBase<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["SearchStr"] = this.pageParams.GetValue("SearchStr", string.Empty);
            Context["ShowMut"] = this.pageParams.GetValue("ShowMut", false);
            if (this.pageParams.GetValue("IsWMSWhs", false))
            {
                Context["GridData"] = SellaTix.BLL.BusinessManager.CreateInstall<TCWhsModel>(BusinessType.TCWhs).PageDataSource(this.GetQueryModel());
            }
            else
            {
                Context["GridData"] = SellaTix.BLL.BusinessManager.CreateInstall<TCWhsModel>(BusinessType.TCWhs).PageDataSource(this.GetQueryModel());
            }            
        }
        /// <summary>
        /// Both the search text (default empty) and the IsWMSWhs flag (default false) come from the
        /// page parameters, so the flag reaches the business object through this model.
        /// </summary>
        private TCWhsModel GetQueryModel()
        {
            TCWhsModel model = new TCWhsModel();
            model.SearchStr = this.pageParams.GetValue("SearchStr", string.Empty);
            model.IsWMSWhs = this.pageParams.GetValue("IsWMSWhs", false);
            return model;
        }
    }
}
