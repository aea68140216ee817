/*
 * JSON shape of a user record for the iDFace device. Newtonsoft maps each Portuguese property to
 * the device's English field name, and Foto is left out of serialization.
 */
using Newtonsoft.Json;

namespace Dalririo.Ponto.Rep.Domain.DTO.IDFace
{
    public class Usuario
    {
        [JsonProperty("id")]
        public long? Id { get; set; }

        [JsonProperty("registration")]
        public string Registro { get; set; }

        [JsonProperty("name")]
        public string Nome { get; set; }

        [JsonProperty("password")]
        public string Senha { get; set; }

        [JsonProperty("salt")]
        public string Salt { get; set; }

        [JsonProperty("expires")]
        public int? Expires { get; set; }

        [JsonProperty("user_type_id")]
        public int? TipoUsuario { get; set; }

        [JsonIgnore]
        public string Foto { get; set; }
    }
}
