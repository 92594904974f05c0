using Carpa.Web.Ajax;
using SellaTix.SysSet;
using SellaTix.Utils;

namespace SellaTix.ExpressPrint
{
    /// <summary>
    /// 物流打印设置
    /// </summary>
    public class PrintSet : EShopConfig
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["DefaultWidth"] = Context.GetClientWidth(750);
            Context["DefaultHeight"] = Context.GetClientHeight(480);
            // IsLorveVia is true only for the LorveVia product.
            Context["IsLorveVia"]=DefaultSetting.Product == Model.Enumeration.ERPProduct.LorveVia;
        }
    }
}
