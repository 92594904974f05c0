// Stand-in for Carpa's XML serialization attributes (Carpa.Serialization.Xml): only the members this project uses.
using System;

namespace Carpa.Serialization.Xml
{
    /// <summary>
    /// Keeps a property out of Carpa's XML serialization.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class XmlIgnoreAttribute : Attribute
    {
    }
}
