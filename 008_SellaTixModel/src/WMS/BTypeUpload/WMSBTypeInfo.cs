/*
 * Gives the business-unit info entity a WMS-specific type name without adding members.
 */
namespace SellaTix.Model.WMS.BTypeUpload
{
    public class WMSBTypeInfo : SellaTix.Model.Entity.BType.BTypeInfo
    {
    }
}
