/*
 * Wraps "initial_nsr"; being nullable, it is left out by ToJson when unset.
 */
using Newtonsoft.Json;

namespace Dalririo.Ponto.Rep.Connection.Rep.iDFace.Envio
{
    public class Nsr
    {
        public class NsrInicial
        {
            [JsonProperty("initial_nsr")] public long? Nsr { get; set; }
        }
    }
}
