/*
 * Describes a user. ToJson omits a null Id or admin, while password and card are always written.
 * Foto has no attribute, so it keeps its own name.
 */
using Newtonsoft.Json;

namespace Dalririo.Ponto.Rep.Connection.Rep.InnerFace.Envio
{
    public class Usuario
    {
        [JsonProperty("enrollid")] public long? Id { get; set; }
        [JsonProperty("name")] public string Nome { get; set; }
        [JsonProperty("pwd")] public long Senha { get; set; }
        [JsonProperty("card")] public long Cartao { get; set; }
        [JsonProperty("admin")] public int? TipoUsuario { get; set; }
        public string Foto { get; set; }
    }
}
