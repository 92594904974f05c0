// Part of the stand-in page host (not a Carpa type of its own): reads JSON into HashObject the way the pages read it.
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Carpa.Web.Script
{
    /// <summary>
    /// Reads a JSON object into a HashObject (or IHashObject): nested objects become HashObjects,
    /// arrays object[] and values their plain .NET values. Writing is left to the default.
    /// </summary>
    internal class HashObjectJsonConverter : JsonConverter
    {
        public override bool CanWrite
        {
            get { return false; }
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(HashObject) || objectType == typeof(IHashObject);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return ToPlain(JToken.Load(reader));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        internal static object ToPlain(JToken token)
        {
            var obj = token as JObject;
            if (obj != null)
            {
                var hash = new HashObject();
                foreach (JProperty property in obj.Properties())
                {
                    hash[property.Name] = ToPlain(property.Value);
                }
                return hash;
            }
            var array = token as JArray;
            if (array != null)
            {
                return array.Select(ToPlain).ToArray();
            }
            var value = token as JValue;
            return value == null ? null : value.Value;
        }
    }
}
