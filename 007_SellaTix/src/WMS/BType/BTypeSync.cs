/*
 * Serves the business-partner sync grid page. Initialize fills the page context with the
 * query-column choices, one flag for each ERP product edition, and the WMS account list.
 * DoBTypeSync hands the selected IDs and the chosen account to the sync business object, which is
 * built once for each page instance.
 */
using System.Collections.Generic;
using System.Linq;
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.Model.Base.Goods;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using SellaTix.Model.WMS.BTypeUpload;
using SellaTix.PageBase;
using SellaTix.Utils;
using SellaTix.BLL.WMS;
using SellaTix.Model.WMS.Goods;
using SellaTix.BLL.Wms.OrderInStock;
using SellaTix.BLL.TCBase;
using Newtonsoft.Json;
using SellaTix.Model.TCBase;
using SellaTix.Model.WMS.Account;
using SellaTix.Interface;
namespace SellaTix.WMS.BType
{
    public class BTypeSync : GridPageParent<WmsBTypeSyncModel>
    {
        public override BusinessType GetBusinessType()
        {
            return BusinessType.WmsBTypeSync;
        }
        public override void Initialize()
        {
            base.Initialize();
            Context["FindTypeItems"] = EnumDescription.GetDropdownList(typeof(BTypeQueryColumns), false);
            Context["IsFenXiao"] = DefaultSetting.Product == ERPProduct.FenXiao;
            Context["IsFZS"] = DefaultSetting.Product == ERPProduct.ValviLixS;
            Context["IsFZNet"] = DefaultSetting.Product == ERPProduct.ValviLixNet;
            Context["IsCaimaoNet"] = DefaultSetting.Product == ERPProduct.CaiMaoNet;
            Context["IsCaimao"] = DefaultSetting.Product == ERPProduct.CaiMao;
            // Only the first page of at most 99 accounts is read, so any account past the 99th
            // never reaches the selector.
            Context["Account"] = ConvertUtils.ListToHashObjectList(BLL.WMS.WmsAccount.GetWmsAccount(new Model.WMS.Account.WMSAccountGetEntity() { Page = 1, PageSize = 99}).ToList());
        }

        private IWmsBTypeSyncBLL btypeBll = BusinessManager.CreateInstall<WmsBTypeSyncModel>(BusinessType.WmsBTypeSync) as IWmsBTypeSyncBLL;

        [WebMethod]
        public ResultData DoBTypeSync(List<string> param, WMSAccountInfo accountInfo)
        {
            // Returns the sync result as it is; the selected IDs and the account are passed
            // through unchanged.
            return btypeBll.DoSync(param, accountInfo);
        }
    }
}
