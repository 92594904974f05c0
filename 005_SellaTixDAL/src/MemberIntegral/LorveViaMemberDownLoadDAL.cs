using StructureMap;

namespace SellaTix.DAL.MemberIntegral
{
    /// <summary>
    /// Registers the inherited download logic under the "LorveVia" key.
    /// </summary>
    [PluggableAttribute("LorveVia")]
    public class LorveViaMemberDownLoadDAL : HHMemberDownLoadDAL
    { }
}
