/*
 * Registers the base TCBTypeDAL behaviour, unchanged, under the LorveVia plugin name.
 */
using SellaTix.Interface;
using SellaTix.Interface.TCBase;
using SellaTix.Model;
using StructureMap;
namespace SellaTix.DAL.TCBase
{
    [Pluggable("LorveVia")]
    public class LorveviaTCBTypeDAL : TCBTypeDAL
        , ITCBTypeDAL
    {

    }
}
