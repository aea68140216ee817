using Newtonsoft.Json;

namespace Dalririo.Ponto.Rep.Connection.Rep.iDFace.Envio
{
    /// <summary>
    /// Reads the integer count under "changes" in a device reply.
    /// </summary>
    public class RespostaMudanca
    {
        [JsonProperty("changes")] public int Mudancas { get; set; }
    }
}
