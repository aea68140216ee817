/*
 * Stores time-clock punches collected from a clock connection in the database through NHibernate,
 * and reads them back by collector. SalvarMarcacoes matches each punch to an employee record and
 * passes it to Salvar, which rejects duplicates and writes the row. For TopData InnerFace clocks,
 * Salvar numbers the punch through GerarNSR, which reads a per-clock NSR counter with
 * GerarNSRInterno and stores the new value with Adicionar. Each database step opens its own
 * session, so the counter update commits separately from the punch insert. IntegrarMarcacoes is
 * independent of the saving path and calls a native library under a static lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalririo.Ponto.Rep.Domain.Entities;
using Dalririo.Ponto.Rep.Domain.Enum;
using Dalririo.Ponto.Rep.Domain.Interface.IRepository;
using Dalririo.Ponto.Rep.Domain.Interface.IService;
using Dalririo.Ponto.Rep.Infra;
using Dalririo.Ponto.Rep.Repository.Enum;
using Dalririo.Ponto.Rep.Repository.Helpers;
using System.Runtime.InteropServices;
using NHibernate.Linq;

namespace Dalririo.Ponto.Rep.Repository.Repositories
{
    public sealed class MarcacaoRepository : BaseRepository<Domain.Entities.Marcacao>, IMarcacaoRepository
    {
        /// <summary>
        /// Static, so the lock in IntegrarMarcacoes serialises native calls across every repository
        /// instance, not just this one.
        /// </summary>
        private static readonly object objColeta = new object();
        /// <summary>
        /// Reset to zero and then counted up by SalvarMarcacoes, once for each punch that Salvar
        /// reports as stored.
        /// </summary>
        public int UltimasInseridas { get; set; }
        /// <summary>
        /// Holds the NSR of the last punch stored, in group-then-item order, so it is not
        /// necessarily the highest NSR in the batch.
        /// </summary>
        public long? UltimoNsrInserido { get; set; }
        private readonly ILogService _logService;

        public MarcacaoRepository(ILogService logService)
        {
            _logService = logService;
        }
        /// <summary>
        /// Returns true only when a new row was committed. Duplicates are logged and skipped rather
        /// than thrown, so the caller can keep going through the batch.
        /// </summary>
        private async Task<bool> Salvar(Domain.Entities.Marcacao marcacao, ConfiguracaoConexao configuracao)
        {
            try
            {
                var isTopDataInnerFace = IsTopDataInnerFace(configuracao);
                using (var nSession = ConexaoNHibernate.OpenSession(false))
                {
                    // Clocks other than InnerFace arrive with their own NSR, so that NSR is
                    // checked here before anything else. InnerFace punches have no NSR yet at this
                    // point.
                    if (!isTopDataInnerFace)
                    {
                        var marcacaoExiste = nSession.QueryOver<Entities.Marcacao>()
                            .Where(m => m.Nsr == marcacao.Nsr)
                            .And(m => m.NumeroFabricacaoRelogio == marcacao.NumeroFabricacaoRelogio)
                            .And(m => m.ColetorId == marcacao.Coletor)
                            .List().FirstOrDefault();

                        if (marcacaoExiste != null)
                        {
                            await _logService.Salvar($"Validação NSR - Marcação já existe:  Data e Hora {marcacao.DataHoraBatida.Value} NSR {marcacao.Nsr}", configuracao, true);
                            return false;
                        }
                    }

                    // This second duplicate check applies to every clock model: same company,
                    // establishment, employee, date and hour, limited to valid rows whose clock
                    // function and movement sequence are zero.
                    var marcacaoDataHoraExiste = nSession.QueryOver<Entities.Marcacao>()
                        .Where(m => m.Empresa == marcacao.Empresa)
                        .And(m => m.Estabelecimento == marcacao.Filial)
                        .And(m => m.Funcionario == marcacao.Funcionario)
                        .And(m => m.DataBatida == marcacao.DataBatida)
                        .And(m => m.HoraBatida == marcacao.HoraBatida)
                        .And(m => m.FuncaoRelogio == 0 && m.SequenciaMovimento == 0 && m.StatusColeta == StatusColeta.Valida)
                        .List().FirstOrDefault();

                    if (marcacaoDataHoraExiste != null)
                    {
                        await _logService.Salvar($"Validação data e hora - Marcação já existe:  Data e Hora {marcacao.DataHoraBatida.Value} NSR {marcacao.Nsr}", configuracao, true);
                        return false;
                    }

                    // The NSR is generated only after the date and time check passes, so a punch
                    // rejected as a duplicate does not consume a number. The counter is committed
                    // in its own session before the insert below runs.
                    if (isTopDataInnerFace)
                    {
                        var (nsr, numeroSerie) = await GerarNSR(configuracao, marcacao.Empresa);
                        marcacao.Nsr = nsr;
                        marcacao.NumeroFabricacaoRelogio = numeroSerie;
                        marcacao.Coletor = configuracao.Codigo;

                        // Checks that the freshly generated NSR, serial number and collector
                        // combination is not already stored.
                        var existeNSR = nSession.QueryOver<Entities.Marcacao>()
                            .Where(m => m.Nsr == marcacao.Nsr)
                            .And(m => m.NumeroFabricacaoRelogio == marcacao.NumeroFabricacaoRelogio)
                            .And(m => m.ColetorId == marcacao.Coletor)
                            .Take(1)
                            .List().FirstOrDefault();

                        if (existeNSR != null)
                        {
                            await _logService.Salvar($"Validação NSR - Marcação já existe (inesperado): NSR {marcacao.Nsr}", configuracao, true);
                            return false;
                        }
                    }

                    // DataHoraBatida.Value cannot be null here, because SalvarMarcacoes only
                    // passes punches whose date and time has a value.
                    var marcacaoEntidade = new Entities.Marcacao()
                    {
                        Empresa = marcacao.Empresa,
                        Estabelecimento = marcacao.Filial,
                        Funcionario = marcacao.Funcionario,
                        DataHoraBatida = marcacao.DataHoraBatida.Value,
                        Nsr = marcacao.Nsr,
                        NumeroFabricacaoRelogio = marcacao.NumeroFabricacaoRelogio,
                        ColetorId = marcacao.Coletor,
                        OrigemBatida = marcacao.OrigemBatida
                    };

                    await _logService.Salvar($"Marcação >>> Origem: {marcacaoEntidade.OrigemBatida} NSR: {marcacao.Nsr} Data e Hora: {marcacao.DataHoraBatida.Value} Status Coleta: {marcacaoEntidade.StatusColeta} Alocada: {marcacaoEntidade.BatidaAlocada}", configuracao, true);

                    // Atualiza auditoria
                    marcacaoEntidade.DataRegistro = DateTime.Today.Day + (DateTime.Today.Month * 100) + (DateTime.Today.Year * 10_000);
                    // The registration time is stored as hour plus minutes over 100. For example,
                    // 14:05 gives 14 + 5/100 = 14.05.
                    marcacaoEntidade.HoraRegistro = DateTime.Now.Hour + ((decimal)DateTime.Now.Minute / 100);

                    // The insert is committed in its own transaction. An exception here is caught
                    // below, so a failure affects only this punch.
                    using (var transacao = nSession.BeginTransaction())
                    {
                        nSession.SaveOrUpdate(marcacaoEntidade);
                        transacao.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                await _logService.Salvar($"{ex}" + $" Ocorreu um erro ao salvar {nameof(Entities.Marcacao)}", configuracao, true);
                // A punch that was not saved is not counted as inserted.
                return false;
            }

            // The duplicate checks and a caught exception return false.
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Runs the time-keeping system's integration program (APOINREP) over the saved punches,
        /// one call at a time. Paths and the log flag come from the settings.
        /// </summary>
        public async Task<bool> IntegrarMarcacoes()
        {
            // A lock cannot contain an await, which is why the awaited result comes after the lock
            // block.
            lock (objColeta)
            {
                try
                {
                    // Only on Windows is the configured folder added to the DLL search path, so
                    // that the loader can find the APOINREP library there.
                    if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                        NativeMethods.SetDllDirectory(Config.Retornar("ApoinrepDiretorio"));
                    NativeMethods.Cobol_apoinrep(Config.Retornar("ApoinrepCaminho"), Config.Retornar("ApoinrepLog"), Config.Retornar("ApoinrepArquivoLog"));
                }
                catch (Exception ex)
                {
                    // A failure is logged through LogEventos and not through _logService, because
                    // this method has no connection settings to pass.
                    LogEventos.GravarLog(ex, "Ocorreu um erro ao integrar as marcações");
                    return false;
                }
            }
            return await Task.FromResult(true);
        }

        /// <summary>
        /// P/Invoke declarations. APOINREP receives three ANSI strings and uses the cdecl calling
        /// convention.
        /// </summary>
        private class NativeMethods
        {
            [DllImport("kernel32", SetLastError = true)]
            public static extern bool SetDllDirectory(string lpPathName);

            [DllImport("APOINREP", EntryPoint = "APOINREP", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
            public static extern void Cobol_apoinrep(
                 [MarshalAs(UnmanagedType.LPStr)] string path,
                 [MarshalAs(UnmanagedType.LPStr)] string log,
                 [MarshalAs(UnmanagedType.LPStr)] string logPath);
        }

        /// <summary>
        /// True only when the manufacturer is TopData and the model is InnerFace. Both are compared
        /// case-insensitively, and both strings must be non-null.
        /// </summary>
        private bool IsTopDataInnerFace(ConfiguracaoConexao configuracao)
        {

            // If the manufacturer does not match, the model is never compared and the result is
            // false.
            return (configuracao.Relogio.Fabricante.ToLower() == FabricanteRelogio.TopData.ToString().ToLower())
                ? configuracao.Relogio.Modelo.ToLower() == Topdata.InnerFace.ToString().ToLower() : false;
        }
        /// <summary>
        /// Takes the next NSR for the clock, saves it as the stored value, and returns it together
        /// with the connection's serial number. The counter row is read and written under the
        /// clock's company, whatever the punch's company empresaId is.
        /// </summary>
        private async Task<(long, long)> GerarNSR(ConfiguracaoConexao conexao, long empresaId)
        {
            // GerarNSRInterno returns the next number and whether a counter row already existed.
            // That flag decides between insert and update in Adicionar.
            var (nsr, temValor) = await GerarNSRInterno(conexao.Relogio.Empresa, conexao.Codigo);

            Adicionar(new Domain.Entities.EstabelecimentoRep
            {
                CodigoRep = conexao.Codigo,
                EmpresaId = conexao.Relogio.Empresa,
                Nsr = nsr
            }, temValor);

            // The serial number returned is the connection's configured NumeroSerie, not a value
            // read from the database.
            return (nsr, conexao.NumeroSerie);
        }

        private async Task<(long, bool)> GerarNSRInterno(long empresaId, long relogioId)
        {
            using (var nSession = ConexaoNHibernate.OpenSession(false))
            {

                // This reads the highest stored NSR for the company and clock and adds one. When
                // no row exists, null + 1 stays null.
                var nsr = nSession.QueryOver<EstabelecimentoRep>()
                                  .Where(e => e.EmpresaId == empresaId && e.CodigoRep == relogioId)
                                  .OrderBy(e => e.Nsr).Desc
                                  .Select(e => e.Nsr)
                                  .Take(1).SingleOrDefault<long?>() + 1;

                var temValor = nsr.HasValue;
                // With no existing row, numbering starts at 1 and temValor is false. For example,
                // a stored maximum of 41 gives (42, true).
                return (nsr == null ? 1 : nsr.Value, temValor);
            }
        }

        /// <summary>
        /// Writes the counter row keyed by company and clock code, either as an update (temValor
        /// true) or as a new row.
        /// </summary>
        private void Adicionar(Domain.Entities.EstabelecimentoRep estabelecimentoRep, bool temValor)
        {
            using (var nSession = ConexaoNHibernate.OpenSession(false))
            {
                using (var transacao = nSession.BeginTransaction())
                {
                    var estabelecimentoRepTemp = nSession.QueryOver<EstabelecimentoRep>()
                         .Where(e => e.EmpresaId == estabelecimentoRep.EmpresaId && e.CodigoRep == estabelecimentoRep.CodigoRep)
                         .SingleOrDefault();

                    if (estabelecimentoRepTemp != null)
                    {
                        // The row that was just loaded is evicted so that Update can attach the
                        // new detached instance with the same key. Otherwise NHibernate would find
                        // two objects with that identity in one session.
                        nSession.Evict(estabelecimentoRepTemp);
                    }

                    if (temValor)
                    {
                        nSession.Update(estabelecimentoRep);
                    }
                    else
                    {
                        nSession.Save(estabelecimentoRep);
                    }

                    transacao.Commit();
                }
            }
        }

        /// <summary>
        /// Always returns true. The number of stored punches is reported through UltimasInseridas
        /// and UltimoNsrInserido.
        /// </summary>
        public async Task<bool> SalvarMarcacoes(List<Domain.Entities.Marcacao> marcacoesColetadas, ConfiguracaoConexao configuracao)
        {
            UltimasInseridas = 0;
            UltimoNsrInserido = null;
            // Punches with no employee number or no date and time are dropped. The rest are
            // grouped by the number the clock sent, which is then matched against the employee
            // PIS.
            var marcacoesAgrupadas = marcacoesColetadas
                .Where(m => m.Funcionario != 0 && m.DataHoraBatida.HasValue)
                .GroupBy(m => m.Funcionario)
                .ToList();

            // Loads every employee whose PIS appears in the batch in one call. If none are found,
            // nothing is saved.
            var funcionarios = await FuncionarioRepository.Instancia.RetornarTodos(marcacoesAgrupadas.Select(m => m.Key).ToArray());

            LogEventos.GravarLog(funcionarios.Count, " funcionários encontrados no banco");
            if (funcionarios.Count > 0)
            {
                foreach (var marcacao in marcacoesAgrupadas)
                {
                    // One PIS can match several employee records, for example after a readmission
                    // or a transfer between companies.
                    var funcionariosMarcacao = funcionarios.Where(f => f.Pis == marcacao.Key).ToList();

                    if (funcionariosMarcacao == null || funcionariosMarcacao.Count == 0)
                    {
                        await _logService.Salvar($"Funcionário com PIS/CPF: {marcacao.Key} não encontrado no banco de dados", configuracao, true);
                        continue;
                    }

                    foreach (var item in marcacao)
                    {
                        Funcionario? funcionario = null;
                        bool isSameEmpresa = false;
                        // An employee record dismissed before the punch or admitted after it is
                        // skipped. Among the remaining records, the last one in the clock's
                        // company wins; failing that, the last valid record wins. For example,
                        // with records A (other company) and B (clock company), B is chosen in
                        // either order.
                        foreach (var f in funcionariosMarcacao)
                        {
                            if (f.DataDemissao != null && item.DataHoraBatida != null && f.DataDemissao < item.DataHoraBatida)
                                continue;

                            if (f.DataAdmissao > item.DataHoraBatida)
                                continue;

                            if (f.Empresa == configuracao.Relogio.Empresa)
                            {
                                funcionario = f;
                                isSameEmpresa = true;
                            }

                            // Once a record from the clock's company has been chosen, later
                            // records from other companies cannot replace it.
                            if (!isSameEmpresa)
                                funcionario = f;
                        }

                        if (funcionario == null)
                        {
                            await _logService.Salvar($"Funcionário com matrícula :{item.Funcionario} não encontrado no banco de dados na data de {item.DataHoraBatida.Value.ToString("dd/MM/yyyy")}", configuracao, true);
                            continue;
                        }

                        // The punch is rewritten with the chosen record's company, registration
                        // number and branch before it is saved. From here on, Funcionario holds
                        // the registration number rather than the PIS.
                        item.Empresa = funcionario.Empresa;
                        item.Funcionario = funcionario.Matricula;
                        item.Filial = funcionario.Filial;
                        item.NumeroFabricacaoRelogio = configuracao.NumeroSerie;
                        item.Coletor = configuracao.Codigo;

                        await _logService.Salvar($"Detalhes Pre-Save >>> Empresa: {item.Empresa} Estabelecimento: {item.Filial} Matrícula: {item.Funcionario} NSR: {item.Nsr} Coletor: {item.Coletor} Data e Hora registro: {item.DataHoraBatida.Value.ToString("dd/MM/yyyy HH:mm")}", configuracao, true);

                        // Salvar may replace item.Nsr for InnerFace clocks, so the NSR recorded
                        // here is the one that was actually stored.
                        if (await this.Salvar(item, configuracao))
                        {
                            UltimasInseridas++;
                            UltimoNsrInserido = item.Nsr;
                        }
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// Looks up a punch by collector and NSR, and returns null when no row matches.
        /// </summary>
        public async Task<Domain.Entities.Marcacao?> BuscarPorNsrAsync(long coletorId, long nsr)
        {
            using (var nSession = ConexaoNHibernate.OpenSession(false))
            {
                var marcacao = await nSession.QueryOver<Entities.Marcacao>()
                    .Where(x => x.ColetorId == coletorId && x.Nsr == nsr)
                    .SingleOrDefaultAsync();

                return ToDomain(marcacao);
            }
        }

        /// <summary>
        /// Maps the database row back to the domain object, with Estabelecimento becoming Filial
        /// and ColetorId becoming Coletor. DataHoraBatida is not set.
        /// </summary>
        private static Domain.Entities.Marcacao? ToDomain(Entities.Marcacao? entity)
        {
            if (entity is null) return null;

            return new Domain.Entities.Marcacao
            {
                Coletor = (long)entity.ColetorId,
                NumeroFabricacaoRelogio = (long)entity.NumeroFabricacaoRelogio,
                Nsr = (long)entity.Nsr,
                DataBatida = (long)entity.DataBatida,
                HoraBatida = entity.HoraBatida,
                Funcionario = (long)entity.Funcionario,
                Empresa = (long)entity.Empresa,
                Filial = (long)entity.Estabelecimento,
                DataRegistro = entity.DataRegistro,
                HoraRegistro = entity.HoraRegistro,
                OrigemBatida = entity.OrigemBatida
            };
        }

        /// <summary>
        /// Returns the collector's punch with the highest NSR, or null when the collector has no
        /// punches.
        /// </summary>
        public async Task<Domain.Entities.Marcacao?> BuscarUltimaMarcacaoDoColetorAsync(long coletorId)
        {
            using (var nSession = ConexaoNHibernate.OpenSession(false))
            {
                var marcacao = await nSession.QueryOver<Entities.Marcacao>()
                    .Where(x => x.ColetorId == coletorId)
                    .OrderBy(x => x.Nsr).Desc
                    .Take(1)
                    .SingleOrDefaultAsync();

                return ToDomain(marcacao);
            }
        }
    }
}
