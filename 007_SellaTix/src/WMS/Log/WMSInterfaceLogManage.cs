/*
 * Page for the WMS interface log; it only runs the base initialization and puts nothing of its own
 * into the page context.
 */
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.BLL.SysSet;
using SellaTix.BLL.TCBase;
using SellaTix.BLL.WMS;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Enumeration.WMS;
using SellaTix.Model.Model;
using SellaTix.Model.TCBase;
using SellaTix.Utils;

namespace SellaTix.WMS.Log
{
    public class WMSInterfaceLogManage : Page
    {
        public override void Initialize()
        {
            base.Initialize();
           
        }
    }
}
