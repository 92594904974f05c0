/*
 * Prepares the branch selection page. SearchStr, ShowMut and ShowStart go into the context, and
 * the grid is loaded from the BusinessType.TCBranch business object using a model that carries
 * only the search text.
 */
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.BLL.TCBase;
using SellaTix.Model.TCBase;
using SellaTix.PageBase;
using SellaTix.Model.Enumeration;

namespace SellaTix.TCBase
{
    public class TCBranch : PageBase<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["SearchStr"] = pageParams.GetValue<string>("SearchStr", string.Empty);
            Context["ShowMut"] = pageParams.GetValue<bool>("ShowMut", false);
            // ShowStart defaults to false and reaches only the page context; it plays no part in
            // the query model.
            Context["ShowStart"] = pageParams.GetValue<bool>("ShowStart", false);
            Context["GridData"] = BusinessManager.CreateInstall<TCBranchModel>(BusinessType.TCBranch).PageDataSource(GetQueryModel());
        }

        /// <summary>
        /// 取得查询Model
        /// </summary>
        /// <returns></returns>
        private TCBranchModel GetQueryModel()
        {
            return new TCBranchModel
            {
                SearchStr = pageParams.GetValue<string>("SearchStr", string.Empty)
            };
        }
    }
}
