/*
 * Packs one user into a "setuserinfo" command; the constructor fixes admin to 0 and enable to 1,
 * so callers supply only identity, name, card, password and photo.
 */
using Newtonsoft.Json;

namespace Dalririo.Ponto.Rep.Connection.Rep.InnerFace.Comandos
{
    public class EnviarUsuarioCommand
    {
        public EnviarUsuarioCommand(long id, string nome, long cartao, long senha, string foto)
        {
            Id = id;
            Nome = nome;
            Admin = 0;
            Cartao = cartao;
            Senha = senha;
            // Without a photo, record is sent as the text "0" and backupnum as 0; with one, record
            // carries the photo and backupnum becomes 50.
            Record = string.IsNullOrEmpty(foto) ? "0" : foto;
            BackupNum = string.IsNullOrEmpty(foto) ? 0 : 50;
            Ativo = 1;
        }

        [JsonProperty("cmd")] public string CMD { get; set; } = "setuserinfo";
        [JsonProperty("enrollid")] public long Id { get; set; }
        [JsonProperty("name")] public string Nome { get; set; }
        [JsonProperty("backupnum")] public int BackupNum { get; set; }
        [JsonProperty("admin")] public int Admin { get; set; }
        [JsonProperty("card")] public long Cartao { get; set; }
        [JsonProperty("pwd")] public long Senha { get; set; }
        [JsonProperty("enable")] public int Ativo { get; set; }
        [JsonProperty("record")] public string Record { get; set; }
    }
}
