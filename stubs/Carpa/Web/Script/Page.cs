// Stand-in for Carpa's Page: only the members the pages and controls call; PageHandlerFactory runs it.
using System.Collections.Generic;
using System.Web;
using System.Web.SessionState;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Carpa.Web.Script
{
    /// <summary>
    /// A page: the host makes one per request, runs Initialize() (which fills Context) or one of its
    /// [WebMethod]s, and answers with JSON.
    /// </summary>
    public partial class Page
    {
        private readonly List<string> scriptIncludes = new List<string>();
        private HttpContext httpContext;

        /// <summary>The page's parameters: the "params" object of the request's JSON, else the query string.</summary>
        protected HashObject pageParams;

        public Page()
        {
            Context = new ScriptContext(this);
        }

        /// <summary>The values the page hands to its client, answered as JSON.</summary>
        public ScriptContext Context { get; private set; }

        public HttpContext HttpContext
        {
            get { return httpContext; }
        }

        public HttpRequest Request
        {
            get { return httpContext.Request; }
        }

        public HttpSessionState Session
        {
            get { return httpContext.Session; }
        }

        /// <summary>The address given to the last Redirect call, or null.</summary>
        internal string RedirectUrl { get; private set; }

        /// <summary>True once the page has written its own answer (End).</summary>
        internal bool IsEnded { get; private set; }

        /// <summary>The login page, the session key that holds the logged-in user and the check run
        /// before that key is read; set by RegisterLoginPage.</summary>
        internal static string LoginPageUrl { get; private set; }

        internal static string LoginSessionKey { get; private set; }

        internal static IAlternateLogin AlternateLogin { get; private set; }

        /// <summary>The session key that holds the user's skin name; set by RegisterUserSkin.</summary>
        public static string UserSkinKey { get; private set; }

        /// <summary>
        /// [NeedLogin] pages count a user as logged in when Session[loginKey] holds a value, after
        /// alternateLogin has had the chance to set it; otherwise they go to loginUrl.
        /// </summary>
        public static void RegisterLoginPage(string loginUrl, string loginKey, IAlternateLogin alternateLogin)
        {
            LoginPageUrl = loginUrl;
            LoginSessionKey = loginKey;
            AlternateLogin = alternateLogin;
        }

        public static void RegisterUserSkin(string skinKey)
        {
            UserSkinKey = skinKey;
        }

        /// <summary>Fills Context; runs when the page itself is requested.</summary>
        public virtual void Initialize()
        {
        }

        /// <summary>Sends the client to url (~/ is the application root) once the request is done.</summary>
        public void Redirect(string url)
        {
            RedirectUrl = url;
        }

        /// <summary>Says the page has written its whole answer itself; the host adds nothing to it.</summary>
        public void End()
        {
            IsEnded = true;
        }

        /// <summary>Adds the client script kept as resource resourceName in assembly assemblyName.</summary>
        public void RegisterScriptResourceInclude(string assemblyName, string resourceName)
        {
            string include = assemblyName + "/" + resourceName;
            if (!scriptIncludes.Contains(include))
            {
                scriptIncludes.Add(include);
            }
        }

        /// <summary>Binds the page to the request it serves.</summary>
        internal void Attach(HttpContext context)
        {
            httpContext = context;
        }

        /// <summary>Reads the page parameters from values.</summary>
        internal virtual void SetPageParams(JObject values, JsonSerializer serializer)
        {
            pageParams = values.ToObject<HashObject>(serializer);
        }
    }
}
