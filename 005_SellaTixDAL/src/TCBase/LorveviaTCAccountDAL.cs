/*
 * Registers the base TCAccountDAL behaviour under the LorveVia plugin name, adding no members of
 * its own.
 */
using SellaTix.Interface;
using SellaTix.Interface.TCBase;
using SellaTix.Model;
using SellaTix.Model.TCBase;
using StructureMap;
namespace SellaTix.DAL.TCBase
{
    [Pluggable("LorveVia")]
    public class LorveviaTCAccountDAL : TCAccountDAL
        , ITCAccountDAL
    {

    }
}
