/*
 * Maps a login reply carrying either a "session" value or an "error" text.
 */
using Newtonsoft.Json;

namespace Dalririo.Ponto.Rep.Connection.Rep.iDFace.Envio
{
    public class LoginResposta
    {
        [JsonProperty("session")] public string Session { get; set; }
        [JsonProperty("error")] public string Erro { get; set; }
    }
}
