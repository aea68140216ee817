/*
 * Reads the array of numeric ids under "ids" in a device reply.
 */
using Newtonsoft.Json;

namespace Dalririo.Ponto.Rep.Connection.Rep.iDFace.Envio
{
    public class RespostaCadastro
    {
        [JsonProperty("ids")] public long[] Ids { get; set; }
    }
}
