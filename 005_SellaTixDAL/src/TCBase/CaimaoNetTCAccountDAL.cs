/*
 * Registers the CaiMao account query, unchanged, under the CaiMaoNet plugin name.
 */
using SellaTix.Interface;
using SellaTix.Interface.TCBase;
using SellaTix.Model;
using StructureMap;
namespace SellaTix.DAL.TCBase
{
    [Pluggable("CaiMaoNet")]
    public class CaimaoNetTCAccountDAL : CaimaoTCAccountDAL { }
}
