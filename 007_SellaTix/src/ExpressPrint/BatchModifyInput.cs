/*
 * A page whose setup only runs the base Page initialization and adds no context values of its own.
 */
using Carpa.Web.Script;

namespace SellaTix.ExpressPrint
{
    /// <summary>
    /// 物流条件修改录入
    /// </summary>
    public class BatchModifyInput : Page
    {
        public override void Initialize()
        {
            base.Initialize();

        }
    }
}
