// Stand-in for StructureMap 2.x's attribute scanning (gone in 4.x): when an interface or abstract class
// is asked for, every [Pluggable(name)] class of the loaded assemblies that use [Pluggable] and derive
// from it is registered under that name. StructureMapBootrstrapper's scan loads those assemblies.
using System;
using System.Linq;
using StructureMap.Graph;

namespace StructureMap
{
    internal class PluggableFamilyPolicy : IFamilyPolicy
    {
        public bool AppliesToHasFamilyChecks
        {
            get { return true; }
        }

        public PluginFamily Build(Type type)
        {
            if (!type.IsAbstract) return null;
            PluginFamily family = null;
            var assemblies = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic
                && a.GetReferencedAssemblies().Any(n => n.Name == typeof(PluggableAttribute).Assembly.GetName().Name));
            foreach (var concrete in assemblies.SelectMany(a => a.GetTypes()))
            {
                var pluggable = (PluggableAttribute)Attribute.GetCustomAttribute(concrete, typeof(PluggableAttribute), false);
                if (pluggable == null || concrete.IsAbstract || !type.IsAssignableFrom(concrete)) continue;
                family = family ?? new PluginFamily(type);
                family.AddType(concrete, pluggable.ConcreteKey);
            }
            return family;
        }
    }
}
