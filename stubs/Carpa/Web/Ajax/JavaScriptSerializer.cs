// Stand-in for Carpa's JavaScriptSerializer: only the members this project calls.
using Newtonsoft.Json;

namespace Carpa.Web.Ajax
{
    /// <summary>
    /// JSON reading and writing, done with Newtonsoft.Json.
    /// </summary>
    public class JavaScriptSerializer
    {
        public static JavaScriptSerializer CreateInstance()
        {
            return new JavaScriptSerializer();
        }

        public static string SerializeInternal(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public string Serialize(object obj)
        {
            return SerializeInternal(obj);
        }

        public T Deserialize<T>(string input)
        {
            return JsonConvert.DeserializeObject<T>(input);
        }
    }
}
