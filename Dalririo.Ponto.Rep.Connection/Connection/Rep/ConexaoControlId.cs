/*
 * Adapts RepControlId to IConexaoRep. The wrapper is built in the constructor, and most operations
 * reach the SDK through the Sdk property. Boolean SDK results become Enviado or Falha through
 * Status. Punch collection fetches the AFD text from the SDK, splits it into lines and hands them
 * to LerRegistrosAfd in ConexaoBase, which filters the records and computes the next NSR.
 * EnviarEmpresa goes through _rep.Metodos instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalririo.Ponto.Rep.Connection.Rep;
using Dalririo.Ponto.Rep.Domain.Entities;
using Dalririo.Ponto.Rep.Domain.Enum;
using Dalririo.Ponto.Rep.Domain.Interface;
using Dalririo.Ponto.Rep.Infra;

namespace Dalririo.Ponto.Rep.Connection.Connection.Rep
{
    /// <summary>
    /// ControlId clocks (iDClass authenticated, iDX plain) through RepControlId and the RepCid SDK.
    /// </summary>
    public class ConexaoControlId : ConexaoBase, IConexaoRep
    {
        private readonly RepControlId _rep;
        private readonly ConfiguracaoConexao _configuracao;

        public ConexaoControlId(ConfiguracaoConexao configuracao)
        {
            _configuracao = configuracao;
            _rep = new RepControlId(configuracao);
        }

        /// <summary>
        /// When _rep.Sdk is null, every member that uses Sdk throws InvalidOperationException
        /// rather than returning Falha or an empty result.
        /// </summary>
        private Controlid.RepCid Sdk => _rep.Sdk ?? throw new InvalidOperationException("Relógio não conectado");

        public bool ConectarRep() => _rep.ConexaoValida;

        public bool FinalizarConexao() => _rep.DesconectarColetor();

        /// <summary>
        /// The SDK has no daylight-saving call.
        /// </summary>
        public StatusEnvioRep AtualizarHorarioVerao(DateTime dataInicio, DateTime dataFim) => StatusEnvioRep.NaoEnviado;

        /// <summary>
        /// Sends the local machine's current time; the configuracao argument is not used.
        /// </summary>
        public StatusEnvioRep AtualizarRelogio(ConfiguracaoConexao configuracao) => Status(Sdk.GravarDataHora(DateTime.Now));

        /// <summary>
        /// The AFD is asked from nsr, and LerRegistrosAfd again drops records below it;
        /// DateTime.MinValue disables the date filter.
        /// </summary>
        public (List<Marcacao>, long) ColetarMarcacoes(long nsr, ConfiguracaoConexao configuracao)
            => LerRegistrosAfd(LerAfd(nsr), nsr, DateTime.MinValue, configuracao);

        /// <summary>
        /// Reads the whole AFD from NSR 1 and filters by date afterwards. The next NSR still comes
        /// from every record read: with records 1 to 50, of which the last 20 are on or after
        /// dataInicio, the result is 20 marks and NSR 51.
        /// </summary>
        public (List<Marcacao>, long) ColetarMarcacoes(DateTime dataInicio, ConfiguracaoConexao configuracao)
            => LerRegistrosAfd(LerAfd(1), 1, dataInicio, configuracao);

        public StatusEnvioRep EnviarEmpresa(Empresa empresa)
        {
            // Zero-padded registration; for a CPF, 1234567890 becomes "01234567890".
            var numeroInscricao = NumeroInscricao(empresa);
            var (sucesso, cadastroExiste) = _rep.Metodos.EnviarEmpregador(numeroInscricao, (int)empresa.TipoInscricao, string.Empty, empresa.RazaoSocial, empresa.Local);
            // cadastroExiste only changes the log text; the status depends on sucesso alone.
            LogEventos.GravarLog("Empregador enviado: ", sucesso, cadastroExiste ? " (já cadastrado)" : string.Empty, " ", _rep.UltimoLog);
            return Status(sucesso);
        }

        public List<Funcionario> SincronizarFuncionarios(List<Funcionario> funcionarios, ConfiguracaoConexao configuracao)
        {
            // Each inclusion is written with its PIS as text and gets its own status.
            foreach (var funcionario in funcionarios.Where(f => f.Tipo == 'I'))
                funcionario.StatusEnvio = Status(Sdk.GravarUsuario(funcionario.Pis.ToString(), funcionario.Nome, funcionario.CodigoRelogio, funcionario.SenhaRelogio));

            // Deletions run only when ExcluiFuncionario is set; otherwise Tipo 'E' employees keep
            // whatever StatusEnvio they had, as do employees of any other Tipo.
            if (_configuracao.Envios.ExcluiFuncionario)
                foreach (var funcionario in funcionarios.Where(f => f.Tipo == 'E'))
                    funcionario.StatusEnvio = Status(Sdk.RemoverUsuario(funcionario.Pis.ToString()));

            // The same list instance comes back, changed in place.
            return funcionarios;
        }

        public List<Funcionario> RetornarFuncionarios()
        {
            // The SDK call's return value is ignored; usuarios is used as the out parameter leaves
            // it.
            Sdk.CarregarUsuarios(out var usuarios);
            // A PIS that does not parse becomes 0.
            return usuarios.Select(u => new Funcionario { Pis = long.TryParse(u.Pis, out var pis) ? pis : 0, Nome = u.Nome, Cracha = u.Matricula }).ToList();
        }

        /// <summary>
        /// The SDK's code follows StatusPapelBobina from Alto (0) to SemPapel (4).
        /// </summary>
        public StatusPapelBobina RetornarStatusPapel()
            => Sdk.LerStatusPapel(out var status) && status >= 0 && status <= (int)StatusPapelBobina.SemPapel ? (StatusPapelBobina)status : StatusPapelBobina.SemStatus;

        public string RetornarVersaoFirmware() => Sdk.LerFirmware();

        public string RetornarNumeroSerie() => Sdk.LerNumeroSerie();

        private static StatusEnvioRep Status(bool sucesso) => sucesso ? StatusEnvioRep.Enviado : StatusEnvioRep.Falha;

        /// <summary>
        /// A failed BuscarAFD gives no lines, so LerRegistrosAfd returns no marks and the NSR
        /// asked. Splitting on both CR and LF with empty entries removed turns CRLF endings into
        /// single lines.
        /// </summary>
        private IEnumerable<string> LerAfd(long nsr)
            => Sdk.BuscarAFD(nsr, out var afd) ? afd.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries) : new string[0];
    }
}
