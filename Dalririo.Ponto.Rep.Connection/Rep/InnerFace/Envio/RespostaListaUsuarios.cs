/*
 * Holds a deserialized user-list reply: a count, a from/to range and one record per entry.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Dalririo.Ponto.Rep.Connection.Rep.InnerFace.Envio
{
    public class RespostaListaUsuarios : RespostaBase
    {
        /// <summary>
        /// Inherited reply fields come from RespostaBase.
        /// </summary>
        [JsonProperty("count")]
        public long Quantidade { get; set; }

        [JsonProperty("from")]
        public long From { get; set; }

        [JsonProperty("to")]
        public long To { get; set; }

        /// <summary>
        /// Each record gives an enrollment id with its admin value and backup number.
        /// </summary>
        [JsonProperty("record")]
        public List<RegistroListaUsuario> Registros { get; set; }
    }

    public class RegistroListaUsuario
    {
        [JsonProperty("enrollid")]
        public long EnrollId { get; set; }

        [JsonProperty("admin")]
        public int Admin { get; set; }

        [JsonProperty("backupnum")]
        public int BackupNum { get; set; }
    }
}
