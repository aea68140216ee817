/*
 * Groups the JSON shapes used for the device's face operations: sending a list of user face
 * images, fetching, deleting and capturing a face, and the replies to fetch and capture. Each
 * nested class only maps C# properties to the device's snake_case field names through JsonProperty
 * attributes. Nullable types let a field hold no value rather than a default number or false.
 */
using Newtonsoft.Json;

namespace Dalririo.Ponto.Rep.Connection.Rep.InnerFace.Envio
{
    public class Face
    {
        public class EnviarListaFace
        {
            /// <summary>
            /// True para realizar a correspondência 1:N na captura do usuário online
            /// </summary>
            [JsonProperty("match")]
            public bool Match { get; set; }

            /// <summary>
            /// Each array element becomes one object with user_id, timestamp and image fields.
            /// </summary>
            [JsonProperty("user_images")]
            public EnviarFace[] EnviarFace { get; set; }
        }

        public class EnviarFace
        {
            [JsonProperty("user_id")]
            public long? UserId { get; set; }

            /// <summary>
            /// Opcional, padrão 0 (segundos desde 01/01/1970)
            /// </summary>
            [JsonProperty("timestamp")]
            public int? Timestamp { get; set; }

            [JsonProperty("image")]
            public string Image64 { get; set; }
        }

        public class BuscarFace
        {
            [JsonProperty("user_id")]
            public long? UserId { get; set; }

            /// <summary>
            /// Defaults to true, so a new BuscarFace asks for the timestamp unless the caller
            /// clears it.
            /// </summary>
            [JsonProperty("get_timestamp")]
            public bool GetTimestamp { get; set; } = true;

        }

        /// <summary>
        /// Both fields start as null, so a reply that lacks either field leaves that property null
        /// after deserialization.
        /// </summary>
        public class RespostaBuscarFace
        {
            [JsonProperty("timestamp")]
            public int? Timestamp { get; set; } =null;

            [JsonProperty("image")]
            public string Image { get; set; } = null;

        }


        public class ExcluirFace
        {
            [JsonProperty("user_id")]
            public long? UserId { get; set; }
        }

        public class CapturarFace
        {
            /// <summary>
            /// Sent as free text; no allowed values are checked here.
            /// </summary>
            [JsonProperty("type")]
            public string Type { get; set; }

            [JsonProperty("user_id")]
            public long? UserId { get; set; }

            /// <summary>
            /// Save, Sync and Auto are nullable, so a caller can leave any of them without a value
            /// instead of sending false.
            /// </summary>
            [JsonProperty("save")]
            public bool? Save { get; set; }

            [JsonProperty("sync")]
            public bool? Sync { get; set; }

            [JsonProperty("auto")]
            public bool? Auto { get; set; }

            [JsonProperty("countdown")]
            public int? Countdown { get; set; }

        }
        public class RespostaCapturarFace
        {
            /// <summary>
            /// Reply to a capture; every field starts null, so a reply missing a field leaves that
            /// property null.
            /// </summary>
            [JsonProperty("user_id")]
            public int? Userid { get; set; } = null;


            [JsonProperty("device_id")]
            public long? DeviceId { get; set; } = null;

            /// <summary>
            /// Imagem base64
            /// </summary>
            [JsonProperty("user_image")]
            public string UserImage { get; set; } = null;
        }
    }
}
