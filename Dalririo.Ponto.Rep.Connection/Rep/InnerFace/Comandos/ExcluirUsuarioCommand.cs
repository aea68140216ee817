/*
 * Builds a "deleteuser" command for one enroll id; backupnum is a public field, so it is
 * serialized as well and is always 0.
 */
using Newtonsoft.Json;

namespace Dalririo.Ponto.Rep.Connection.Rep.InnerFace.Comandos
{
    class ExcluirUsuarioCommand
    {
        public ExcluirUsuarioCommand(long id)
        {
            Id = id;
        }
        
        [JsonProperty("cmd")] public string CMD { get; set; } = "deleteuser";
        [JsonProperty("enrollid")] public long Id { get; set; }
        [JsonProperty("backupnum")] public int BackupNum = 0;        
    }
}
