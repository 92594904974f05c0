// Stand-in for Carpa's page host (the handler of *.gspx requests): a plain host that lets the pages run.
//
// Web.config registers it for the page extension, e.g.
//   <system.web><httpHandlers><add verb="*" path="*.gspx" type="Carpa.Web.Script.PageHandlerFactory, Carpa" /></httpHandlers></system.web>
//
// Requests:
//   ~/Dir/Name.gspx is served by the class SellaTix.Dir.Name (searched in the loaded assemblies): a
//   Carpa.Web.Script.Page, or a class marked [WebService] (which serves method calls only).
//   GET (or a POST without "method"): runs Initialize() and answers the page's Context as JSON.
//   POST with a JSON body {"method": "Name", "args": {...}, "params": {...}}: calls the [WebMethod]
//     Name, each parameter taken from "args" by its name (converted to the parameter's type), and
//     answers the method's result as JSON (null for void). Initialize() does not run.
//   POST multipart/form-data: the same three as form fields ("args" and "params" as JSON text);
//     a HttpPostedFile parameter, or a HttpPostedFile field/property of an argument, is the uploaded
//     file of that name. [NotEmpty] parameters and members must not be null or "".
//   pageParams (Page: a HashObject; Page<T>: a T) is the "params" object, else the query string.
//   Page.Redirect(url): a page request is answered 302 to url; a method call answers its result
//     with the header X-Redirect: url. A url starting with ~ is taken from the application root.
//   Page.End(): the page wrote its answer itself; nothing is added.
//   [NeedLogin]: after the IAlternateLogin given to Page.RegisterLoginPage has run, the user is
//     logged in when Session[loginKey] holds a value; otherwise a page request is answered 302 to
//     the login page with ?redirect=<this url>, a method call 401 with X-Redirect: <login page>.
//   Errors: 500 with {"error": message}; 404 when no class or method has the name.
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.SessionState;
using Carpa.Logging;
using Carpa.Web.Ajax;
using Carpa.Web.Validation.Validators;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Carpa.Web.Script
{
    public class PageHandlerFactory : IHttpHandlerFactory
    {
        private static readonly ConcurrentDictionary<string, Type> types = new ConcurrentDictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        public IHttpHandler GetHandler(HttpContext context, string requestType, string url, string pathTranslated)
        {
            string path = context.Request.AppRelativeCurrentExecutionFilePath.TrimStart('~', '/');
            int dot = path.LastIndexOf('.');
            string className = "SellaTix." + (dot > 0 ? path.Substring(0, dot) : path).Replace('/', '.');
            Type type = types.GetOrAdd(className, FindType);
            if (type == null)
            {
                throw new HttpException(404, "No page class " + className);
            }
            return new PageHandler(type);
        }

        public void ReleaseHandler(IHttpHandler handler)
        {
        }

        /// <summary>The page or [WebService] class of that full name in the loaded assemblies, or null.</summary>
        private static Type FindType(string className)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(className, false, true);
                if (type != null && !type.IsAbstract && (typeof(Page).IsAssignableFrom(type) || type.IsDefined(typeof(WebServiceAttribute), true)))
                {
                    return type;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Serves one request with a new instance of its page class; see PageHandlerFactory.
    /// </summary>
    internal class PageHandler : IHttpHandler, IRequiresSessionState
    {
        /// <summary>Reads arguments and page parameters.</summary>
        private static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            DateParseHandling = DateParseHandling.None,
            Converters = { new HashObjectJsonConverter() }
        });

        /// <summary>Writes answers; a member that cannot be written is left out.</summary>
        private static readonly JsonSerializerSettings writeSettings = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Error = (sender, e) => e.ErrorContext.Handled = true
        };
        private readonly Type type;

        public PageHandler(Type type)
        {
            this.type = type;
        }

        public bool IsReusable
        {
            get { return false; }
        }

        public void ProcessRequest(HttpContext context)
        {
            HttpRequest request = context.Request;
            string methodName = null;
            try
            {
                JObject body = ReadBody(request);
                methodName = (string)body["method"];
                if (type.IsDefined(typeof(NeedLoginAttribute), true) && !IsLoggedIn(context))
                {
                    string login = ResolveUrl(request, Page.LoginPageUrl);
                    if (methodName != null)
                    {
                        context.Response.AppendHeader("X-Redirect", login);
                        WriteJson(context.Response, 401, new { error = "Not logged in" });
                    }
                    else
                    {
                        context.Response.Redirect(login + (login.Contains("?") ? "&" : "?") + "redirect=" + HttpUtility.UrlEncode(request.RawUrl), false);
                    }
                    return;
                }
                object target = Activator.CreateInstance(type);
                var page = target as Page;
                if (page != null)
                {
                    page.Attach(context);
                    page.SetPageParams(body["params"] as JObject ?? ToJObject(request.QueryString), serializer);
                }
                object result;
                if (methodName != null)
                {
                    result = Invoke(target, methodName, body["args"] as JObject ?? new JObject(), request);
                }
                else if (page != null)
                {
                    page.Initialize();
                    result = page.Context;
                }
                else
                {
                    throw new HttpException(404, type.FullName + " serves method calls only");
                }
                if (page != null && page.IsEnded)
                {
                    return;
                }
                if (page != null && page.RedirectUrl != null)
                {
                    string url = ResolveUrl(request, page.RedirectUrl);
                    if (methodName == null)
                    {
                        context.Response.Redirect(url, false);
                        return;
                    }
                    context.Response.AppendHeader("X-Redirect", url);
                }
                WriteJson(context.Response, 200, result);
            }
            catch (Exception ex)
            {
                while (ex is TargetInvocationException && ex.InnerException != null)
                {
                    ex = ex.InnerException;
                }
                Log.Error(string.Format("{0} {1} {2}", request.HttpMethod, request.RawUrl, methodName), ex);
                var http = ex as HttpException;
                WriteJson(context.Response, http != null ? http.GetHttpCode() : 500, new { error = ex.Message });
            }
        }

        /// <summary>The first logged-in test: IAlternateLogin, then Session[loginKey]; true when no login page is registered.</summary>
        private static bool IsLoggedIn(HttpContext context)
        {
            if (Page.LoginSessionKey == null)
            {
                return true;
            }
            if (Page.AlternateLogin != null)
            {
                Page.AlternateLogin.CheckAlternateLogin(context);
            }
            return context.Session != null && !string.IsNullOrEmpty(Convert.ToString(context.Session[Page.LoginSessionKey]));
        }

        /// <summary>The request's "method", "args" and "params": a JSON body, or form fields.</summary>
        private static JObject ReadBody(HttpRequest request)
        {
            var body = new JObject();
            string contentType = request.ContentType ?? string.Empty;
            if (contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase)
                || contentType.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
            {
                body["method"] = request.Form["method"];
                body["args"] = string.IsNullOrEmpty(request.Form["args"]) ? null : Parse(request.Form["args"]);
                body["params"] = string.IsNullOrEmpty(request.Form["params"]) ? null : Parse(request.Form["params"]);
                return body;
            }
            if (request.HttpMethod != "POST")
            {
                return body;
            }
            string text;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                text = reader.ReadToEnd();
            }
            return string.IsNullOrWhiteSpace(text) ? body : (JObject)Parse(text);
        }

        private static JToken Parse(string json)
        {
            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
            {
                return JToken.ReadFrom(reader);
            }
        }

        private static JObject ToJObject(NameValueCollection values)
        {
            var obj = new JObject();
            foreach (string key in values.AllKeys.Where(k => k != null))
            {
                obj[key] = values[key];
            }
            return obj;
        }

        /// <summary>Calls the [WebMethod] name of target with the arguments taken from args by parameter name.</summary>
        private static object Invoke(object target, string name, JObject args, HttpRequest request)
        {
            MethodInfo method = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .Where(m => m.Name == name && m.IsDefined(typeof(WebMethodAttribute), true))
                .OrderByDescending(m => m.GetParameters().Count(p => args.GetValue(p.Name, StringComparison.OrdinalIgnoreCase) != null))
                .ThenBy(m => m.GetParameters().Length)
                .FirstOrDefault();
            if (method == null)
            {
                throw new HttpException(404, "No web method " + name);
            }
            ParameterInfo[] parameters = method.GetParameters();
            var values = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                ParameterInfo p = parameters[i];
                JToken token = args.GetValue(p.Name, StringComparison.OrdinalIgnoreCase);
                if (p.ParameterType == typeof(HttpPostedFile))
                {
                    values[i] = request.Files[p.Name];
                }
                else if (token != null && token.Type != JTokenType.Null)
                {
                    values[i] = token.ToObject(p.ParameterType, serializer);
                    BindFiles(values[i], request);
                }
                else if (p.HasDefaultValue)
                {
                    values[i] = p.DefaultValue;
                }
                else if (p.ParameterType.IsValueType)
                {
                    values[i] = Activator.CreateInstance(p.ParameterType);
                }
                CheckNotEmpty(p.Name, p.IsDefined(typeof(NotEmptyAttribute), true), values[i]);
            }
            return method.Invoke(method.IsStatic ? null : target, values);
        }

        /// <summary>Sets the HttpPostedFile fields and properties of value to the uploaded files of their names, and checks its [NotEmpty] members.</summary>
        private static void BindFiles(object value, HttpRequest request)
        {
            if (value == null || value is string || value.GetType().IsPrimitive)
            {
                return;
            }
            foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (field.FieldType == typeof(HttpPostedFile))
                {
                    field.SetValue(value, request.Files[field.Name]);
                }
                CheckNotEmpty(field.Name, field.IsDefined(typeof(NotEmptyAttribute), true), field.GetValue(value));
            }
            foreach (PropertyInfo property in value.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.PropertyType == typeof(HttpPostedFile) && property.CanWrite)
                {
                    property.SetValue(value, request.Files[property.Name], null);
                }
                if (property.IsDefined(typeof(NotEmptyAttribute), true) && property.GetIndexParameters().Length == 0)
                {
                    CheckNotEmpty(property.Name, true, property.GetValue(value, null));
                }
            }
        }

        private static void CheckNotEmpty(string name, bool notEmpty, object value)
        {
            if (notEmpty && (value == null || (value is string && ((string)value).Length == 0)))
            {
                throw new MessageException(name + " 不能为空");
            }
        }

        /// <summary>url with a leading ~ taken from the application root.</summary>
        private static string ResolveUrl(HttpRequest request, string url)
        {
            return url.StartsWith("~") ? request.ApplicationPath.TrimEnd('/') + url.Substring(1) : url;
        }

        private static void WriteJson(HttpResponse response, int status, object value)
        {
            response.StatusCode = status;
            response.SuppressFormsAuthenticationRedirect = true;
            response.ContentType = "application/json";
            response.ContentEncoding = Encoding.UTF8;
            response.Write(JsonConvert.SerializeObject(value, writeSettings));
        }
    }
}
