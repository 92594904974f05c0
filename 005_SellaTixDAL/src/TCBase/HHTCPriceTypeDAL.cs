namespace SellaTix.DAL.TCBase
{
    using StructureMap;
    /// <summary>
    /// HH
    /// </summary>
    [Pluggable("HHOnline")]
    public class HHTCPriceTypeDAL : TCPriceTypeDAL
    {
    }
}
