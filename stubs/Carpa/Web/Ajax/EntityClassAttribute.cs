// Stand-in for Carpa's script-serialization attributes (Carpa.Web.Ajax): only the members this project uses.
using System;

namespace Carpa.Web.Ajax
{
    /// <summary>
    /// Marks an entity class for script serialization; LowerCaseKey writes its keys in lower case.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = true)]
    public class EntityClassAttribute : Attribute
    {
        public bool LowerCaseKey { get; set; }
    }

    /// <summary>
    /// Keeps a property out of script serialization.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ScriptIgnoreAttribute : Attribute
    {
    }
}
