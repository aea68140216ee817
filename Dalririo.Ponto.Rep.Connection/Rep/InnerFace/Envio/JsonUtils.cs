/*
 * Extension helpers that write any object as indented JSON, omitting null members, writing no type
 * names and escaping non-ASCII characters, and that read JSON back into objects.
 */
using Newtonsoft.Json;

namespace Dalririo.Ponto.Rep.Connection.Rep.InnerFace.Envio
{
    public static class JsonUtils
    {
        public static string ToJson(this object json)
        {
            if (json != null)
            {
                return JsonConvert.SerializeObject(json, Formatting.Indented, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    TypeNameHandling = TypeNameHandling.None,
                    StringEscapeHandling = StringEscapeHandling.EscapeNonAscii
                });
            }

            // A null object gives an empty string rather than the text null.
            return string.Empty;
        }

        public static T ToObject<T>(this string json)
            where T : class
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static object ToObject(this string json)
        {
            // Without a target type, Newtonsoft returns its JToken graph, such as a JObject for a
            // JSON object.
            return JsonConvert.DeserializeObject(json);
        }
    }
}
