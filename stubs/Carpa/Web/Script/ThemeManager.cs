// Stand-in for Carpa's ThemeManager: only the members this project calls.
using System.Collections.Generic;
using System.Reflection;

namespace Carpa.Web.Script
{
    /// <summary>
    /// The skins of the client: each a name, the assembly holding its resources (null when that
    /// assembly is absent) and the resource folder in it.
    /// </summary>
    public static class ThemeManager
    {
        private static readonly Dictionary<string, KeyValuePair<Assembly, string>> themes = new Dictionary<string, KeyValuePair<Assembly, string>>();

        public static void RegisterTheme(string name, Assembly assembly, string path)
        {
            lock (themes)
            {
                themes[name] = new KeyValuePair<Assembly, string>(assembly, path);
            }
        }
    }
}
