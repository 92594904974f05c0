/*
 * Prepares the card-alias selection page. Initialize puts SearchStr, ShowMut and EShopID into the
 * context and loads the grid from the BusinessType.TCCardAlias business object. GetQueryModel
 * passes both the search text and the shop ID to the query.
 */
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.BLL.TCBase;
using SellaTix.Model.TCBase;
using SellaTix.PageBase;
using SellaTix.Model.Enumeration;

namespace SellaTix.TCBase
{
    public class TCCardAlias : PageBase<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["SearchStr"] = pageParams.GetValue<string>("SearchStr", string.Empty);
            Context["ShowMut"] = pageParams.GetValue<bool>("ShowMut", false);
            // A missing EShopID defaults to 0 here and in the query model, so the context and the
            // filter always agree.
            Context["EShopID"] = pageParams.GetValue<int>("EShopID", 0);
            Context["GridData"] = BusinessManager.CreateInstall<TCCardAliasModel>(BusinessType.TCCardAlias).PageDataSource(GetQueryModel());

        }

        /// <summary>
        /// 取得查询Model
        /// </summary>
        /// <returns></returns>
        private TCCardAliasModel GetQueryModel()
        {
            return new TCCardAliasModel
            {

                SearchStr = pageParams.GetValue<string>("SearchStr", string.Empty),
                EShopID = pageParams.GetValue<int>("EShopID", 0)

            };
        }
    }
}
