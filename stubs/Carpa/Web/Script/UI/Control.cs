// Stand-in for the base of Carpa's page controls: only the members this project calls.
using System.Collections.Generic;

namespace Carpa.Web.Script.UI
{
    /// <summary>
    /// A control on a page, with the properties and events its client script object gets.
    /// </summary>
    public abstract class Control
    {
        private readonly Dictionary<string, object> scriptProperties = new Dictionary<string, object>();
        private readonly Dictionary<string, string> scriptEvents = new Dictionary<string, string>();

        public Page Page { get; set; }

        protected virtual string GetScriptNamespace()
        {
            return GetType().Namespace;
        }

        protected virtual string GetScriptTypeName()
        {
            return GetType().Name;
        }

        protected virtual void InitScript()
        {
        }

        /// <summary>Gives the client object a property; a null value is left out unless always is set.</summary>
        protected void AddScriptProperty(string name, object value, bool always)
        {
            if (always || value != null)
            {
                scriptProperties[name] = value;
            }
        }

        /// <summary>Binds a client event to the named handler; an empty handler is left out.</summary>
        protected void AddScriptEvent(string name, string handler)
        {
            if (!string.IsNullOrEmpty(handler))
            {
                scriptEvents[name] = handler;
            }
        }
    }
}
