/*
 * Wraps the "initial_nsr" value; because it is nullable, ToJson omits it when unset.
 */
using Newtonsoft.Json;

namespace Dalririo.Ponto.Rep.Connection.Rep.InnerFace.Envio
{
    public class Nsr
    {
        public class NsrInicial
        {
            [JsonProperty("initial_nsr")] public long? Nsr { get; set; }
        }
    }
}
