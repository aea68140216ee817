/*
 * Defines the request that Newtonsoft.Json serializes as a getuserinfo command, carrying one
 * enrollment id and a backup number.
 */
using Newtonsoft.Json;

namespace Dalririo.Ponto.Rep.Connection.Rep.InnerFace.Comandos
{
    public class ConsultarUsuarioCommand
    {
        [JsonProperty("cmd")]
        public readonly string CMD = "getuserinfo";

        /// <summary>
        /// A caller that gives no backup number sends zero.
        /// </summary>
        public ConsultarUsuarioCommand(long enrollid, int backupNum = 0)
        {
            Id = enrollid;
            BackupNum = backupNum;
        }

        [JsonProperty("enrollid")]
        public long Id { get; private set; }

        [JsonProperty("backupnum")]
        public int BackupNum { get; private set; }
    }
}
