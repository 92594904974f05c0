/*
 * Configures the StructureMap container given to `Bootstrap` by scanning six named application
 * assemblies. `ProcessHostPreloadClient` calls it once with the global `ObjectFactory` container
 * before the cache and services start.
 */
using StructureMap;

namespace SellaTix
{
    public class StructureMapBootrstrapper
    {
        /// <summary>
        /// Containers the bootstrapper.
        /// </summary>
        public static void Bootstrap(IContainer container)
        {
            container.Configure(x =>
                                {
                                    x.Scan(a =>
                                           {
                       
                                               a.Assembly("SellaTix");
                                               a.Assembly("SellaTix.Interface");

                                               a.Assembly("SellaTix.BLL");
                                               a.Assembly("SellaTix.Model");
                                               a.Assembly("SellaTix.DAL");
                                               a.Assembly("SellaTix.InternalApi");

                                               // Only registry classes found in the scanned
                                               // assemblies add mappings. The scan itself registers
                                               // nothing by naming convention.
                                               a.LookForRegistries();
                                           });
                       
                                });
        }

        public StructureMapBootrstrapper()
        {
        }
    }

}
