// Stand-in for the ControlId REP SDK (Controlid.RepCid), which can't be had here: the members the
// project calls, working on the simulated clock's data file (see RelogioSimulado).
using SdkRelogios;

namespace Controlid
{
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

        public string LastLog() => _log;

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
            cadastroExiste = false;
            var relogio = _ip == null ? null : RelogioSimulado.Abrir(_ip);
            if (relogio == null)
                return false;
            cadastroExiste = relogio.Empregador?.Inscricao == inscricao;
            relogio.Empregador = new EmpregadorRelogio { Inscricao = inscricao, Tipo = tipo, Cei = cei, RazaoSocial = razaoSocial };
            relogio.Local = local;
            relogio.Gravar();
            return true;
        }
    }
}
