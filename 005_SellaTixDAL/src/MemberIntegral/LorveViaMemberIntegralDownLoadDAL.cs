using StructureMap;

namespace SellaTix.DAL.MemberIntegral
{
    /// <summary>
    /// Registers the inherited points download logic under the "LorveVia" key.
    /// </summary>
    [PluggableAttribute("LorveVia")]
    public class LorveViaMemberIntegralDownLoadDAL : HHMemberIntegralDownLoadDAL
    { }
}
