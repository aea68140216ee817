// Stand-in for the TopData legacy Inner Rep SDK (Sdk_Inner_Rep.InnerRepSdk), which can't be had
// here: the members the project calls, working on the simulated clock's data file. The employee
// list and the employer are staged and written by EnviaConfiguracoes, whose list replaces the
// clock's whole user list.
using System.Collections.Generic;
using SdkRelogios;

namespace Sdk_Inner_Rep
{
    /// <summary>
    /// Translates the legacy Inner Rep calls into the base-class helpers and keeps the staged
    /// employer, location and daylight-saving period in fields. EnviaConfiguracoes replaces the
    /// clock's users only if LimpaListaEmpregados ran since its last successful send. Where no
    /// employer or location was staged, it keeps the clock's own.
    /// </summary>
    public class InnerRepSdk : InnerSimulado
    {
        public enum ResultadoComunicacaoEnum { Sucesso = 0, SemComunicacao = 1 }
        public enum CadastroEmpregador { Sucesso = 0, DadosInvalidos = 1 }
        public enum ConfigInnerRep { Sucesso = 0, LocalInvalido = 1 }
        public enum InclusaoEmpregado { Sucesso = 0, PisInvalido = 1 }

        private bool _listaDefinida;

        public int DefineParametrosComunicacao(string ip, string senha, int ping) => Definir(ip, senha);
        public int DefinePortaComunicacao(int porta) => Sucesso;

        public int ConfiguraHorarioVeraoSemMinutos(int diaInicio, int mesInicio, int anoInicio, int diaFim, int mesFim, int anoFim)
        {
            Verao = DataVerao(diaInicio, mesInicio, anoInicio) + "-" + DataVerao(diaFim, mesFim, anoFim);
            return EnviarVerao();
        }

        public int LeStatusImpressora1() => LerPapel();
        public int EnviaRelogio() => EnviarHorario();

        public int ConfiguraInnerRep(string local, string senhaMenu, string senhaComunicacao, string senhaBiometria, string teclas)
        {
            if (string.IsNullOrWhiteSpace(local))
                return (int)ConfigInnerRep.LocalInvalido;
            Local = local;
            return Sucesso;
        }

        public int ConfiguraEmpregador(string razaoSocial, string inscricao, string cei, int tipo)
        {
            if (string.IsNullOrWhiteSpace(razaoSocial) || string.IsNullOrWhiteSpace(inscricao))
                return (int)CadastroEmpregador.DadosInvalidos;
            Empregador = new EmpregadorRelogio { RazaoSocial = razaoSocial, Inscricao = inscricao, Cei = cei, Tipo = tipo };
            return Sucesso;
        }

        public void LimpaListaEmpregados()
        {
            Lista.Clear();
            _listaDefinida = true;
        }

        public int IncluiEmpregadoLista(string nome, string pis, string cartao, string nomeExibicao, bool ativo, string senha, bool verificarBiometria)
            => IncluirNaLista(nome, pis, cartao, null, null, nomeExibicao, senha, verificarBiometria);

        public int EnviaConfiguracoes()
        {
            var usuarios = new List<UsuarioRelogio>(Lista);
            var retorno = Alterar(r =>
            {
                r.Empregador = Empregador ?? r.Empregador;
                r.Local = Local ?? r.Local;
                if (_listaDefinida)
                    r.Usuarios = usuarios;
            });
            if (retorno == Sucesso)
                _listaDefinida = false;
            return retorno;
        }

        public int SolicitaListaEmpregados() => SolicitarUsuarios();
        public int LeQuantidadeEmpregados() => QuantidadeUsuarios;
        public int LeDadosEmpregados(int posicao) => LerUsuario(posicao);
        public string LeNome() => Atual.Nome;
        public string LeNomeExibicao() => Atual.NomeExibicao;
        public string LePis() => Atual.Pis;
        public string LeSenha() => Atual.Senha;
        public string LeVerificarBiometria() => Atual.Biometria ? "1" : "0";
        public string LeCartao() => Atual.Cartao;
        public int SolicitaRegistrosNsr(int nsr) => SolicitarRegistros(nsr);
        public int RecebeRegistro() => ReceberProximo();
        public string LeRegistro() => RegistroAtual;
        public void FinalizaLeituraRegistros() => FinalizarRegistros();
        public string LeVersaoFirmware() => Ler(r => r.Firmware);
        public string LeNumeroSerie() => Ler(r => r.NumeroSerie);
    }
}
