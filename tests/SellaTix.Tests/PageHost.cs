/*
 * Serves page requests through System.Web inside the test process. The static constructor runs
 * once per process: it finds the 007_SellaTix folder above the build output, points the
 * AppDomain's application paths at it, runs Global's private InitCarpaConfig and bootstraps
 * StructureMap on ObjectFactory's container. Get and Call build a Request and wrap it in an
 * HttpContext with a fresh in-process session, storing the login user if one is given. They then
 * run the handler PageHandlerFactory picks for the path and return the status, redirect, custom
 * headers and body.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using Carpa.Web.Script;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SellaTix.BLL;
using SellaTix.Model;
using StructureMap;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SellaTix.Tests
{
    /// <summary>
    /// Test helper: serves requests through the Carpa page host in this process, with the web root
    /// 007_SellaTix and the configuration that Global's Application_Start gives the pages. The timers
    /// that Application_Start also starts are left out: they need the database.
    /// </summary>
    public static class PageHost
    {
        public static readonly string WebRoot;

        static PageHost()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Climbs from the build output folder until a parent holds the web root.
            while (!Directory.Exists(Path.Combine(dir.FullName, "007_SellaTix")))
            {
                dir = dir.Parent;
            }
            WebRoot = Path.Combine(dir.FullName, "007_SellaTix") + "/";
            // HttpRuntime takes the application's physical and virtual roots from these AppDomain
            // values, so pages resolve against WebRoot and "/".
            AppDomain.CurrentDomain.SetData(".appPath", WebRoot);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".hostingVirtualPath", "/");
            // InitCarpaConfig is a non-public instance method, so it is reached by reflection on a
            // new Global.
            typeof(Global).GetMethod("InitCarpaConfig", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new Global(), null);
            StructureMapBootrstrapper.Bootstrap(ObjectFactory.Container);
        }

        /// <summary>A page request: the page's Initialize, answered with its Context.</summary>
        public static Answer Get(string url, LoginUser user = null)
        {
            return Send("GET", url, null, user);
        }

        /// <summary>A [WebMethod] call with its arguments as JSON, as the browser sends it.</summary>
        public static Answer Call(string url, string method, object args, LoginUser user = null, object pageParams = null)
        {
            // The anonymous @params property serializes as params, giving a body with method, args
            // and params.
            return Send("POST", url, JsonConvert.SerializeObject(new { method, args, @params = pageParams }), user);
        }

        /// <summary>A logged-in user, as the login page leaves it in the session.</summary>
        public static LoginUser User(bool isAdmin = true)
        {
            return new LoginUser { UserId = "00001", UserName = "admin", IsAdmin = isAdmin, CompanyName = "test" };
        }

        private static Answer Send(string verb, string url, string body, LoginUser user)
        {
            var request = new Request(verb, url, body);
            var context = new HttpContext(request);
            // Each request gets its own empty, writable in-process session with a 20 minute
            // timeout, so a login user stored for one call does not carry into the next.
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
            if (user != null)
            {
                SessionManager.SetLoginUser(user);
            }
            string path = url.Split('?')[0];
            // The handler is chosen by the path alone, without the query.
            new PageHandlerFactory().GetHandler(context, verb, path, null).ProcessRequest(context);
            // Flush pushes the buffered response through the worker request into Output; without
            // it the body read below could be empty.
            context.Response.Flush();
            return new Answer { Status = context.Response.StatusCode, Location = context.Response.RedirectLocation, Headers = request.Headers, Body = request.Output.ToString() };
        }

        public class Answer
        {
            public int Status;
            public string Location;
            public string Body;
            public NameValueCollection Headers;

            public JToken Json
            {
                get { return JToken.Parse(Body); }
            }

            /// <summary>The message of an error answer.</summary>
            public string Error
            {
                get { return (string)Json["error"]; }
            }
        }

        private class Request : SimpleWorkerRequest
        {
            public readonly StringWriter Output;
            public readonly NameValueCollection Headers = new NameValueCollection();
            private readonly string verb, path, query;
            private readonly byte[] body;

            public Request(string verb, string url, string body) : this(verb, url, body, new StringWriter())
            {
            }

            /// <summary>
            /// The private constructor lets one StringWriter go to SimpleWorkerRequest as its
            /// output and also stay in Output for reading. The base gets the page path without its
            /// leading slash.
            /// </summary>
            private Request(string verb, string url, string body, StringWriter output) : base(url.TrimStart('/').Split('?')[0], url.Contains("?") ? url.Split('?')[1] : string.Empty, output)
            {
                this.verb = verb;
                this.path = url.Split('?')[0];
                this.query = url.Contains("?") ? url.Split('?')[1] : string.Empty;
                this.body = body == null ? null : Encoding.UTF8.GetBytes(body);
                Output = output;
            }

            public override string GetHttpVerbName() { return verb; }
            public override string GetUriPath() { return path; }
            public override string GetFilePath() { return path; }
            public override string GetPathInfo() { return string.Empty; }
            public override string GetRawUrl() { return query.Length > 0 ? path + "?" + query : path; }
            /// <summary>
            /// The whole UTF-8 body is preloaded, so the runtime reads the JSON from here alone.
            /// </summary>
            public override byte[] GetPreloadedEntityBody() { return body; }
            public override bool IsEntireEntityBodyIsPreloaded() { return true; }

            public override string GetKnownRequestHeader(int index)
            {
                // Content type and length are reported only when there is a body; every other
                // header comes from the base.
                if (index == HeaderContentType) return body == null ? null : "application/json";
                if (index == HeaderContentLength) return body == null ? null : body.Length.ToString();
                return base.GetKnownRequestHeader(index);
            }

            public override void SendUnknownResponseHeader(string name, string value)
            {
                // Only headers without a known index arrive here, and a repeated name keeps its
                // last value.
                Headers[name] = value;
            }
        }
    }
}
