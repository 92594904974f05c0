// Stand-in for Carpa's Page<T>: a page with typed parameters; only the members this project calls.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Carpa.Web.Script
{
    /// <summary>
    /// A page whose parameters (the "params" object of the request's JSON, else the query string)
    /// are read into pageParams as a T.
    /// </summary>
    public class Page<T> : Page
    {
        protected new T pageParams;

        internal override void SetPageParams(JObject values, JsonSerializer serializer)
        {
            pageParams = values.ToObject<T>(serializer);
        }
    }
}
