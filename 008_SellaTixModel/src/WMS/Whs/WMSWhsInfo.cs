/*
 * Gives the warehouse info entity a WMS-specific type name without adding members.
 */
namespace SellaTix.Model.WMS.Whs
{
    public class WMSWhsInfo : SellaTix.Model.Entity.Whs.WhsInfo
    {
    }
}
