// Stand-in for Carpa's WebMethodAttribute and WebServiceAttribute (Carpa.Web.Ajax): only the members this project uses.
using System;

namespace Carpa.Web.Ajax
{
    /// <summary>
    /// Marks a public method of a page or web service that the client may call through the page host.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class WebMethodAttribute : Attribute
    {
        public WebMethodAttribute()
        {
            ReadOnlySession = true;
        }

        /// <summary>False when the method changes the session (the page host always gives a writable one).</summary>
        public bool ReadOnlySession { get; set; }
    }

    /// <summary>
    /// Marks a class that is not a page but whose [WebMethod]s the page host serves.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class WebServiceAttribute : Attribute
    {
        public bool EnableSession { get; set; }
    }
}
