/*
 * Prepares the barcode-type selection page. It loads the grid from the BusinessType.TCBarType
 * business object, filtered by SearchStr. Unlike the sibling pickers it puts no ShowMut flag into
 * the context.
 */
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.BLL.TCBase;
using SellaTix.Model.TCBase;
using SellaTix.PageBase;
using SellaTix.Model.Enumeration;

namespace SellaTix.TCBase
{
    public class TCBarType : PageBase<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["SearchStr"] = pageParams.GetValue<string>("SearchStr", string.Empty);
            // GetQueryModel supplies only the search text; an absent parameter yields an empty
            // string.
            Context["GridData"] = BusinessManager.CreateInstall<TCBarTypeModel>(BusinessType.TCBarType).PageDataSource(GetQueryModel());
        }

        /// <summary>
        /// 取得查询Model
        /// </summary>
        /// <returns></returns>
        private TCBarTypeModel GetQueryModel()
        {
            return new TCBarTypeModel
            {
                SearchStr = pageParams.GetValue<string>("SearchStr", string.Empty)
            };
        }
    }
}
