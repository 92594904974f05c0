/*
 * Fills the page Context for the batch "other" handler dialog. Its title comes from the display
 * text of the HandlerType enum member named by the HandlerType parameter, and the action button is
 * always hidden.
 */
using Carpa.Web.Script;
using System.Web;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;

namespace SellaTix.WMS.OrderInStock
{
    public partial class BatchOtherHandlerMessage : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["TotalBill"] = pageParams["TotalBill"];
            Context["BillNoList"] = pageParams["BillNoList"];
            Context["HandlerType"] = pageParams["HandlerType"];
            bool IsShowButton = false;
            // GetField resolves the raw HandlerType parameter against the HandlerType enum, and
            // its EnumDisplayText becomes the Title shown by the page.
            EnumDescription des = EnumDescription.GetField(pageParams["HandlerType"], typeof(HandlerType));
            Context["Title"] = des.EnumDisplayText;
            Context["ServiceTypeName"] = pageParams["ServiceTypeName"];
            Context["Ely"] = pageParams["Ely"];
            Context["IsShowButton"] = IsShowButton;
        }
    }

}
