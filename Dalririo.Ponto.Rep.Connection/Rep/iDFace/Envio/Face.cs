/*
 * Groups the request and reply shapes for face images: sending a batch of user images, fetching,
 * deleting or capturing one, and reading capture results. Nullable fields are omitted by ToJson
 * when unset, so each request carries only what the caller filled in.
 */
using Newtonsoft.Json;

namespace Dalririo.Ponto.Rep.Connection.Rep.iDFace.Envio
{
    public class Face
    {
        public class EnviarListaFace
        {
            /// <summary>
            /// Match is a plain bool, so it is always sent, and it is false unless set.
            /// </summary>
            [JsonProperty("match")] public bool Match { get; set; }
            [JsonProperty("user_images")] public EnviarFace[] EnviarFace { get; set; }
        }

        public class EnviarFace
        {
            [JsonProperty("user_id")] public long? UserId { get; set; }
            [JsonProperty("timestamp")] public int? Timestamp { get; set; }
            [JsonProperty("image")] public string Image64 { get; set; }
        }

        public class BuscarFace
        {
            [JsonProperty("user_id")] public long? UserId { get; set; }
            /// <summary>
            /// Defaults to true, so a fetch asks for the timestamp unless the caller turns it off.
            /// </summary>
            [JsonProperty("get_timestamp")] public bool GetTimestamp { get; set; } = true;
        }

        public class RespostaBuscarFace
        {
            [JsonProperty("timestamp")] public int? Timestamp { get; set; }
            [JsonProperty("image")] public string Image { get; set; }
        }

        public class ExcluirFace
        {
            [JsonProperty("user_id")] public long? UserId { get; set; }
        }

        /// <summary>
        /// Every option here is nullable, so a capture request sends only the settings the caller
        /// chose and leaves the rest to the device.
        /// </summary>
        public class CapturarFace
        {
            [JsonProperty("type")] public string Type { get; set; }
            [JsonProperty("user_id")] public long? UserId { get; set; }
            [JsonProperty("save")] public bool? Save { get; set; }
            [JsonProperty("sync")] public bool? Sync { get; set; }
            [JsonProperty("auto")] public bool? Auto { get; set; }
            [JsonProperty("countdown")] public int? Countdown { get; set; }
        }

        public class RespostaCapturarFace
        {
            [JsonProperty("user_id")] public int? Userid { get; set; }
            [JsonProperty("device_id")] public long? DeviceId { get; set; }
            [JsonProperty("user_image")] public string UserImage { get; set; }
        }
    }
}
