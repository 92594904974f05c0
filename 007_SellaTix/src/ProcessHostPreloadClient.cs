/*
 * Preloads the application once per process. The first `Preload` call configures the StructureMap
 * container, enables the cache and starts the automatic service manager, in that order. Any later
 * call returns without doing anything.
 */
using System.Web;
using D9.Cache;
using System.Web.Hosting;
using System.Threading;


namespace SellaTix
{
    /// <summary>
    /// Summary description for ProcessHostPreloadClient
    /// </summary>
    public class ProcessHostPreloadClient : IProcessHostPreloadClient
    {
        private static int isStarted = 0;

        public void Preload(string[] parameters)
        {
            // `Interlocked.Exchange` sets the flag and returns its previous value in one atomic
            // step. Of several concurrent callers, only the first sees 0 and continues.
            if (Interlocked.Exchange(ref isStarted, 1) == 1) return;

            StructureMapBootrstrapper.Bootstrap(StructureMap.ObjectFactory.Container);
            CacheManager.EnableCache(true, true);

            SellaTix.AutoService.Manager.ServiceManager.Start();
        }
    }
}
