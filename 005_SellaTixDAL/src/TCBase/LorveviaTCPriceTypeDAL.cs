/*
 * Registers the inherited TCPriceTypeDAL behaviour unchanged under the StructureMap name LorveVia.
 */
namespace SellaTix.DAL.TCBase
{
    using StructureMap;

    [Pluggable("LorveVia")]
    public class LorveviaTCPriceTypeDAL : TCPriceTypeDAL
    {
    }
}
