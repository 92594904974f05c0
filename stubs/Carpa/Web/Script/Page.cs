// Stand-in for Carpa's Page: only the member the controls call; the page host adds the rest.
using System.Collections.Generic;

namespace Carpa.Web.Script
{
    public partial class Page
    {
        private readonly List<string> scriptIncludes = new List<string>();

        /// <summary>Adds the client script kept as resource resourceName in assembly assemblyName.</summary>
        public void RegisterScriptResourceInclude(string assemblyName, string resourceName)
        {
            string include = assemblyName + "/" + resourceName;
            if (!scriptIncludes.Contains(include))
            {
                scriptIncludes.Add(include);
            }
        }
    }
}
