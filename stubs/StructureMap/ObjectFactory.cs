// Stand-in for StructureMap 2.x's static ObjectFactory (gone in 4.x): only the members this project calls,
// kept on one StructureMap 4.7.1 container that resolves [Pluggable] classes by name.
namespace StructureMap
{
    public static class ObjectFactory
    {
        private static readonly IContainer container =
            new StructureMap.Container(x => x.Policies.OnMissingFamily(new PluggableFamilyPolicy()));

        /// <summary>
        /// The container that StructureMapBootrstrapper configures.
        /// </summary>
        public static IContainer Container
        {
            get { return container; }
        }

        /// <summary>
        /// The instance of T registered under the name.
        /// </summary>
        public static T GetNamedInstance<T>(string name)
        {
            return container.GetInstance<T>(name);
        }
    }
}
