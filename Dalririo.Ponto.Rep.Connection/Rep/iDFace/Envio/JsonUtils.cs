/*
 * Extension helpers that serialize any object to indented JSON, leaving out null members and type
 * names and escaping non-ASCII text, and that parse JSON back into objects.
 */
using Newtonsoft.Json;

namespace Dalririo.Ponto.Rep.Connection.Rep.iDFace.Envio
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

            // Null input yields an empty string instead of the text null.
            return string.Empty;
        }

        public static T ToObject<T>(this string json)
            where T : class
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static object ToObject(this string json)
        {
            // With no type given, Newtonsoft builds its JToken graph, for example a JObject for a
            // JSON object.
            return JsonConvert.DeserializeObject(json);
        }
    }
}
