/*
 * Runs as a Windows service that periodically syncs a set of configured time clocks. On start it
 * picks either cloud-backed or local repositories, builds the service objects that share them, and
 * checks the installed version before starting a timer. Each cycle runs once at once on its own
 * thread and then on every timer tick. A cycle loads the connection configurations, optionally
 * filters them by a configured IP list, and for each clock connects, sends date/time, company and
 * employee data, collects its records and ends the connection. If startup fails, a retry timer
 * polls the cloud endpoint every five minutes and restarts initialization once it answers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

using Dalririo.Ponto.Rep.Domain.Entities;
using Dalririo.Ponto.Rep.Domain.Interface;
using Dalririo.Ponto.Rep.Domain.Interface.IRepository;

using Dalririo.Ponto.Rep.Domain.Service;

using Dalririo.Ponto.Rep.Infra;
using Dalririo.Ponto.Rep.Repository.Repositories;
using Dalririo.Ponto.Rep.Domain.Enum;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Dalririo.Ponto.Rep.Service
{
    /// <summary>
    /// The service fields below stay null until Test or InicializarServicoAsync assigns them, and
    /// cycles read them without checks, so no cycle may start before that.
    /// </summary>
    public class Rep : ServiceBase
    {
        /// <summary>
        /// InicializarServicoAsync reassigns every one of these from the single repository set
        /// returned by BuscarRepositorios, so they all work against the same backend.
        /// </summary>
        private ConfiguracaoConexaoService _configuracaoConexaoService;
        private EmpresaService _empresaService;
        private FuncionarioService _funcionarioService;
        private MarcacaoService _marcacaoService;
        private VersaoService _versaoService;
        private LicencaService _licencaService;
        private LogService _logService;
        private StatusService _statusService;

        /// <summary>
        /// Cycle timer; ExecutarRotinas(string[]) sets its interval and Elapsed handler. StartUp
        /// stops it while a cycle runs and restarts it afterwards, so each interval is counted from
        /// the end of the previous cycle.
        /// </summary>
        private readonly System.Timers.Timer _timer = new System.Timers.Timer();
        private readonly Dalririo.Ponto.Rep.Connection.Rep.InnerFace.RepInnerFace _conexao;
        /// <summary>
        /// Thread that runs the first cycle; PararRotinas aborts it only while its state is
        /// Running.
        /// </summary>
        private Thread _thread;

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Codes of clocks that already received date and time. The list lives only in memory, so
        /// each clock gets the time once per service run.
        /// </summary>
        private IList<long> listaPrimeiraExecucaoRep = new List<long>();


        public Rep()
        {
            // Creates the component container and sets the service name before the timer is
            // replaced.
            InitializeComponent();
            _timer = new System.Timers.Timer();
        }

        /// <summary>
        /// Builds every service over local repositories only, skipping the cloud lookup in
        /// BuscarRepositorios, then runs the same version check, timer setup and first cycle that a
        /// real start runs.
        /// </summary>
        public void Test()
        {
            var configuracaoConexaoRepository = new Dalririo.Ponto.Rep.Repository.Repositories.ConfiguracaoConexaoRepository();
            var logRepository = new Dalririo.Ponto.Rep.Repository.Repositories.LogRepository();
            var statusRepository = new Dalririo.Ponto.Rep.Repository.Repositories.StatusRepository();
            var estabelecimentoRepRepository = new Dalririo.Ponto.Rep.Repository.Repositories.EstabelecimentoRepRepository();
            var funcionarioRepository = Dalririo.Ponto.Rep.Repository.Repositories.FuncionarioRepository.Instancia;
            var equipamentoRepository = new Dalririo.Ponto.Rep.Repository.Repositories.EquipamentoRepository();

            _configuracaoConexaoService = new ConfiguracaoConexaoService(configuracaoConexaoRepository, logRepository, statusRepository);
            _empresaService = new EmpresaService(new Dalririo.Ponto.Rep.Repository.Repositories.EmpresaRepository(), logRepository, configuracaoConexaoRepository, statusRepository);
            _funcionarioService = new FuncionarioService(Dalririo.Ponto.Rep.Repository.Repositories.FuncionarioRepository.Instancia, new Dalririo.Ponto.Rep.Repository.Repositories.FuncionarioFotoRepository(), logRepository, configuracaoConexaoRepository, statusRepository);
            _marcacaoService = new MarcacaoService(new Dalririo.Ponto.Rep.Repository.Repositories.MarcacaoRepository(new LogService(logRepository, configuracaoConexaoRepository)), configuracaoConexaoRepository, logRepository, statusRepository, estabelecimentoRepRepository, funcionarioRepository, equipamentoRepository);
            _versaoService = new VersaoService(new Dalririo.Ponto.Rep.Repository.Repositories.VersaoRepository());
            _licencaService = new LicencaService(new Dalririo.Ponto.Rep.Repository.Repositories.LicencaRepository());
            _logService = new LogService(logRepository, configuracaoConexaoRepository);
            _statusService = new StatusService(statusRepository, configuracaoConexaoRepository);

            ExecutarRotinas(null);
        }

        /// <summary>
        /// Runs the full startup path, cloud lookup included, and blocks until it ends; errors are
        /// handled inside InicializarServicoAsync.
        /// </summary>
        public void TestSaas()
        {
            InicializarServicoAsync(null).GetAwaiter().GetResult();
        }


        protected override void OnStart(string[] args)
        {
            // Startup goes to the thread pool, so OnStart returns at once while the cloud request
            // and version check run; failures are caught there, not here.
            Task.Run(() => InicializarServicoAsync(args));
        }

        private async Task InicializarServicoAsync(string[] args)
        {
            try
            {
                LogEventos.GravarLog("Iniciando serviço...");

                // The last four repositories come back as a nested tuple. In cloud mode the
                // license, employee-photo and establishment slots are null, so the services built
                // from them receive null.
                var (configuracaoConexaoRepository, empresaRepository, funcionarioRepository, marcacaoRepository, versaoRepository, licencaRepository, funcionarioFotoRepository, (logRepository, statusRepository, estabelecimentoRepRepository, equipamentoRepository)) = BuscarRepositorios();

                _configuracaoConexaoService = new ConfiguracaoConexaoService(configuracaoConexaoRepository, logRepository, statusRepository);
                _empresaService = new EmpresaService(empresaRepository, logRepository, configuracaoConexaoRepository, statusRepository);
                _funcionarioService = new FuncionarioService(funcionarioRepository, funcionarioFotoRepository, logRepository, configuracaoConexaoRepository, statusRepository);
                _marcacaoService = new MarcacaoService(marcacaoRepository, configuracaoConexaoRepository, logRepository, statusRepository, estabelecimentoRepRepository, funcionarioRepository, equipamentoRepository);
                _versaoService = new VersaoService(versaoRepository);
                _licencaService = new LicencaService(licencaRepository);
                _logService = new LogService(logRepository, configuracaoConexaoRepository);
                _statusService = new StatusService(statusRepository, configuracaoConexaoRepository);

                // ExecutarRotinas(string[]) catches its own errors, so the catch below sees only
                // failures from the repository lookup or from service construction.
                ExecutarRotinas(args);
            }
            catch (Exception ex)
            {
                LogEventos.GravarLog(ex, "Erro ao iniciar. Agendando reconexão...");
                // A new retry timer starts on each failed start, including a failed restart made
                // by an earlier retry.
                AgendarTentativaReconexao();
            }
        }

        /// <summary>
        /// Waits for the stop routine, so the notice is out before the process ends.
        /// </summary>
        protected override void OnStop()
        {
            LogEventos.GravarLog("Parando serviço");
            PararRotinas().Wait();
        }

        private async Task PararRotinas()
        {
            // Disabling the timer first keeps a new cycle from starting; a cycle already running
            // on a timer thread is left alone.
            _timer.Enabled = false;

            if (_thread != null && _thread.ThreadState == System.Threading.ThreadState.Running)
            {
                _thread.Abort();
                _thread = null;
            }
            // The notice is sent on every stop, which is why the text allows for a manual stop.
            await EnviarEmail($"O DALRIRIO Rep foi parado por algum motivo desconhecido! Caso tenha sido parado manualmente, desconsidere esta notificação!", "Notificação - DALRIRIO Server parou o funcionamento");
        }

        /// <summary>
        /// Caso a chave wpe_rep esteja vazia, ou a API da nuvem não responda com sucesso, o DALRIRIO Rep considera
        /// que o ambiente é standalone e utiliza os repositórios locais. Caso contrário o DALRIRIO Rep considera que
        /// o ambiente é Saas e utiliza os repositórios da nuvem (core).
        /// </summary>
        private (IConfiguracaoConexaoRepository, IEmpresaRepository, IFuncionarioRepository, IMarcacaoRepository, IVersaoRepository, ILicencaRepository, IFuncionarioFotoRepository, (ILogRepository, IStatusRepository, IEstabelecimentoRepRepository, IEquipamentoRepository)) BuscarRepositorios()
        {
            // A blank or missing token keeps local mode without any network call.
            var tokenCloud = Config.Retornar(AppConfig.WpeRep);
            LogEventos.GravarLog(string.IsNullOrWhiteSpace(tokenCloud) ? "TokenCloud não configurado" : "TokenCloud configurado");
            if (!string.IsNullOrWhiteSpace(tokenCloud))
            {
                var httpClient = new HttpClient();
                // The same bearer token that the reconnection attempts send.
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", tokenCloud);

                // This blocks on the request. A non-success status falls through to the local
                // repositories, while a thrown exception, such as a failed connection, leaves this
                // method and reaches InicializarServicoAsync, which schedules reconnection.
                var response = httpClient.GetAsync(Repository.Core.Repositories.BaseRepository.UrlNuvem + "/tlb").Result;

                if (response.IsSuccessStatusCode)
                {
                    // Every cloud repository shares this one authorized HttpClient.
                    return (new Repository.Core.Repositories.ConfiguracaoConexaoRepository(httpClient), new Repository.Core.Repositories.EmpresaRepository(httpClient), new Repository.Core.Repositories.FuncionarioRepository(httpClient), new Repository.Core.Repositories.MarcacaoRepository(httpClient), new Repository.Core.Repositories.VersaoRepository(httpClient), null, null, (new Repository.Core.Repositories.LogRepository(httpClient), new Repository.Core.Repositories.StatusRepository(httpClient), null, new Repository.Core.Repositories.EquipamentoRepository(httpClient)));
                }
            }

            // Local mode: the employee repository is the shared Instancia, and MarcacaoRepository
            // gets its own LogService over fresh local log and configuration repositories.
            return (new Repository.Repositories.ConfiguracaoConexaoRepository(), new Repository.Repositories.EmpresaRepository(), Repository.Repositories.FuncionarioRepository.Instancia, new Repository.Repositories.MarcacaoRepository(new LogService(new Repository.Repositories.LogRepository(), new Repository.Repositories.ConfiguracaoConexaoRepository())), new Repository.Repositories.VersaoRepository(), new Repository.Repositories.LicencaRepository(), new Repository.Repositories.FuncionarioFotoRepository(), (new Repository.Repositories.LogRepository(), new Repository.Repositories.StatusRepository(), new Repository.Repositories.EstabelecimentoRepRepository(), new Repository.Repositories.EquipamentoRepository()));
        }

        /// <summary>
        /// Checks the version, then configures and starts the timer and launches the first cycle.
        /// Exceptions are logged and swallowed, so a failure here does not start the reconnection
        /// timer.
        /// </summary>
        private void ExecutarRotinas(string[] args)
        {
            try
            {
                var versao = _versaoService.RetornarVersaoAtual(false).Result;

                LogEventos.GravarLog("DALRIRIO Ponto ", versao.VersaoTexto);

                // Example: ValidaVersao true with VersaoAtual 17.01 logs and returns before the
                // timer starts, so this process never runs a cycle. With ValidaVersao false, any
                // version passes.
                if (versao.ValidaVersao && versao.VersaoAtual < 17.02M)
                {
                    LogEventos.GravarLog("Esta versão do DALRIRIO Rep só pode ser executada em instalações do DALRIRIO Ponto à partir da versão 17.02");
                    return;
                }

                var tempo = Config.Retornar(AppConfig.TempoServico);

                // The setting is in minutes: "10" gives TimeSpan(0,0,10,0) = 600000 ms, logged as
                // 10; a blank setting gives 300000 ms, logged as 5. A non-numeric value throws
                // from int.Parse and lands in the catch before the timer is enabled.
                _timer.Interval = !string.IsNullOrWhiteSpace(tempo) ? new TimeSpan(0, 0, int.Parse(tempo), 0).TotalMilliseconds : 300000;
                LogEventos.GravarLog("Timer: ", _timer.Interval / 60000, " minutos");

                _timer.Enabled = true;

                // Nothing awaits this async handler, so StartUp must catch everything itself,
                // which it does with its outer try.
                _timer.Elapsed += async (sender, e) => await StartUp(sender, e);

                // The first cycle runs at once on its own thread instead of waiting a full
                // interval; the thread lives until the cycle ends.
                _thread = new Thread(() =>
                {
                    StartUp(null, null).Wait();
                });

                _thread.Start();
            }
            catch (Exception ex)
            {
                LogEventos.GravarLog(ex, "Ocorreu um erro durante as transações do serviço");
            }
        }

        /// <summary>
        /// One cycle, shared by the timer and the first-run thread. The inner catch keeps a failed
        /// cycle from skipping the timer restart; only errors from the logging or timer lines reach
        /// the outer catch, which sends the failure email.
        /// </summary>
        private async Task StartUp(object sender, ElapsedEventArgs e)
        {
            try
            {
                LogEventos.GravarLog(Environment.NewLine, " !---- Entrou na rotina ----!");
                _timer.Enabled = false;

                try
                {
                    await ExecutarRotinas();
                }
                catch (Exception ex)
                {
                    LogEventos.GravarLog(ex, $@" X---- O DALRIRIO Server não conseguiu iniciar o serviço! Uma nova tentativa será realizada em 10 minutos! ({DateTime.Now.AddMinutes(10)}) ----X");
                }

                _timer.Enabled = true;
                LogEventos.GravarLog(" :---- Saiu da rotina ----:", Environment.NewLine);
            }
            catch (Exception ex)
            {
                var notificacao = "O DALRIRIO Server não conseguiu iniciar o serviço! Entre em contato com a sua revenda!";

                LogEventos.GravarLog(notificacao, ex, Environment.NewLine);
                EnviarEmail(notificacao, "Notificação - DALRIRIO Server não foi iniciado", ex).Wait();
            }
        }

        /// <summary>
        /// Calls the connection's synchronous ConectarRep between two log entries, then records a
        /// Conexao status: Finalizado when connected, or Erro with a message otherwise. The result
        /// decides whether ExecutarRotinasAsync works with the clock at all.
        /// </summary>
        private async Task<bool> ConectarRep(IConexaoRep conexao, ConfiguracaoConexao configuracao)
        {
            await _logService.Salvar($"Conectando ao rep {configuracao.Conexao}", configuracao, true);
            var conectado = conexao.ConectarRep();
            await _logService.Salvar("Relógio conectado: " + conectado, configuracao, true);

            await _statusService.Salvar(configuracao, (int)TipoAcaoRep.Conexao, (int)(conectado ? StatusAcaoRep.Finalizado : StatusAcaoRep.Erro), !conectado ? "Sem conexão com o relógio" : "");

            return conectado;
        }

        #region | Rotinas

        /// <summary>
        /// Handles configurations one at a time, awaiting each clock before starting the next.
        /// </summary>
        private async Task ExecutarRotinas()
        {
            LogEventos.GravarLog("Acionando rotinas");
            LogEventos.GravarLog(Infra.Versao.RetornarVersao());

            var listaIp = Config.Retornar(AppConfig.ExecutarListaIp).Replace(',', ';').Split(';');
            if (!string.IsNullOrWhiteSpace(listaIp[0]))
            {
                LogEventos.GravarLog("Iniciando Integração no(s) equipamento(s): " + Config.Retornar(AppConfig.ExecutarListaIp).Trim());
            }

            foreach (var item in _configuracaoConexaoService.RetornarConfiguracoes())
            {
                if (string.IsNullOrWhiteSpace(listaIp[0]))
                {
                    await ExecutarRotinasAsync(item);
                }
                else
                {
                    var ip = item.Conexao.Ip;
                    // Every matching entry runs the clock, so an IP listed twice runs that clock
                    // twice in one cycle.
                    foreach (var itemListaIp in listaIp)
                    {
                        if (itemListaIp.Trim() == ip)
                        {
                            await ExecutarRotinasAsync(item);
                        }
                    }
                }
            }

            LogEventos.GravarLog("Rotinas finalizadas");
        }

        /// <summary>
        /// Per clock: blocks the restricted model in local mode, gets a connection, connects, then
        /// runs the steps in an order chosen by manufacturer and model. Exceptions are logged with
        /// the clock code, so one failing clock does not stop the rest of the cycle.
        /// </summary>
        private async Task ExecutarRotinasAsync(ConfiguracaoConexao configuracao)
        {
            IConexaoRep conexao = null;

            try
            {
                LogEventos.GravarLog(string.Format("REP: {0}", configuracao.Codigo));

                await _logService.Salvar(Infra.Versao.RetornarVersao(), configuracao, false);

                if (NaoPermiteExecucao(configuracao))
                {
                    var mensagem = string.Format("REP: {0} - Execução bloqueada. ", configuracao.Codigo) +
                                          "Equipamentos TopData InnerFace só podem ser utilizados em ambiente SaaS. " +
                                          "Nenhum TokenCloud foi configurado, indicando que este ambiente é local.";
                    LogEventos.GravarLog(mensagem);
                    return;
                }

                // For the manufacturer value checked here, the model is overwritten on the
                // configuration object itself before RetornaConexao sees it.
                if (configuracao.Relogio.Fabricante == "EVO")
                {
                    configuracao.Relogio.Modelo = "hexa";
                }

                conexao = Connection.Connection.GerenciamentoConexao.RetornaConexao(configuracao);

                // Returning here leaves conexao null, so the finally block has nothing to end.
                if (conexao == null)
                {
                    await _logService.Salvar($"Sem conexão com relógio {configuracao.Codigo} - " + configuracao.Conexao, configuracao, true);
                    return;
                }

                await _logService.Salvar("Verificando relógio " + configuracao.Conexao, configuracao, true);

                if (await ConectarRep(conexao, configuracao))
                {
                    // This model never receives date and time. Every other model gets it through
                    // EnviarDataHora, at most once per process run.
                    if (!IsTopDataInnerFace(configuracao))
                    {
                        await EnviarDataHora(conexao, configuracao);
                    }

                    // Case-insensitive match on manufacturer plus a model containing "bio". This
                    // path sends employees before the company, ends the connection, then collects
                    // records and returns.
                    if (configuracao.Relogio.Fabricante.ToLower() == FabricanteRelogio.TopData.ToString().ToLower() && configuracao.Relogio.Modelo.ToLower().Contains("bio"))
                    {
                        await EnviarFuncionario(conexao, configuracao);
                        await EnviarEmpresa(conexao, configuracao);
                        await FinalizarConexao(conexao, configuracao);
                        await ColetarMarcacoes(conexao, configuracao);
                        return;
                    }

                    // The company is sent to every model except xpe and InnerFace. These
                    // comparisons are case-sensitive, unlike the ones in IsTopDataInnerFace.
                    if (configuracao.Relogio.Modelo != ControlId.xpe.ToString())
                    {
                        if (configuracao.Relogio.Modelo != Topdata.InnerFace.ToString())
                        {
                            await EnviarEmpresa(conexao, configuracao);
                        }
                    }

                    // Common order: employees, then record collection, then ending the connection.
                    await EnviarFuncionario(conexao, configuracao);
                    await ColetarMarcacoes(conexao, configuracao);
                    await FinalizarConexao(conexao, configuracao);
                }
                else
                {
                    // Only logs here, because ConectarRep already recorded the failed status.
                    LogEventos.GravarLog($"Sem conexão com relógio {configuracao.Codigo} - {configuracao.Conexao}. ", $@"Verifique se o GERENCIADOR do fabricante não esta em utilização e se o REP esta conectado a rede.");
                }
            }
            catch (Exception ex)
            {
                LogEventos.GravarLog($"Erro com relógio {configuracao.Codigo}. " + ex.Message);
            }
            finally
            {
                // Runs for any non-null connection, even after a failed connect or a path above
                // that already ended it. Errors from ending are logged on their own so they cannot
                // escape the method.
                if (conexao != null)
                {
                    try
                    {
                        await FinalizarConexao(conexao, configuracao);
                    }
                    catch (Exception exEncerrar)
                    {
                        LogEventos.GravarLog($"Erro ao finalizar conexão com relógio {configuracao.Codigo}. {exEncerrar.Message}");
                    }
                }
            }
        }

        /// <summary>
        /// True only for the InnerFace model when the cloud token is blank. It checks the setting
        /// rather than whether the cloud answered, so a set token with a local fallback still
        /// allows execution.
        /// </summary>
        private bool NaoPermiteExecucao(ConfiguracaoConexao configuracao)
        {
            var tokenCloud = Config.Retornar(AppConfig.WpeRep);
            return IsTopDataInnerFace(configuracao) && string.IsNullOrWhiteSpace(tokenCloud);
        }

        #endregion

        #region | Ações

        /// <summary>
        /// Logs the content and the exception first, then appends the reason for the email only.
        /// Example: "X" with error message "timeout" gives the email body "X Motivo: timeout".
        /// </summary>
        private async Task EnviarEmail(string conteudo, string notificacao, Exception erro = null)
        {
            LogEventos.GravarLog(erro, conteudo);

            if (erro != null) conteudo += " Motivo: " + erro.Message;

            await new Email().Enviar(notificacao, conteudo);
        }

        private async Task RetornarStatusPapel(IConexaoRep conexao, ConfiguracaoConexao configuracao)
        {
            await _configuracaoConexaoService.RetornarStatusPapel(conexao, configuracao);
        }

        /// <summary>
        /// The code is added only after the send completes. If EnviarDataHora throws, the code
        /// stays out of the list and the next cycle tries again.
        /// </summary>
        private async Task EnviarDataHora(IConexaoRep conexao, ConfiguracaoConexao configuracao)
        {
            if (!listaPrimeiraExecucaoRep.Any(x => x == configuracao.Codigo))
            {
                await _configuracaoConexaoService.EnviarDataHora(conexao, configuracao);

                listaPrimeiraExecucaoRep.Add(configuracao.Codigo);
            }
        }

        private async Task EnviarEmpresa(IConexaoRep conexao, ConfiguracaoConexao configuracao)
        {
            await _empresaService.EnviarEmpresa(conexao, configuracao);
        }

        private async Task EnviarFuncionario(IConexaoRep conexao, ConfiguracaoConexao configuracao)
        {
            await _funcionarioService.EnviarFuncionarios(conexao, configuracao);
        }

        private async Task ColetarMarcacoes(IConexaoRep conexao, ConfiguracaoConexao configuracao)
        {
            await _marcacaoService.ColetarMarcacoes(conexao, configuracao);
        }

        /// <summary>
        /// Returns the service's result; the callers in this class ignore it.
        /// </summary>
        private async Task<bool> FinalizarConexao(IConexaoRep conexao, ConfiguracaoConexao configuracao)
        {
            return await _configuracaoConexaoService.FinalizarConexao(conexao, configuracao);
        }

        #endregion

        #region | Utilitários

        /// <summary>
        /// Polls every 300000 ms (5 minutes) with AutoReset on, and only while a token is
        /// configured. Each call creates its own timer, which PararRotinas does not stop.
        /// </summary>
        private void AgendarTentativaReconexao()
        {
            var timerRetry = new System.Timers.Timer(5 * 60 * 1000);
            // One client serves every attempt of this timer, and the repositories keep it once
            // one succeeds.
            var client = new System.Net.Http.HttpClient();
            timerRetry.Elapsed += async (sender, args) =>
            {
                try
                {
                    var tokenCloud = Config.Retornar(AppConfig.WpeRep);
                    if (!string.IsNullOrWhiteSpace(tokenCloud))
                    {
                        // The header is reassigned on every attempt, so a token changed in the
                        // configuration takes effect on the next try.
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", tokenCloud);
                        var response = await client.GetAsync(Repository.Core.Repositories.BaseRepository.UrlNuvem + "/tlb");

                        if (response.IsSuccessStatusCode)
                        {
                            // Stopped before the restart, so no further attempt fires while it
                            // runs.
                            timerRetry.Stop();
                            LogEventos.GravarLog("Reconexão bem-sucedida.");
                            var configuracaoConexaoRepository = new Repository.Core.Repositories.ConfiguracaoConexaoRepository(client);
                            var empresaRepository = new Repository.Core.Repositories.EmpresaRepository(client);
                            var funcionarioRepository = new Repository.Core.Repositories.FuncionarioRepository(client);
                            var marcacaoRepository = new Repository.Core.Repositories.MarcacaoRepository(client);
                            var versaoRepository = new Repository.Core.Repositories.VersaoRepository(client);
                            var logRepository = new Repository.Core.Repositories.LogRepository(client);
                            var statusRepository = new Repository.Core.Repositories.StatusRepository(client);
                            // These two repositories are local here. InicializarServicoAsync then
                            // calls BuscarRepositorios again and reassigns every service field, so
                            // on success the instances built here are replaced.
                            var estabelecimentoRepRepository = new Repository.Repositories.EstabelecimentoRepRepository();
                            var equipamentoRepository = new Repository.Repositories.EquipamentoRepository();

                            _configuracaoConexaoService = new ConfiguracaoConexaoService(configuracaoConexaoRepository, logRepository, statusRepository);
                            _empresaService = new EmpresaService(empresaRepository, logRepository, configuracaoConexaoRepository, statusRepository);
                            // No employee-photo repository is passed in this path.
                            _funcionarioService = new FuncionarioService(funcionarioRepository, null, logRepository, configuracaoConexaoRepository, statusRepository);
                            _marcacaoService = new MarcacaoService(marcacaoRepository, configuracaoConexaoRepository, logRepository, statusRepository, estabelecimentoRepRepository, funcionarioRepository, equipamentoRepository);
                            _logService = new LogService(logRepository, configuracaoConexaoRepository);
                            _statusService = new StatusService(statusRepository, configuracaoConexaoRepository);

                            await InicializarServicoAsync(null);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogEventos.GravarLog(ex, "Tentativa de reconexão falhou. Nova tentativa em 5 minutos...");
                }
            };
            timerRetry.AutoReset = true;
            timerRetry.Start();
        }

        #endregion

        #region private
        /// <summary>
        /// Case-insensitive match of both manufacturer and model; any other manufacturer returns
        /// false without checking the model.
        /// </summary>
        private bool IsTopDataInnerFace(ConfiguracaoConexao configuracao)
        {
            if (configuracao.Relogio.Fabricante.ToLower() == FabricanteRelogio.TopData.ToString().ToLower())
            {
                return configuracao.Relogio.Modelo.ToLower() == Topdata.InnerFace.ToString().ToLower();
            }

            return false;
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container only on an explicit dispose, and always passes on to
            // ServiceBase.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            ServiceName = "Service1";
        }
    }
}
