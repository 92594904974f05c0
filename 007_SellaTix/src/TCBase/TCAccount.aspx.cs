/*
 * Prepares the account selection page. Initialize copies the SearchStr and ShowMut request
 * parameters into the page context. It then loads the grid's data source from the business object
 * created for BusinessType.TCAccount, filtered by the same SearchStr that GetQueryModel puts into
 * the query model.
 */
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.BLL.TCBase;
using SellaTix.Model.Model;
using SellaTix.Model.TCBase;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Base.BType;
using SellaTix.Model.Base.Goods;
using SellaTix.PageBase;

namespace SellaTix.TCBase
{
    public class TCAccount : PageBase<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();
            // A missing SearchStr becomes an empty string both here and in the query model, so the
            // page then opens with an unfiltered search.
            Context["SearchStr"] = pageParams.GetValue<string>("SearchStr", string.Empty);
            Context["ShowMut"] = pageParams.GetValue<bool>("ShowMut", false);
            Context["GridData"] = BusinessManager.CreateInstall<TCAccountModel>(BusinessType.TCAccount).PageDataSource(GetQueryModel());
        }

        /// <summary>
        /// 取得查询Model
        /// </summary>
        /// <returns></returns>
        private TCAccountModel GetQueryModel()
        {
            return new TCAccountModel
            {
                SearchStr = pageParams.GetValue<string>("SearchStr", string.Empty)
            };
        }
    }
}
