/*
 * Maps one user's JSON reply fields (enrollid, name, card, enable and backupnum) onto properties,
 * with shared reply fields inherited from RespostaBase.
 */
using Newtonsoft.Json;

namespace Dalririo.Ponto.Rep.Connection.Rep.InnerFace.Envio
{
    public class RespostaUsuario : RespostaBase
    {
        [JsonProperty("enrollid")]
        public long EnrollId { get; set; }

        [JsonProperty("name")]
        public string Nome { get; set; }

        [JsonProperty("card")]
        public long Card { get; set; }

        [JsonProperty("enable")]
        public int Enable { get; set; }

        [JsonProperty("backupnum")]
        public int BackupNum { get; set; }
    }
}
