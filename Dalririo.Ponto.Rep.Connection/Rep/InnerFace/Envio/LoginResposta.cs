/*
 * Maps a login reply: "session" carries the session value and "error" the failure text.
 */
using Newtonsoft.Json;

namespace Dalririo.Ponto.Rep.Connection.Rep.InnerFace.Envio
{
    public class LoginResposta
    {
        [JsonProperty("session")] public string Session { get; set; }
        [JsonProperty("error")] public string Erro { get; set; }
    }
}
