using StructureMap;
namespace SellaTix.DAL.Wms.BTypeUpload
{
    /// <summary>
    /// Registered as "HHOnline"; it reuses the LorveVia tree query, which reads btypeid, bfullname
    /// and BSonnum columns.
    /// </summary>
    [Pluggable("HHOnline")]
    public class HHBTypeSetAreaDAL : LorveViaBTypeSetAreaDAL
    {
    }
}
