/*
 * Gives every reply type the "ret" text and the "result" success flag, which derived classes
 * extend with their own fields.
 */
using Newtonsoft.Json;

namespace Dalririo.Ponto.Rep.Connection.Rep.InnerFace.Envio
{
    public abstract class RespostaBase
    {
        [JsonProperty("ret")]
        public string Retorno { get; set; }
        [JsonProperty("result")]
        public bool Sucesso { get; set; }

    }
}
