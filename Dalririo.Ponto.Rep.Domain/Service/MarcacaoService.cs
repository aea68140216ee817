/*
 * Collects punches from a clock, stores them, advances the clock's NSR in its configuration, and
 * finally integrates the stored punches. Most models are read by NSR in a loop that stops when the
 * device reports no newer NSR. The TopData InnerFace is read by date, starting one day before the
 * last stored punch, and its NSR is taken from the highest NSR stored. Both paths log progress and
 * save a status record, and they persist the configuration after saving punches. On an exception
 * inside the collection they log it, record an error status and return false.
 */
using Dalririo.Ponto.Rep.Domain.DTO;
using Dalririo.Ponto.Rep.Domain.Entities;
using Dalririo.Ponto.Rep.Domain.Enum;
using Dalririo.Ponto.Rep.Domain.Interface;
using Dalririo.Ponto.Rep.Domain.Interface.IRepository;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Dalririo.Ponto.Rep.Domain.Service
{
    public class MarcacaoService : BaseService<Marcacao>
    {
        private readonly IEstabelecimentoRepRepository _estabelecimentoRepRepository;
        private readonly IFuncionarioRepository _funcionarioRepository;
        private readonly IConfiguracaoConexaoRepository _configuracaoConexaoRepository;
        private IMarcacaoRepository _repository;
        private readonly LogService _logService;
        private readonly StatusService _statusService;
        private readonly IEquipamentoRepository _equipamentoRepository;

        /// <summary>
        /// Builds its own LogService and StatusService, and both share the configuration repository
        /// passed in.
        /// </summary>
        public MarcacaoService(IMarcacaoRepository repositorio, IConfiguracaoConexaoRepository configuracaoConexaoRepositorio, ILogRepository logRepository, IStatusRepository statusRepository, IEstabelecimentoRepRepository estabelecimentoRepRepository, IFuncionarioRepository funcionarioRepository, IEquipamentoRepository equipamentoRepository
           ) : base(repositorio)
        {
            this._repository = repositorio;
            this._configuracaoConexaoRepository = configuracaoConexaoRepositorio;
            this._logService = new LogService(logRepository, configuracaoConexaoRepositorio);
            this._statusService = new StatusService(statusRepository, configuracaoConexaoRepositorio);
            this._estabelecimentoRepRepository = estabelecimentoRepRepository;
            this._funcionarioRepository = funcionarioRepository;
            this._equipamentoRepository = equipamentoRepository;
        }

        /// <summary>
        /// Replaces the punch repository used by every later collection. The instance given to the
        /// base constructor is not changed here.
        /// </summary>
        public void AtualizarRepositorio(IMarcacaoRepository novoRepositorio)
        {
            this._repository = novoRepositorio;
        }

        public async Task<bool> ColetarMarcacoes(IConexaoRep conexao, ConfiguracaoConexao configuracao)
        {
            // The model check runs before the try block, so a null Fabricante or Modelo throws to
            // the caller instead of being logged.
            if (this.IsTopDataInnerFace(configuracao))
            {
                return await this.ColetarMarcacoesInnerFaceAsync(conexao, configuracao);
            }

            await _logService.Salvar("Coletando marcações", configuracao, true);
            try
            {
                var nsrOriginal = configuracao.Nsr;
                var nsr = configuracao.Nsr;
                // An NSR of 0 or below is raised to 1 as the first one requested. nsrOriginal
                // keeps the raw starting value for the logged counts.
                if (nsr < 1) nsr = 1;
                while (true)
                {

                    await _logService.Salvar("Buscando NSR ", configuracao, true);
                    var (marcacoes, nsrAtual) = conexao.ColetarMarcacoes(nsr, configuracao);


                    await _logService.Salvar(marcacoes.Count + " marcações retornadas do relógio", configuracao, true);


                    // This is assigned before the progress test. On the final pass, the in-memory
                    // configuration therefore already holds the device's value, even though that
                    // pass does not persist it.
                    configuracao.Nsr = nsrAtual;

                    // The loop ends once the device reports a next NSR no greater than the one
                    // just requested. Example: starting at 100, the device returns 20 punches and
                    // 120, so they are saved and the next request starts at 120; if that request
                    // returns 120 again, the loop stops.
                    if (configuracao.Nsr <= nsr && !this.IsTopDataInnerFace(configuracao))
                    {
                        break;
                    }

                    nsr = configuracao.Nsr;
                    if (marcacoes.Count > 0)
                    {
                        // Punches are saved before the configuration. If saving fails, the stored
                        // NSR still points at the last saved batch, and the next run requests
                        // again from there.
                        await _repository.SalvarMarcacoes(marcacoes, configuracao);
                        // The count is the NSR distance from the start of this call, so it covers
                        // every pass so far, not just this batch.
                        await _logService.Salvar("Gravadas " + ((nsr - nsrOriginal)) + " marcações", configuracao, true);
                    }

                    await _logService.Salvar("Último NSR: " + configuracao.Nsr, configuracao, true);
                    await _configuracaoConexaoRepository.Salvar(configuracao);
                    await _statusService.Salvar(configuracao, (int)TipoAcaoRep.ColetaMarcacao, (int)StatusAcaoRep.Finalizado, "Gravadas " + ((nsr - nsrOriginal)) + " marcações");

                }

                // Reached only after the loop ends. An exception skips integration, and the catch
                // returns false.
                return await _repository.IntegrarMarcacoes();
            }
            catch (Exception ex)
            {
                await _logService.Salvar(ex + string.Format("Não foi possível coletar as marcações do REP: {0} - {1}.", configuracao.Codigo, configuracao.Conexao), configuracao, true);
                await _statusService.Salvar(configuracao, (int)TipoAcaoRep.ColetaMarcacao, (int)StatusAcaoRep.Erro, "Erro ao coletar marcações");
                return false;
            }
        }

        private bool IsTopDataInnerFace(ConfiguracaoConexao configuracao)
        {
            // Compares names without regard to case but without trimming, so " InnerFace" does not
            // match, unlike the trimmed parse in ConfiguracaoRelogio.
            return configuracao.Relogio.Fabricante.ToLower() == FabricanteRelogio.TopData.ToString().ToLower() &&
                   configuracao.Relogio.Modelo.ToLower() == Domain.Enum.Topdata.InnerFace.ToString().ToLower();
        }

        private async Task<bool> ColetarMarcacoesInnerFaceAsync(IConexaoRep conexao, ConfiguracaoConexao configuracao)
        {
            await _logService.Salvar("Coletando marcações", configuracao, true);
            try
            {
                // nsrRelogio keeps the starting NSR, so the logged count is the rise in stored
                // NSR.
                var nsrRelogio = configuracao.Nsr;
                var nsr = configuracao.Nsr;
                if (nsr < 1) nsr = 1;


                await _logService.Salvar("Buscando NSR ", configuracao, true);

                List<Marcacao> marcacoes;
                long nsrAtual;

                // A start NSR of 0 or 1 means nothing was collected before, so everything from
                // DateTime.MinValue is requested.
                if (nsr == 1)
                {
                    // Coleta inicial pega tudo.
                    (marcacoes, nsrAtual) = conexao.ColetarMarcacoes(DateTime.MinValue, configuracao);
                }
                else
                {
                    // Coleta incremental com 1 dia de sobreposição
                    try
                    {
                        // The stored punch with the current NSR gives the day to restart from.
                        // Stepping back one day requests that day and the day before again; for
                        // example, a last punch on day 15 restarts at day 14. A missing punch
                        // (null), an unparsable date or a device error all fall back to a full
                        // read. An error in that fallback read reaches the outer catch.
                        var marcacao = await _repository.BuscarPorNsrAsync(configuracao.Codigo, nsr);
                        var data = DateTime.ParseExact(marcacao.DataBatida.ToString(), "yyyyMMdd", CultureInfo.InvariantCulture);
                        (marcacoes, nsrAtual) = conexao.ColetarMarcacoes(data.AddDays(-1), configuracao);
                    }
                    catch
                    {
                        // Fallback: coleta tudo se a busca falhar
                        (marcacoes, nsrAtual) = conexao.ColetarMarcacoes(DateTime.MinValue, configuracao);
                    }
                }


                // When nothing is returned, integration still runs, but the configuration and
                // status are not saved.
                if (marcacoes == null || marcacoes.Count < 1)
                {
                    return await _repository.IntegrarMarcacoes();
                }
                foreach (var m in marcacoes)
                {
                    // Stamps each punch with this clock's code before saving.
                    m.Coletor = configuracao.Codigo;
                }
                await _logService.Salvar(marcacoes.Count + " marcações retornadas do relógio", configuracao, true);


                // For InnerFace, the device's next NSR is not applied and the early return below
                // does not fire. Instead, the NSR is raised from the stored punches after saving.
                if (!this.IsTopDataInnerFace(configuracao))
                {
                    configuracao.Nsr = nsrAtual;
                }


                if (configuracao.Nsr <= nsr && !this.IsTopDataInnerFace(configuracao))
                {
                    return await _repository.IntegrarMarcacoes();
                }

                nsr = configuracao.Nsr;
                if (marcacoes.Count > 0)
                {
                    // Sorting by date and time saves the punches in chronological order. Punches
                    // with no valid date and time sort first.
                    await _repository.SalvarMarcacoes(marcacoes.OrderBy(x=>x.DataHoraBatida).ToList(), configuracao);


                    // Busca a última marcação gravada do coletor pelo NSR máximo
                    var ultimaMarcacaoGravada = await _repository.BuscarUltimaMarcacaoDoColetorAsync(configuracao.Codigo);
                    // Only a higher stored NSR is adopted, so the configured NSR never goes
                    // backwards. Example: configured 500 and highest stored 530 make Nsr 530, and
                    // 30 is logged.
                    if (ultimaMarcacaoGravada != null && ultimaMarcacaoGravada.Nsr > configuracao.Nsr)
                    {
                        await _logService.Salvar(
                            $"[InnerFace] Última marcação gravada => " +
                            $"NSR: {ultimaMarcacaoGravada.Nsr} | Data: {ultimaMarcacaoGravada.DataBatida} | " +
                            $"Hora: {ultimaMarcacaoGravada.HoraBatida} | Matrícula: {ultimaMarcacaoGravada.Funcionario} | " +
                            $"Empresa: {ultimaMarcacaoGravada.Empresa} | Filial: {ultimaMarcacaoGravada.Filial}", configuracao, true);

                        configuracao.Nsr = ultimaMarcacaoGravada.Nsr;
                    }

                    await _logService.Salvar("Gravadas " + ((configuracao.Nsr - nsrRelogio)) + " marcações", configuracao, true);

                    // Persisted only when punches were saved, and only after the NSR adjustment
                    // above.
                    await _configuracaoConexaoRepository.Salvar(configuracao);
                    await _statusService.Salvar(configuracao, (int)TipoAcaoRep.ColetaMarcacao, (int)StatusAcaoRep.Finalizado, "Gravadas " + ((configuracao.Nsr - nsrRelogio)) + " marcações");
                }

                return await _repository.IntegrarMarcacoes();
            }
            catch (Exception ex)
            {
                await _logService.Salvar(ex + string.Format("Não foi possível coletar as marcações do REP: {0} - {1}.", configuracao.Codigo, configuracao.Conexao), configuracao, true);
                await _statusService.Salvar(configuracao, (int)TipoAcaoRep.ColetaMarcacao, (int)StatusAcaoRep.Erro, "Erro ao coletar marcações");
                return false;
            }
        }
    }
}
