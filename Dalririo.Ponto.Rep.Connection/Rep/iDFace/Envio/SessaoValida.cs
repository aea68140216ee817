using Newtonsoft.Json;

namespace Dalririo.Ponto.Rep.Connection.Rep.iDFace.Envio
{
    /// <summary>
    /// Reads the "session_is_valid" flag from a device reply.
    /// </summary>
    class SessaoValida
    {
        [JsonProperty("session_is_valid")] public bool Valida { get; set; }
    }
}
