/*
 * Prepares the goods lookup page. A title is chosen from the SearchPW flag, SearchStr and ShowMut
 * go into the context, and the grid is loaded from the BusinessType.TCGoods business object. The
 * query model for that grid carries the search text and a SearchFW flag.
 */
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.BLL.TCBase;
using SellaTix.Model.TCBase;
using SellaTix.Model.Enumeration;
using SellaTix.PageBase;

namespace SellaTix.TCBase
{
    public class TCGoods : PageBase<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();
            // When SearchPW is true the title is 商品查询; when it is false or absent the title is
            // 运费查询.
            Context["Title"] =  pageParams.GetValue<bool>("SearchPW",false) ? "商品查询" : "运费查询";
            Context["SearchStr"] = pageParams.GetValue<string>("SearchStr", string.Empty);
            Context["ShowMut"] = pageParams.GetValue<bool>("ShowMut", false);
            Context["GridData"] = BusinessManager.CreateInstall<TCGoodsModel>(BusinessType.TCGoods).PageDataSource(GetQueryModel());
        }

        /// <summary>
        /// 取得查询Model
        /// </summary>
        /// <returns></returns>
        private TCGoodsModel GetQueryModel()
        {
            // SearchFW is read from its own parameter, separate from the SearchPW flag that chose
            // the title, and defaults to false.
            return new TCGoodsModel
            {
              SearchStr= pageParams.GetValue<string>("SearchStr", string.Empty),
                SearchFW = pageParams.GetValue<bool>("SearchFW", false)
            };
        }
    }
}
