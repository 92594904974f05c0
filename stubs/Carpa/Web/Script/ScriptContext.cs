// Stand-in for Carpa's ScriptContext: only the members this project calls.
using System;

namespace Carpa.Web.Script
{
    /// <summary>
    /// The values a page hands to its client (answered as JSON), and what the client told of itself.
    /// </summary>
    [Serializable]
    public class ScriptContext : HashObject
    {
        [NonSerialized]
        private readonly Page page;

        public ScriptContext(Page page)
        {
            this.page = page;
        }

        /// <summary>The width of the client's window, sent as the request value ClientWidth; else defaultWidth.</summary>
        public int GetClientWidth(int defaultWidth)
        {
            return GetClientValue("ClientWidth", defaultWidth);
        }

        /// <summary>The height of the client's window, sent as the request value ClientHeight; else defaultHeight.</summary>
        public int GetClientHeight(int defaultHeight)
        {
            return GetClientValue("ClientHeight", defaultHeight);
        }

        private int GetClientValue(string name, int defaultValue)
        {
            int value;
            return int.TryParse(page.Request[name], out value) && value > 0 ? value : defaultValue;
        }
    }
}
