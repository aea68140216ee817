/*
 * Adapts RepInner to IConexaoRep. Operations that talk to the clock first call
 * _rep.VerificarConexao with a text naming the task, and only then use the SDK calls in
 * _rep.Metodos. A failed check gives Falha, SemStatus, an empty string or an empty list. The
 * company and employee results are also stored on _rep. Punches are read by requesting from an
 * NSR, receiving until the SDK stops reporting 1, and finishing the reading. The lines then pass
 * through LerRegistrosAfd.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalririo.Ponto.Rep.Connection.Rep;
using Dalririo.Ponto.Rep.Domain.Entities;
using Dalririo.Ponto.Rep.Domain.Enum;
using Dalririo.Ponto.Rep.Domain.Interface;

namespace Dalririo.Ponto.Rep.Connection.Connection.Rep
{
    /// <summary>
    /// TopData Inner clocks (plus, v5 and legacy SDKs) through RepInner and its Metodos.
    /// </summary>
    public class ConexaoInner : ConexaoBase, IConexaoRep
    {
        private readonly RepInner _rep;

        public ConexaoInner(ConfiguracaoConexao configuracao)
        {
            _rep = new RepInner(configuracao);
        }

        public bool ConectarRep() => _rep.ConexaoValida;

        public bool FinalizarConexao() => _rep.Desconectar();

        /// <summary>
        /// Because of short-circuiting, the SDK is not called when the check fails.
        /// </summary>
        public StatusEnvioRep AtualizarHorarioVerao(DateTime dataInicio, DateTime dataFim)
            => _rep.VerificarConexao("enviar o horário de verão") && _rep.Metodos.EnviarHorarioVerao(dataInicio, dataFim) ? StatusEnvioRep.Enviado : StatusEnvioRep.Falha;

        /// <summary>
        /// EnviarRelogio is treated as successful only when it returns 0.
        /// </summary>
        public StatusEnvioRep AtualizarRelogio(ConfiguracaoConexao configuracao)
            => _rep.VerificarConexao("enviar data e hora") && _rep.Metodos.EnviarRelogio() == 0 ? StatusEnvioRep.Enviado : StatusEnvioRep.Falha;

        /// <summary>
        /// Reading starts at nsr, and LerRegistrosAfd drops records below it.
        /// </summary>
        public (List<Marcacao>, long) ColetarMarcacoes(long nsr, ConfiguracaoConexao configuracao)
            => LerRegistrosAfd(LerRegistros(nsr), nsr, DateTime.MinValue, configuracao);

        /// <summary>
        /// The SDKs read by NSR only: every record is read and those before the date are left out.
        /// </summary>
        public (List<Marcacao>, long) ColetarMarcacoes(DateTime dataInicio, ConfiguracaoConexao configuracao)
            => LerRegistrosAfd(LerRegistros(1), 1, dataInicio, configuracao);

        public StatusEnvioRep EnviarEmpresa(Empresa empresa)
        {
            var numeroInscricao = NumeroInscricao(empresa);
            // The result is kept in _rep.EmpresaEnviada as well as returned.
            _rep.EmpresaEnviada = _rep.VerificarConexao("enviar a empresa") && _rep.Metodos.EnviarEmpresa(empresa, numeroInscricao, (int)empresa.TipoInscricao);
            return _rep.EmpresaEnviada ? StatusEnvioRep.Enviado : StatusEnvioRep.Falha;
        }

        /// <summary>
        /// Reads the clock's list, then sends; each employee comes back with its StatusEnvio.
        /// </summary>
        public List<Funcionario> SincronizarFuncionarios(List<Funcionario> funcionarios, ConfiguracaoConexao configuracao)
        {
            // When the check fails, every employee, of any Tipo, is marked Falha and nothing is
            // sent.
            if (!_rep.VerificarConexao("enviar funcionários"))
            {
                funcionarios.ForEach(f => f.StatusEnvio = StatusEnvioRep.Falha);
                return funcionarios;
            }

            // EnviarFuncionarios gets both the desired list and the clock's current list, read
            // just before. Its result is stored in _rep.FuncionariosEnviados, and the same list
            // instance is returned.
            _rep.FuncionariosEnviados = _rep.Metodos.EnviarFuncionarios(funcionarios, LerFuncionariosRep());
            return funcionarios;
        }

        public List<Funcionario> RetornarFuncionarios()
            => _rep.VerificarConexao("ler funcionários") ? LerFuncionariosRep().Select(f => f.ToFuncionario()).ToList() : new List<Funcionario>();

        public StatusPapelBobina RetornarStatusPapel()
            => _rep.VerificarConexao("ler o status do papel") ? _rep.Metodos.LerStatusPapel() : StatusPapelBobina.SemStatus;

        public string RetornarVersaoFirmware() => _rep.VerificarConexao("ler o firmware") ? _rep.Metodos.RetornarVersaoFirmware() : string.Empty;

        public string RetornarNumeroSerie() => _rep.VerificarConexao("ler o número de série") ? _rep.Metodos.RetornarNumeroSerie() : string.Empty;

        private List<RepInner.FuncionarioRep> LerFuncionariosRep()
        {
            var funcionariosRep = new List<RepInner.FuncionarioRep>();
            // Any result other than 0 means the list request failed, so an empty list is returned.
            if (_rep.Metodos.SolicitarListaEmpregados() != 0)
                return funcionariosRep;
            // Positions run from 0 to quantidade - 1; a count of zero or less gives an empty list.
            var quantidade = _rep.Metodos.LerQuantidadeEmpregados();
            for (var posicao = 0; posicao < quantidade; posicao++)
                funcionariosRep.Add(_rep.Metodos.RetornarFuncionario(posicao));
            return funcionariosRep;
        }

        private List<string> LerRegistros(long nsr)
        {
            var linhas = new List<string>();
            // On a failed check or a request result other than 0, no lines are returned, so the
            // caller's next NSR stays the one asked.
            if (!_rep.VerificarConexao("coletar marcações") || _rep.Metodos.SolicitarMarcacao((int)nsr) != 0)
                return linhas;
            // Each 1 from ReceberMarcacao means one more record to read; any other value ends the
            // loop.
            while (_rep.Metodos.ReceberMarcacao() == 1)
                linhas.Add(_rep.Metodos.LerMarcacao());
            // Reached only after a successful request, so the reading is closed only when it was
            // opened.
            _rep.Metodos.FinalizarLeitura();
            return linhas;
        }
    }
}
