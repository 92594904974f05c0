// Stand-in for Carpa's WebUtils: only the members this project calls.
using System.Reflection;
using System.Web;

namespace Carpa.Web.Common
{
    public static class WebUtils
    {
        /// <summary>
        /// The client's address as forwarded by a proxy (first X-Forwarded-For entry), else the
        /// address the request came from; empty outside a request.
        /// </summary>
        public static string GetIP()
        {
            HttpContext context = HttpContext.Current;
            if (context == null)
            {
                return string.Empty;
            }
            string forwarded = context.Request.Headers["X-Forwarded-For"];
            if (!string.IsNullOrWhiteSpace(forwarded))
            {
                return forwarded.Split(',')[0].Trim();
            }
            return context.Request.UserHostAddress;
        }

        /// <summary>
        /// Stops the runtime from restarting the application when folders under it change (log
        /// files are written there). Only ASP.NET on .NET Framework keeps such a monitor; elsewhere
        /// (Mono) there is nothing to stop.
        /// </summary>
        public static void StopMonitorDataDirs()
        {
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance;
            PropertyInfo property = typeof(HttpRuntime).GetProperty("FileChangesMonitor", flags);
            object monitor = property == null ? null : property.GetValue(null, null);
            FieldInfo field = monitor == null ? null : monitor.GetType().GetField("_dirMonSubdirs", flags);
            object dirMonitor = field == null ? null : field.GetValue(monitor);
            MethodInfo stop = dirMonitor == null ? null : dirMonitor.GetType().GetMethod("StopMonitoring", flags);
            if (stop != null)
            {
                stop.Invoke(dirMonitor, new object[0]);
            }
        }
    }
}
