/*
 * Serves the goods sync grid page. Every grid query carries IsWMS set to true, and Initialize
 * loads the category tree, the search-column choices, the product-edition flags and the account
 * list. DoGoodsSync passes the selected goods IDs, the account and BarTypeID to the goods sync
 * business object, which is created with the page.
 */
using System.Collections.Generic;
using System.Linq;
using SellaTix.PageBase;
using SellaTix.Model.WMS.Goods;
using SellaTix.BLL;
using SellaTix.Model.Enumeration;
using SellaTix.Interface;
using SellaTix.Model.Enumeration.WMS;
using SellaTix.Model.WMS.Account;
using SellaTix.Utils;
using Carpa.Web.Ajax;
using SellaTix.Model.Model;
using Carpa.Web.Script;
using SellaTix.Model.Base.Goods;
using SellaTix.BLL.WMS;
namespace SellaTix.WMS.Goods
{
    public class GoodsSync : GridPageParent<WmsGoodsSyncModel>
    {
        public override BusinessType GetBusinessType()
        {
            return BusinessType.WmsGoodsSync;
        }

        public override WmsGoodsSyncModel GetQueryParams()
        {
            var queryInfo=base.GetQueryParams();
            ((GoodsSyncModel)queryInfo).IsWMS = true;
            return queryInfo;
        }

        public override void Initialize()
        {
            base.Initialize();
            // The category tree comes from a query with an empty parameter set, and only its Data
            // part reaches the page.
            Context["DataTableTree"] = goodsBll.QueryCategoryListData(new HashObject()).Data;
            Context["FindTypeItems"] = EnumDescription.GetDropdownList(typeof(FindColumns), false);
            Context["IsFenXiao"] = DefaultSetting.Product == ERPProduct.FenXiao;
            Context["IsFZS"] = DefaultSetting.Product == ERPProduct.ValviLixS;
            Context["IsFZNet"] = DefaultSetting.Product == ERPProduct.ValviLixNet;
            Context["IsCaimaoNet"] = DefaultSetting.Product == ERPProduct.CaiMaoNet;
            Context["IsCaimao"] = DefaultSetting.Product == ERPProduct.CaiMao;
            Context["IsQianFang"] = DefaultSetting.Product == ERPProduct.QianFang;
            // Only the first 99 accounts are offered.
            Context["Account"] = ConvertUtils.ListToHashObjectList(BLL.WMS.WmsAccount.GetWmsAccount(new Model.WMS.Account.WMSAccountGetEntity() { Page = 1, PageSize = 99 }).ToList());
        }
        private IWmsGoodsSyncBLL goodsBll = BusinessManager.CreateInstall<WmsGoodsSyncModel>(BusinessType.WmsGoodsSync) as IWmsGoodsSyncBLL;
        [WebMethod]
        public ResultData DoGoodsSync(List<string> param, WMSAccountInfo accountInfo, int barTypeId)
        {
            // barTypeId is forwarded as given; nothing here checks it.
            return goodsBll.DoSync(param, accountInfo, barTypeId);
        }
       

    }
}
