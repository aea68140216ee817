/*
 * Extends the base reply with the device serial number read from "sn".
 */
using Newtonsoft.Json;

namespace Dalririo.Ponto.Rep.Connection.Rep.InnerFace.Envio
{
    public class RespostaEnvioFuncionario : RespostaBase
    {
        [JsonProperty("sn")]
        public string NumeroSerieDispositivo { get; set; }
    }
}
