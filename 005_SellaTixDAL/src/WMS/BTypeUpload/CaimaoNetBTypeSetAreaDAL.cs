/*
 * Registers the CaiMao tree query, unchanged, under the CaiMaoNet plugin name.
 */
using StructureMap;
namespace SellaTix.DAL.Wms.BTypeUpload
{
    [Pluggable("CaiMaoNet")]
    public class CaimaoNetBTypeSetAreaDAL : CaimaoBTypeSetAreaDAL
    {
    }
}
