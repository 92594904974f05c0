/*
 * Page whose Initialize only runs the base Page setup, adding no Context entries.
 */
using Carpa.Web.Script;
using System.Web;

namespace SellaTix.TCBase
{
    public class TCVipCardType : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
