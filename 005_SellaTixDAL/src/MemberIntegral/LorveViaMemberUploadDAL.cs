using StructureMap;

namespace SellaTix.DAL.MemberIntegral
{
    /// <summary>
    /// Registers the inherited member upload logic under the "LorveVia" key.
    /// </summary>
    [PluggableAttribute("LorveVia")]
    public class LorveViaMemberUploadDAL : HHMemberUploadDAL
    { }
}
