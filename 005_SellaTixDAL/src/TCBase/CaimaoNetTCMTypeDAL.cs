/*
 * Registers the base TCMTypeDAL behaviour under the CaiMaoNet plugin name, adding no members.
 */
using SellaTix.Interface;
using SellaTix.Interface.TCBase;
using StructureMap;
namespace SellaTix.DAL.TCBase
{
    [Pluggable("CaiMaoNet")]
    public class CaimaoNetTCMTypeDAL : TCMTypeDAL
           , ITCMTypeDAL
    {
    }
}
