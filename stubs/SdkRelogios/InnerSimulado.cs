// Stand-in: common state of the Sdk_Inner_Rep stand-ins (InnerRepPlusSDK, InnerRepPlus_V5,
// InnerRepSdk). Each call works on the simulated clock's data file; see RelogioSimulado.
using System;
using System.Collections.Generic;
using SdkRelogios;

namespace Sdk_Inner_Rep
{
    /// <summary>
    /// Holds the IP and password set by Definir and the lists staged between calls, and reopens the
    /// clock through Relogio on every call. Changes go through Alterar, which saves the clock after
    /// applying them. Reads take two steps: SolicitarUsuarios or SolicitarRegistros keep the
    /// clock's users or records, then LerUsuario or ReceberProximo step through them into Atual or
    /// the current record. ReceberProximo removes each record it hands out. Codes are 0 for success
    /// and 1 for no clock or invalid input.
    /// </summary>
    public abstract class InnerSimulado
    {
        protected const int Sucesso = 0;
        protected const int SemComunicacao = 1;
        protected string Ip;
        protected string SenhaInformada;
        protected readonly List<UsuarioRelogio> Lista = new List<UsuarioRelogio>();
        protected readonly List<string> ListaExclusao = new List<string>();
        protected EmpregadorRelogio Empregador;
        protected string Local;
        protected string Verao;
        private List<UsuarioRelogio> _usuariosLidos = new List<UsuarioRelogio>();
        private List<RegistroRelogio> _registros = new List<RegistroRelogio>();
        protected UsuarioRelogio Atual = new UsuarioRelogio();
        private RegistroRelogio _registroAtual;

        /// <summary>
        /// Opens the clock for one call: null when no clock answers at the IP or the password differs.
        /// </summary>
        protected RelogioSimulado Relogio()
        {
            var relogio = RelogioSimulado.Abrir(Ip);
            if (relogio == null || (!string.IsNullOrEmpty(relogio.Senha) && relogio.Senha != SenhaInformada))
                return null;
            return relogio;
        }

        protected int Alterar(Action<RelogioSimulado> alteracao)
        {
            var relogio = Relogio();
            if (relogio == null)
                return SemComunicacao;
            alteracao(relogio);
            relogio.Gravar();
            return Sucesso;
        }

        protected int Definir(string ip, string senha)
        {
            Ip = ip;
            SenhaInformada = senha;
            return Relogio() == null ? SemComunicacao : Sucesso;
        }

        protected static string DataVerao(int dia, int mes, int ano) => $"{dia:00}/{mes:00}/{ano:00}";

        protected int IncluirNaLista(string nome, string pis, string cartao, string cartaoProx, string teclado, string nomeExibicao, string senha, bool biometria)
        {
            if (RelogioSimulado.Numero(pis) == 0)
                return 1;
            Lista.Add(new UsuarioRelogio { Nome = nome, Pis = pis, Cartao = cartao, CartaoProx = cartaoProx, Teclado = teclado, NomeExibicao = nomeExibicao, Senha = senha, Biometria = biometria });
            return Sucesso;
        }

        protected int EnviarLista()
        {
            var retorno = Alterar(r => r.IncluirUsuarios(Lista));
            if (retorno == Sucesso)
                Lista.Clear();
            return retorno;
        }

        protected int EnviarExclusao()
        {
            var retorno = Alterar(r => r.ExcluirUsuarios(ListaExclusao));
            if (retorno == Sucesso)
                ListaExclusao.Clear();
            return retorno;
        }

        protected int EnviarEmpregadorLocal() => Alterar(r =>
        {
            r.Empregador = Empregador ?? r.Empregador;
            r.Local = Local ?? r.Local;
        });

        protected int EnviarHorario() => Alterar(r => r.DataHora = DateTime.Now);

        protected int EnviarVerao() => Alterar(r => r.HorarioVerao = Verao);

        protected int SolicitarUsuarios()
        {
            var relogio = Relogio();
            if (relogio == null)
                return SemComunicacao;
            _usuariosLidos = relogio.Usuarios;
            return Sucesso;
        }

        protected int QuantidadeUsuarios => _usuariosLidos.Count;

        protected int LerUsuario(int posicao)
        {
            if (posicao < 0 || posicao >= _usuariosLidos.Count)
                return 1;
            Atual = _usuariosLidos[posicao];
            return Sucesso;
        }

        protected int SolicitarRegistros(int nsr)
        {
            var relogio = Relogio();
            if (relogio == null)
                return SemComunicacao;
            _registros = relogio.RegistrosDesde(nsr);
            return Sucesso;
        }

        /// <summary>
        /// 1 when the next record was loaded, 0 when there is none left.
        /// </summary>
        protected int ReceberProximo()
        {
            if (_registros.Count == 0)
                return 0;
            _registroAtual = _registros[0];
            _registros.RemoveAt(0);
            return 1;
        }

        protected string RegistroAtual => _registroAtual?.Afd() ?? string.Empty;

        protected void FinalizarRegistros() => _registros.Clear();

        protected string Ler(Func<RelogioSimulado, string> leitura)
        {
            var relogio = Relogio();
            return relogio == null ? string.Empty : leitura(relogio);
        }

        protected int LerPapel() => Relogio()?.StatusPapel ?? -1;
    }
}
