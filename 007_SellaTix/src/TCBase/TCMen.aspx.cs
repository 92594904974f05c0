/*
 * Prepares the TCMen selection page. Initialize puts SearchStr and ShowMut into the context and
 * loads the grid from the BusinessType.TCMen business object, filtered by the search text that
 * GetQueryModel puts into the model.
 */
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.BLL.TCBase;
using SellaTix.Model.TCBase;
using SellaTix.PageBase;
using SellaTix.Model.Enumeration;

namespace SellaTix.TCBase
{
    public class TCMen : PageBase<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["SearchStr"] = pageParams.GetValue<string>("SearchStr", string.Empty);
            Context["ShowMut"] = pageParams.GetValue<bool>("ShowMut", false);
            // Only the search text reaches the query; ShowMut affects the page context alone.
            Context["GridData"] = BusinessManager.CreateInstall<TCMenModel>(BusinessType.TCMen).PageDataSource(GetQueryModel());
        }

        /// <summary>
        /// 取得查询Model
        /// </summary>
        /// <returns></returns>
        private TCMenModel GetQueryModel()
        {
            return new TCMenModel
            {
                SearchStr = pageParams.GetValue<string>("SearchStr", string.Empty)
            };
        }
    }
}
