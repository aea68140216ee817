/*
 * Maps an error reply with a numeric "code" and its "error" message text.
 */
using Newtonsoft.Json;

namespace Dalririo.Ponto.Rep.Connection.Rep.iDFace.Envio
{
    public class Erro
    {
        [JsonProperty("code")] public int Codigo { get; set; }
        [JsonProperty("error")] public string Mensagem { get; set; }
    }
}
