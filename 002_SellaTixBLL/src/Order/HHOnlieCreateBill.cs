/*
 * Registers a bill handler under the plugin name HHOnline that adds nothing to HHCreateBill, so it
 * behaves exactly as its base class.
 */
using StructureMap;

using SellaTix.BLL.SysSet;
using SellaTix.DAL.Order;
using SellaTix.Interface;
using SellaTix.Model.Response;
using SellaTix.Model.Entity.Order;
using SellaTix.Model.Model;
using Carpa.Web.Script;

namespace SellaTix.BLL.Order
{
    /// <summary>
    /// 汉和单据生成
    /// </summary>
    [PluggableAttribute("HHOnline")]
    [AutoCreateDAL]
    public class HHOnlieCreateBill : HHCreateBill
    {
        public HHOnlieCreateBill() : base()
        {
        }
    }
}
