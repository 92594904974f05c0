// Stand-in for StructureMap 2.x's [Pluggable(name)] (gone in 4.x): names a class for ObjectFactory.GetNamedInstance.
using System;

namespace StructureMap
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class PluggableAttribute : Attribute
    {
        public PluggableAttribute(string concreteKey)
        {
            ConcreteKey = concreteKey;
        }

        public string ConcreteKey { get; private set; }
    }
}
