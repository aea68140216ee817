/*
 * Holds an error code and message mapped from the JSON fields "code" and "error".
 */
using Newtonsoft.Json;

namespace Dalririo.Ponto.Rep.Connection.Rep.InnerFace.Envio
{
    public class Erro
    {
        [JsonProperty("code")]
        public int Codigo { get; set; }

        [JsonProperty("error")]
        public string Mensagem { get; set; }
    }
}
