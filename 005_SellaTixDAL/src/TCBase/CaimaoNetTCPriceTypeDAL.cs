/*
 * Registers CaimaoTCPriceTypeDAL's behaviour, unchanged, under the CaiMaoNet plugin name.
 */
using SellaTix.Interface;
using SellaTix.Interface.TCBase;
using StructureMap;
namespace SellaTix.DAL.TCBase
{
    [Pluggable("CaiMaoNet")]
    public class CaimaoNetTCPriceTypeDAL : CaimaoTCPriceTypeDAL
    {
    }
}
