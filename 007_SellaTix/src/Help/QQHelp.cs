/*
 * A login-required page that gives the view a support QR code link and a title built from the ERP
 * product and company name.
 */
using Carpa.Web.Script;
using SellaTix.Model.Enumeration;
using System.Web;
using SellaTix.BLL;
using SellaTix.BLL.SysSet;
namespace SellaTix.Help
{
    /// <summary>
    /// QQ帮助
    /// </summary>
    [NeedLogin()]
    public class QQHelp : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            string qqQRCodeUrl = "";
            // Only C3_N gets the second link; C5 and every other product share the first.
            switch (SellaTix.Utils.DefaultSetting.Product)
            {
                //扫专属企业QQ号的二维码
                case ERPProduct.C5: qqQRCodeUrl = "https://support.example/qq/contact-a"; break;
                case ERPProduct.C3_N: qqQRCodeUrl = "https://support.example/qq/contact-b"; break;
                default: qqQRCodeUrl = "https://support.example/qq/contact-a"; break;
            }
            Context["QQHelpSrc"] = qqQRCodeUrl;
            // The title is the product's display name, then an edition label chosen by CombineQqd
            // == 1, then the company name in square brackets.
            Context["Title"] = SellaTix.Model.Model.EnumDescription.GetFieldDisplay(SellaTix.Utils.DefaultSetting.Product) + (SysConfig.ConfigData.CombineQqd == 1 ? "全渠道一体版" : "业务同步中心") + "["+SessionManager.CompanyName+"]";
        }
    }
}
