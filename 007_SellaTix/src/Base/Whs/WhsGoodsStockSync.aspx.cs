/*
 * Stock sync page for a single warehouse. Initialize sizes the view from the client, loads grid
 * data for the WhsCode page parameter and reads the Crv and WhsPt config flags before it runs the
 * base setup. DetailStockSync sends the chosen rows to WhsGoodsStockSyncBLL.GoodsSync.
 */
using System.Collections.Generic;
using Carpa.Web.Ajax;
using Carpa.Web.Script;

using SellaTix.BLL;
using SellaTix.BLL.Base.Whs;
using SellaTix.Interface;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using SellaTix.PageBase;
using SellaTix.Model.Base.Whs;
using SellaTix.BLL.SysSet;
using System.Web.UI;
using SellaTix.Model.SysSet;

namespace SellaTix.Base.Whs
{
    public partial class WhsGoodsStockSync : GridPageParent<WhsSyncModel>
    {
        public override BusinessType GetBusinessType()
        {
            return BusinessType.WhsGoodsStockSync;
        }

        public override void Initialize()
        {
            Context["DefaultWidth"] = Context.GetClientWidth(1000);
            Context["DefaultHeight"] = Context.GetClientHeight(700);
            // A missing WhsCode becomes an empty string in the query model.
            Context["GridDataSource"] = BLL.BusinessManager.CreateInstall<WhsSyncModel>(BusinessType.WhsGoodsStockSync).PageDataSource(new WhsSyncModel { WhsCode= pageParams.GetValue<string>("WhsCode", string.Empty) });
            Context["IsShowCrv"] = new WhsGoodsStockSyncBLL().GetCrvConfig();
            Context["IsOpenWhsPt"] = new WhsGoodsStockSyncBLL().GetWhsPtConfig();
            // The base setup runs last, after every context entry above is already filled.
            base.Initialize();
        }

        [WebMethod]
        public ResultData DetailStockSync(List<HashObject> list)
        {
            return new WhsGoodsStockSyncBLL().GoodsSync(list);
        }

    }
}
