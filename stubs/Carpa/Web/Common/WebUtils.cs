// Stand-in for Carpa's WebUtils: only the members this project calls.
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
    }
}
