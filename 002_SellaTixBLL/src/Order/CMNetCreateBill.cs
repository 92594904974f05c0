/*
 * Registers the inherited CMCreateBill behaviour under the plugin name "CaiMaoNet" with an
 * automatically created DAL, and adds no members of its own.
 */
using Carpa;
using Carpa.Web.Script;
using Carpa.Logging;

using SellaTix.Model.Entity;
using SellaTix.Model.Enumeration;
using SellaTix.Utils;
using SellaTix.DAL;
using SellaTix.Model.Model;
using StructureMap;
using SellaTix.DAL.Order;
using SellaTix.Model.Entity.Order;

namespace SellaTix.BLL.Order
{
    [PluggableAttribute("CaiMaoNet")]
    [AutoCreateDAL]
    public class CMNetCreateBill : CMCreateBill
    {
    }
}
