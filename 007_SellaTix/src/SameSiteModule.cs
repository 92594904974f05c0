/*
 * Removes every SameSite attribute from outgoing cookies. Just before the headers are sent, it
 * takes all `Set-Cookie` headers off the response. It then adds each one back with only its
 * SameSite part dropped.
 */
using System;
using System.Linq;
using System.Web;

namespace SellaTix
{
    public class SameSiteModule : IHttpModule
    {
        public void Dispose()
        { }

        public void Init(HttpApplication context)
        {
            context.PreSendRequestHeaders += Context_PreSendRequestHeaders;
        }

        private void Context_PreSendRequestHeaders(object sender, EventArgs e)
        {
            var context = sender as HttpApplication;

            if (context != null && context.Response != null && context.Response.Headers != null
                && context.Response.Headers.HasKeys())
            {
                string cookies = context.Response.Headers["Set-Cookie"];

                if (!string.IsNullOrWhiteSpace(cookies))
                {
                    // `GetValues` is read before the header is removed, so each cookie is kept as
                    // its own value instead of one joined string.
                    var values = context.Response.Headers.GetValues("Set-Cookie");
                    context.Response.Headers.Remove("Set-Cookie");

                    foreach (var cookie in values)
                    {
                        var block = cookie.Split(';').ToList();

                        // Each part is trimmed and compared without regard to case. For example,
                        // "a=1; path=/; SameSite=Lax" becomes "a=1; path=/". Other attributes keep
                        // their order and leading spaces.
                        block.RemoveAll(x => x?.Trim()?.StartsWith("SameSite", StringComparison.OrdinalIgnoreCase) == true);

                        context.Response.Headers.Add("Set-Cookie", string.Join(";", block));
                    }
                }
            }
        }
    }
}
