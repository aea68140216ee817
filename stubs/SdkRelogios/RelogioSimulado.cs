// Stand-in shared by the vendor SDK stand-ins (Sdk_Inner_Rep, Controlid.RepCid): one simulated
// clock per IP, whose memory is the JSON file <RELOGIOS_DIR or ./relogios>/<ip>.json (see README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace SdkRelogios
{
    public class UsuarioRelogio
    {
        public long Id { get; set; }
        public string Nome { get; set; }
        public string NomeExibicao { get; set; }
        public string Pis { get; set; }
        public string Cartao { get; set; }
        public string CartaoProx { get; set; }
        public string Teclado { get; set; }
        public string Senha { get; set; }
        public bool Biometria { get; set; }
    }

    public class RegistroRelogio
    {
        public long Nsr { get; set; }
        public DateTime DataHora { get; set; }
        public string Pis { get; set; }

        /// <summary>
        /// AFD punch record (type 3): NSR(9) 3 ddMMyyyy HHmm PIS/CPF(12).
        /// </summary>
        public string Afd() => $"{Nsr:000000000}3{DataHora:ddMMyyyyHHmm}{Pis.PadLeft(12, '0')}";
    }

    public class EmpregadorRelogio
    {
        public string RazaoSocial { get; set; }
        public string Inscricao { get; set; }
        public string Cei { get; set; }
        public int Tipo { get; set; }
    }

    /// <summary>
    /// The clock's memory as the data file holds it.
    /// </summary>
    public class RelogioSimulado
    {
        public string Usuario { get; set; }
        public string Senha { get; set; }
        public string Cpf { get; set; }
        public DateTime? DataHora { get; set; }
        public string HorarioVerao { get; set; }
        public EmpregadorRelogio Empregador { get; set; }
        public string Local { get; set; }
        public int StatusPapel { get; set; } = 7;
        public string Firmware { get; set; } = "1.0.0";
        public string NumeroSerie { get; set; } = "1";
        public List<UsuarioRelogio> Usuarios { get; set; } = new List<UsuarioRelogio>();
        public List<RegistroRelogio> Registros { get; set; } = new List<RegistroRelogio>();
        public Dictionary<long, string> Imagens { get; set; } = new Dictionary<long, string>();

        [JsonIgnore]
        public string Arquivo { get; private set; }

        public static string Diretorio => Environment.GetEnvironmentVariable("RELOGIOS_DIR") is { Length: > 0 } dir
            ? dir : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "relogios");

        /// <summary>
        /// The clock at this IP, or null when no data file exists (no clock answers there).
        /// </summary>
        public static RelogioSimulado Abrir(string ip) => AbrirArquivo(Path.Combine(Diretorio, (ip ?? "").Trim() + ".json"));

        public static RelogioSimulado AbrirArquivo(string arquivo)
        {
            if (!File.Exists(arquivo))
                return null;
            var relogio = JsonConvert.DeserializeObject<RelogioSimulado>(File.ReadAllText(arquivo)) ?? new RelogioSimulado();
            relogio.Arquivo = arquivo;
            return relogio;
        }

        public void Gravar() => File.WriteAllText(Arquivo, JsonConvert.SerializeObject(this, Formatting.Indented));

        /// <summary>
        /// Adds the users or replaces those with the same PIS/CPF.
        /// </summary>
        public void IncluirUsuarios(IEnumerable<UsuarioRelogio> usuarios)
        {
            foreach (var usuario in usuarios)
            {
                Usuarios.RemoveAll(u => Numero(u.Pis) == Numero(usuario.Pis));
                Usuarios.Add(usuario);
            }
        }

        public void ExcluirUsuarios(IEnumerable<string> pis)
        {
            var numeros = pis.Select(Numero).ToList();
            Usuarios.RemoveAll(u => numeros.Contains(Numero(u.Pis)));
        }

        public List<RegistroRelogio> RegistrosDesde(long nsr) => Registros.Where(r => r.Nsr >= nsr).OrderBy(r => r.Nsr).ToList();

        public long UltimoNsr => Registros.Count == 0 ? 0 : Registros.Max(r => r.Nsr);

        public static long Numero(string texto) => long.TryParse(texto, out var numero) ? numero : 0;
    }
}
