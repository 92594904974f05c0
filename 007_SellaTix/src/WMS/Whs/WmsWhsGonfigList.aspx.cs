/*
 * Grid page for WMS warehouse configurations. It is tied to BusinessType.WmsWhsConfig and adds
 * nothing to the base initialization.
 */
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.Model.WMS.WhsConfig;
using SellaTix.PageBase;
using SellaTix.BLL.Wms;
using SellaTix.Model.Model;
using SellaTix.Utils;
using SellaTix.Model.Enumeration;

namespace SellaTix.WMS.Whs
{
    [NeedLogin]
    public partial class WmsWhsGonfigList : GridPageParent<WmsWhsConfigQueryModel>
    {
        public override BusinessType GetBusinessType()
        {
            return BusinessType.WmsWhsConfig;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        [WebMethod]
        public ResultData GetAuthUri(WmsWhsConfigInfo config)
        {
            return new WmsWhsConfigBLL().GetAuthUri(config);
        }
    }
}
