/*
 * Registers the base TCAccountDAL behaviour, unchanged, under the HHOnline plugin name.
 */
using SellaTix.Interface;
using SellaTix.Interface.TCBase;
using SellaTix.Model;
using StructureMap;
namespace SellaTix.DAL.TCBase
{
    [Pluggable("HHOnline")]
    public class HHTCAccountDAL : TCAccountDAL
        , ITCAccountDAL
    {

    }
}
