using System.Collections.Generic;
using System.Linq;
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.BLL.Wms;
using SellaTix.BLL.WMS;
using SellaTix.Interface;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using SellaTix.Model.WMS.Account;
using SellaTix.Model.WMS.Whs;
using SellaTix.Model.WMS.WhsConfig;
using SellaTix.PageBase;
using SellaTix.Utils;
namespace SellaTix.WMS.Whs
{
    /// <summary>
    /// 基础档案同步
    /// </summary>
    public partial class WhsSync : GridPageParent<WmsWhsSyncModel>
    {
        /// <summary>
        /// The business object is created once per page instance and cast to the sync interface, so
        /// the factory must return an IWmsWhsSyncBLL for BusinessType.WmsWhsSync or the page fails on
        /// construction.
        /// </summary>
        private IWmsWhsSyncBLL whsBll = (IWmsWhsSyncBLL)BusinessManager.CreateInstall<WmsWhsSyncModel>(BusinessType.WmsWhsSync);

        /// <summary>
        /// 当前页面业务类型
        /// </summary>
        /// <returns></returns>
        public override BusinessType GetBusinessType()
        {
            return BusinessType.WmsWhsSync;
        }

        public override void Initialize()
        {
            base.Initialize();
            //同步类型
            Context["FindTypeItems"] = EnumDescription.GetDropdownList(typeof(WhsQueryColumns), false);
            //是否分销--决定是否显示价格组
            Context["IsFenXiao"] = DefaultSetting.Product == ERPProduct.FenXiao;
            //是否饭掌柜
            Context["IsFZS"] = DefaultSetting.Product == ERPProduct.ValviLixS;
            //是否饭掌柜续点
            Context["IsFZNet"] = DefaultSetting.Product == ERPProduct.ValviLixNet;
            //是否赛脸
            Context["IsCaimaoNet"] = DefaultSetting.Product == ERPProduct.CaiMaoNet;
            //是否赛脸
            Context["IsCaimao"] = DefaultSetting.Product == ERPProduct.CaiMao;

            // Only the first page of accounts, up to 99, reaches the client; accounts beyond that
            // cannot be chosen here.
            var list = WmsAccount.GetWmsAccount(new WMSAccountGetEntity() { Page = 1, PageSize = 99 }).ToList();
            Context["Account"] = ConvertUtils.ListToHashObjectList(list);
        }

        /// <summary>
        /// Passes the selected keys and the chosen account straight to the sync logic and returns
        /// its result unchanged.
        /// </summary>
        [WebMethod]
        public ResultData DoBTypeSync(List<string> param, WMSAccountInfo accountInfo)
        {
            return whsBll.DoSync(param, accountInfo);
        }

    }
}
