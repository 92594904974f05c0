// Stand-in for StructureMap 2.x's [PluginFamily] (gone in 4.x): marks a base type whose
// [Pluggable] subclasses are looked up by name; every base type is such a family here.
using System;

namespace StructureMap
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = false, Inherited = false)]
    public class PluginFamilyAttribute : Attribute
    {
    }
}
