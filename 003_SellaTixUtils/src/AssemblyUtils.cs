/*
 * Loads assemblies by name from the application's bin folder, keeping each loaded Assembly in a
 * process-wide synchronized table so later calls reuse it. The same loader also checks whether an
 * assembly carries a given embedded resource.
 */
namespace SellaTix.Utils
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Reflection;

    public class AssemblyUtils
    {
        private static readonly Hashtable AssemblyCache = Hashtable.Synchronized(new Hashtable());

        public static Assembly GetAssembly(string assemblyName)
        {
            // For "SellaTix" the path is BaseDirectory plus "bin/SellaTix.dll". If that file is
            // missing, null is returned before the cache is read, even for a name that was loaded
            // earlier.
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, string.Format("bin/{0}.dll", assemblyName));
            if (!File.Exists(path))
            {
                return null;
            }
            Assembly assembly = (Assembly) AssemblyCache[assemblyName];
            if (assembly == null)
            {
                try
                {
                    // Reading the table again under the lock means only one thread calls LoadFile
                    // for a given name.
                    lock (AssemblyCache)
                    {
                        assembly = (Assembly) AssemblyCache[assemblyName];
                        if (assembly == null)
                        {
                            assembly = Assembly.LoadFile(path);
                            AssemblyCache[assemblyName] = assembly;
                        }
                    }
                }
                catch
                {
                    // A load failure returns null and caches nothing, so the next call tries to
                    // load again.
                    return null;
                }
            }
            return assembly;
        }

        public static bool CheckIsExistResource(string assemblyName, string resourcePath)
        {
            Assembly assembly = GetAssembly(assemblyName);
            if (assembly == null)
            {
                return false;
            }
            bool flag = false;
            // Manifest names use dots, e.g. "SellaTix" and "img/a.png" give "SellaTix.img.a.png".
            resourcePath = string.Format("{0}/{1}", assemblyName, resourcePath);
            string name = resourcePath.Replace("/", ".");
            using (Stream stream = assembly.GetManifestResourceStream(name))
            {
                // A null stream means the assembly has no resource with that manifest name.
                flag = stream != null;
            }
            return flag;
        }
    }
}
