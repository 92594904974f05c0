/*
 * Registers three custom controls as script tags and merges them into the platform's Carpa.UI and
 * Carpa.Content tag libraries.
 */
using Carpa.Web.Script;
using Carpa.Web.Script.UI.ExpressPrint;
using SellaTix.Utils.Controls;

namespace SellaTix.Utils
{
    public class CallaRaTagLibrary : TagLibrary
    {
        public CallaRaTagLibrary()
        {
            this.RegisterTag(typeof(ExpressPrint));
            this.RegisterTag(typeof(DelayTreeView));
            this.RegisterTag(typeof(CallaRaPrintButton));
        }

        public static void Register()
        {
            // Each library is merged with its own new instance rather than a shared one.
            Platform.GetTagLibrary("Carpa.UI").Merge(new CallaRaTagLibrary());
            Platform.GetTagLibrary("Carpa.Content").Merge(new CallaRaTagLibrary());
        }
    }
}
