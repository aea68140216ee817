/*
 * Adapts RepHenry to IConexaoRep. Each operation builds a text command with ComandoHenry and sends
 * it through _rep.EnviarComando, which answers with a success flag and the reply data. Punch
 * records and users are read in pages of _tamanhoPagina items; any page shorter than that ends the
 * reading. Inclusions and exclusions each go as one command for the whole group, so every employee
 * in a group gets the same status. Paper status, firmware and serial are not read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalririo.Ponto.Rep.Connection.Helpers.Henry;
using Dalririo.Ponto.Rep.Connection.Rep;
using Dalririo.Ponto.Rep.Domain.Entities;
using Dalririo.Ponto.Rep.Domain.Enum;
using Dalririo.Ponto.Rep.Domain.Interface;

namespace Dalririo.Ponto.Rep.Connection.Connection.Rep
{
    /// <summary>
    /// Henry clocks (Hexa encrypted, Prisma plain) through RepHenry and the ComandoHenry commands.
    /// Records and users are read in pages; their items are separated by ']'.
    /// </summary>
    public class ConexaoHenry : ConexaoBase, IConexaoRep
    {
        /// <summary>
        /// A page of exactly 100 items leads to one more request, which may come back empty.
        /// </summary>
        private const int _tamanhoPagina = 100;
        private readonly RepHenry _rep;
        private readonly ConfiguracaoConexao _configuracao;

        public ConexaoHenry(ConfiguracaoConexao configuracao)
        {
            _configuracao = configuracao;
            _rep = new RepHenry(configuracao);
        }

        public bool ConectarRep() => _rep.ConexaoValida;

        public bool FinalizarConexao() => _rep.DesconectarColetor();

        /// <summary>
        /// The same command builder as AtualizarRelogio, given the daylight-saving period.
        /// </summary>
        public StatusEnvioRep AtualizarHorarioVerao(DateTime dataInicio, DateTime dataFim) => Enviar(ComandoHenry.DataHora(dataInicio, dataFim));

        public StatusEnvioRep AtualizarRelogio(ConfiguracaoConexao configuracao) => Enviar(ComandoHenry.DataHora());

        /// <summary>
        /// Reading starts at nsr; LerRegistrosAfd then drops anything below it and computes the
        /// next NSR.
        /// </summary>
        public (List<Marcacao>, long) ColetarMarcacoes(long nsr, ConfiguracaoConexao configuracao)
            => LerRegistrosAfd(LerRegistros(ComandoHenry.RetornoRegistro(nsr, _tamanhoPagina), nsr), nsr, DateTime.MinValue, configuracao);

        /// <summary>
        /// The first page is asked by date and the following pages by NSR. With the NSR floor at 1,
        /// nothing is dropped by number, and LerRegistrosAfd keeps only records on or after
        /// dataInicio.
        /// </summary>
        public (List<Marcacao>, long) ColetarMarcacoes(DateTime dataInicio, ConfiguracaoConexao configuracao)
            => LerRegistrosAfd(LerRegistros(ComandoHenry.RetornoRegistro(dataInicio, _tamanhoPagina), 1), 1, dataInicio, configuracao);

        public StatusEnvioRep EnviarEmpresa(Empresa empresa)
            => Enviar(ComandoHenry.Empresa((int)empresa.TipoInscricao, NumeroInscricao(empresa), string.Empty, empresa.RazaoSocial, empresa.Local));

        public List<Funcionario> SincronizarFuncionarios(List<Funcionario> funcionarios, ConfiguracaoConexao configuracao)
        {
            // No command is sent when there are no inclusions, so their status is untouched.
            var inclusoes = funcionarios.Where(f => f.Tipo == 'I').ToList();
            if (inclusoes.Count > 0)
            {
                var status = Enviar(ComandoHenry.FuncionarioInclusao(inclusoes));
                // One reply decides the status of every employee in the batch.
                inclusoes.ForEach(f => f.StatusEnvio = status);
            }

            var exclusoes = funcionarios.Where(f => f.Tipo == 'E').ToList();
            // Exclusions are sent only when configured and non-empty; otherwise they keep their
            // previous status.
            if (_configuracao.Envios.ExcluiFuncionario && exclusoes.Count > 0)
            {
                var status = Enviar(ComandoHenry.FuncionarioExclusao(exclusoes));
                exclusoes.ForEach(f => f.StatusEnvio = status);
            }

            return funcionarios;
        }

        public List<Funcionario> RetornarFuncionarios()
        {
            var funcionarios = new List<Funcionario>();
            while (true)
            {
                // The offset is the number of users already read, so after one full page of 100
                // the next request starts at 100.
                var (sucesso, dados) = _rep.EnviarComando(ComandoHenry.RetornoFuncionario(funcionarios.Count, _tamanhoPagina));
                // A failed request counts as an empty page, which ends the loop with the users
                // read so far.
                var pagina = sucesso ? Itens(dados) : new string[0];
                // Items are split on '[' into PIS, name and badge; a badge that is not numeric
                // becomes 0.
                funcionarios.AddRange(pagina.Select(u => u.Split('[')).Select(u => new Funcionario { Pis = long.Parse(u[0]), Nome = u[1], Cracha = long.TryParse(u[2], out var cracha) ? cracha : 0 }));
                if (pagina.Length < _tamanhoPagina)
                    return funcionarios;
            }
        }

        /// <summary>
        /// Henry has no command for these.
        /// </summary>
        public StatusPapelBobina RetornarStatusPapel() => StatusPapelBobina.NaoContemStatus;

        public string RetornarVersaoFirmware() => string.Empty;

        public string RetornarNumeroSerie() => string.Empty;

        /// <summary>
        /// Only the success flag matters; the reply data is discarded.
        /// </summary>
        private StatusEnvioRep Enviar(string comando) => _rep.EnviarComando(comando).Item1 ? StatusEnvioRep.Enviado : StatusEnvioRep.Falha;

        /// <summary>
        /// Null data gives no items. Removing empty entries keeps a trailing ']' from adding a
        /// blank item.
        /// </summary>
        private static string[] Itens(string dados) => (dados ?? string.Empty).Split(new[] { ']' }, StringSplitOptions.RemoveEmptyEntries);

        /// <summary>
        /// The first page comes from the command given; while pages come full, the next is asked
        /// from the NSR after the last record read.
        /// </summary>
        private List<string> LerRegistros(string comando, long nsr)
        {
            var linhas = new List<string>();
            while (true)
            {
                // A failed request ends reading with the lines gathered so far.
                var (sucesso, dados) = _rep.EnviarComando(comando);
                var pagina = sucesso ? Itens(dados) : new string[0];
                linhas.AddRange(pagina);
                if (pagina.Length < _tamanhoPagina)
                    return linhas;
                // The next page starts after the last item's NSR, taken from its first nine
                // characters: a last item beginning "000000250" asks from 251.
                nsr = long.Parse(pagina.Last().Substring(0, 9)) + 1;
                comando = ComandoHenry.RetornoRegistro(nsr, _tamanhoPagina);
            }
        }
    }
}
