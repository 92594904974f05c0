using StructureMap;

namespace SellaTix.DAL.MemberIntegral
{
    /// <summary>
    /// Registers the inherited shop and card-type settings under the "LorveVia" key.
    /// </summary>
    [PluggableAttribute("LorveVia")]
    public class LorveViaMemberShipCfgDAL : HHMemberShipCfgDAL
    {
    }
}
