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
using SellaTix.BLL.BD.Custom;
using SellaTix.BLL.BD.Org;
using SellaTix.BLL.BD.Log;
using SellaTix.BLL.BD.Staff;
using SellaTix.BLL.ACS.System;
using SellaTix.BLL.BD.SPI;
using SellaTix.BLL.Wms.OrderInStock;
using SellaTix.BLL.TCBase;
using Newtonsoft.Json;
using SellaTix.Model.TCBase;
using SellaTix.BLL.BD.SpecInfo;
using SellaTix.Model.Model.BD.Specinfo;
using SellaTix.Model.WMS.Account;
using SellaTix.Interface;
using SellaTix.Model.WMS.BType;
namespace SellaTix.WMS.BType
{
    /// <summary>
    /// Customer sync page; it lists customers and sends the chosen IDs to the warehouse service
    /// under a selected owner.
    /// </summary>
    public class BTypeSync : GridPageParent<WmsBTypeSyncModel>
    {
        public override BusinessType GetBusinessType()
        {
            return BusinessType.WMS客户管理;
        }
        public override void Initialize()
        {
            base.Initialize();
            Context["FindTypeItems"] = EnumDescription.GetDropdownList(typeof(BTypeQueryColumns), false);
            Context["IsFenXiao"] = DefaultSetting.Product == ERPProduct.分销;
            Context["IsFZS"] = DefaultSetting.Product == ERPProduct.分正;
            Context["IsFZNet"] = DefaultSetting.Product == ERPProduct.分正Net;
            Context["IsCaimaoNet"] = DefaultSetting.Product == ERPProduct.采贸Net;
            Context["IsCaimao"] = DefaultSetting.Product == ERPProduct.采贸;
            // At most the first 99 owners are offered, and nothing stops loading when the list is
            // empty.
            Context["Account"] = ConvertUtils.ListToHashObjectList(BLL.WMS.WmsAccount.GetWmsAccount(new Model.WMS.Account.WMSAccountGetEntity() { Page = 1, PageSize = 99}).ToList());
        }

        private IWmsBTypeSyncBLL btypeBll = BusinessManager.CreateInstall<WmsBTypeSyncModel>(BusinessType.WMS客户管理) as IWmsBTypeSyncBLL;

        [WebMethod]
        public ResultData DoBTypeSync(List<string> param, WMSAccountInfo accountInfo)
        {
            // A single call sends every given ID, so batching is up to the caller.
            ResultData result = btypeBll.DoSync(param, accountInfo);
            return result;
        }
    }
}
