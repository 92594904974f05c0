/*
 * A page whose setup only runs the base Page initialization and adds no context values.
 */
using Carpa.Web.Script;

namespace SellaTix.ExpressPrint
{
    /// <summary>
    /// 物流感知处理
    /// </summary>
    public class ExpressLogistics : Page
    {
        public override void Initialize()
        {
            base.Initialize();

        }
    }
}
