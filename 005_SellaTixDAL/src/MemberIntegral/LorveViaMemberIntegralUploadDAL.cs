using StructureMap;

namespace SellaTix.DAL.MemberIntegral
{
    /// <summary>
    /// Registers the inherited points upload logic under the "LorveVia" key.
    /// </summary>
    [PluggableAttribute("LorveVia")]
    public class LorveViaMemberIntegralUploadDAL : HHMemberIntegralUploadDAL
    { }
}
