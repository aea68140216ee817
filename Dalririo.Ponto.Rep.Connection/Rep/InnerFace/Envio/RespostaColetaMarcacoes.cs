/*
 * Reads a punch-record reply: count, from and to as numbers, plus a list of records, each with an
 * enroll id, a time, a mode, an in-out direction and an event code.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dalririo.Ponto.Rep.Connection.Rep.InnerFace.Envio
{
    public class RespostaColetaMarcacoes : RespostaBase
    {
        [JsonProperty("ret")]
        public string Retorno { get; set; }
        [JsonProperty("result")]
        public bool Result { get; set; }
        [JsonProperty("count")]
        public long Quantidade { get; set; }
        [JsonProperty("from")]
        public long From { get; set; }
        [JsonProperty("to")]
        public long To { get; set; }
        [JsonProperty("record")]
        public List<Registro> Registros { get; set; }
    }

    public class Registro
    {
        [JsonProperty("enrollid")] public long UsuarioId { get; set; }
        /// <summary>
        /// Newtonsoft's date handling parses the "time" text into a DateTime, so the text must be
        /// in a format it recognizes.
        /// </summary>
        [JsonProperty("time")] public System.DateTime Data { get; set; }
        [JsonProperty("mode")] public int Modo { get; set; }
        [JsonProperty("inout")] public int Sentido { get; set; }
        [JsonProperty("event")] public int Evento { get; set; }
    }
}
