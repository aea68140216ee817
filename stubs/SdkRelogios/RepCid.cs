// Stand-in for the ControlId REP SDK (Controlid.RepCid), which can't be had here: the members the
// project calls, working on the simulated clock's data file (see RelogioSimulado).
using System.Linq;
using SdkRelogios;

namespace Controlid
{
    /// <summary>
    /// Checks the clock file's credentials once in Abrir and remembers the IP; later calls reopen
    /// the file for that IP, and while unconnected they give false, empty strings or -1. Conectar
    /// checks only the password, while iDClass_Conectar also checks the user, and a clock with no
    /// password matches only "0". LastLog returns the message of the latest connect attempt.
    /// </summary>
    public class RepCid
    {
        public enum ErrosRep { OK, ErroConexao, ErroAutenticacao, ErroNaoOcioso, ErroOutro }

        private string _ip;
        private string _log = string.Empty;

        public ErrosRep Conectar(string ip, int porta, uint senha) => Abrir(ip, null, senha.ToString());

        public ErrosRep iDClass_Conectar(string ip, string usuario, string senha, int porta) => Abrir(ip, usuario, senha);

        public void iDClass_ConfigurePort(int porta)
        {
        }

        public bool GravarEmpregador(string inscricao, int tipo, string cei, string razaoSocial, string local, out bool cadastroExiste)
            => Gravar(inscricao, tipo, cei, razaoSocial, local, out cadastroExiste);

        public bool iDClass_GravarEmpregador(string inscricao, int tipo, string cei, string razaoSocial, string local, string cpf, out bool cadastroExiste)
            => Gravar(inscricao, tipo, cei, razaoSocial, local, out cadastroExiste);

        public bool GravarDataHora(System.DateTime dataHora) => Alterar(r => r.DataHora = dataHora);

        /// <summary>
        /// Adds the user or replaces the one with the same PIS/CPF.
        /// </summary>
        public bool GravarUsuario(string pis, string nome, long matricula, string senha)
            => Alterar(r => r.IncluirUsuarios(new[] { new UsuarioRelogio { Pis = pis, Nome = nome, Cartao = matricula.ToString(), Senha = senha } }));

        public bool RemoverUsuario(string pis) => Alterar(r => r.ExcluirUsuarios(new[] { pis }));

        public bool CarregarUsuarios(out Usuario[] usuarios)
        {
            var relogio = Relogio();
            usuarios = relogio?.Usuarios.Select(u => new Usuario { Pis = u.Pis, Nome = u.Nome, Matricula = RelogioSimulado.Numero(u.Cartao) }).ToArray() ?? new Usuario[0];
            return relogio != null;
        }

        /// <summary>
        /// The AFD punch records from the NSR asked, one per line.
        /// </summary>
        public bool BuscarAFD(long nsr, out string afd)
        {
            var relogio = Relogio();
            afd = relogio == null ? string.Empty : string.Join("\r\n", relogio.RegistrosDesde(nsr).Select(r => r.Afd()));
            return relogio != null;
        }

        public bool LerStatusPapel(out int status)
        {
            var relogio = Relogio();
            status = relogio?.StatusPapel ?? -1;
            return relogio != null;
        }

        public string LerFirmware() => Relogio()?.Firmware ?? string.Empty;

        public string LerNumeroSerie() => Relogio()?.NumeroSerie ?? string.Empty;

        public string LastLog() => _log;

        public class Usuario
        {
            public string Pis { get; set; }
            public string Nome { get; set; }
            public long Matricula { get; set; }
        }

        /// <summary>
        /// The connected clock, or null when not connected.
        /// </summary>
        private RelogioSimulado Relogio() => _ip == null ? null : RelogioSimulado.Abrir(_ip);

        private bool Alterar(System.Action<RelogioSimulado> alteracao)
        {
            var relogio = Relogio();
            if (relogio == null)
                return false;
            alteracao(relogio);
            relogio.Gravar();
            return true;
        }

        public void Desconectar() => _ip = null;

        private ErrosRep Abrir(string ip, string usuario, string senha)
        {
            var relogio = RelogioSimulado.Abrir(ip);
            if (relogio == null)
            {
                _log = "Sem resposta de " + ip;
                return ErrosRep.ErroConexao;
            }
            if ((usuario != null && (relogio.Usuario ?? "") != usuario) || (relogio.Senha ?? "0") != senha)
            {
                _log = "Credenciais recusadas";
                return ErrosRep.ErroAutenticacao;
            }
            _ip = ip;
            _log = "Conectado";
            return ErrosRep.OK;
        }

        private bool Gravar(string inscricao, int tipo, string cei, string razaoSocial, string local, out bool cadastroExiste)
        {
            var existe = false;
            var gravado = Alterar(r =>
            {
                existe = r.Empregador?.Inscricao == inscricao;
                r.Empregador = new EmpregadorRelogio { Inscricao = inscricao, Tipo = tipo, Cei = cei, RazaoSocial = razaoSocial };
                r.Local = local;
            });
            cadastroExiste = existe;
            return gravado;
        }
    }
}
