/*
 * Registers the base TCMTypeDAL behaviour, unchanged, under the CaiMao plugin name.
 */
using SellaTix.Interface;
using SellaTix.Interface.TCBase;
using StructureMap;
namespace SellaTix.DAL.TCBase
{
    [Pluggable("CaiMao")]
    public class CaimaoTCMTypeDAL : TCMTypeDAL
           , ITCMTypeDAL
    {
    }
}
