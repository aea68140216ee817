/*
 * Drives one time clock through whichever of three SDK classes its model needs. The constructor
 * picks the SDK from the model string and fills MetodosUnificados with delegates, either straight
 * to SDK calls or to the adapter methods below, so callers use Metodos without branching on the
 * model. Connection state is held in _conectado. Reading Conectado, ConexaoValida or
 * VerificarConexao connects on demand through Metodos.Conectar. Desconectar clears that state and,
 * when Autenticacao is false, pushes the pending configuration. Employee sync filters the desktop
 * list against records read back as FuncionarioRep, sends inclusion and exclusion lists, and
 * writes each outcome into the employee's StatusEnvio.
 */
using Dalririo.Ponto.Rep.Connection.Connection;
using Dalririo.Ponto.Rep.Connection.Connection.Rep;
using Dalririo.Ponto.Rep.Domain.Entities;
using Dalririo.Ponto.Rep.Domain.Enum;
using Dalririo.Ponto.Rep.Infra;
using Newtonsoft.Json;
using Sdk_Inner_Rep;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Dalririo.Ponto.Rep.Connection.Rep
{

    /// <summary>
    /// Each instance owns its SDK object, connection flag and sent flags. RetornarNovaInstancia
    /// copies only the sent flags to a fresh instance.
    /// </summary>
    public sealed class RepInner : RepBase
    {

        /// <summary>
        /// Passed to RepBase together with the configuration. Nothing else in this class reads it.
        /// </summary>
        private const string _modeloAutenticacao = "plus";

        /// <summary>
        /// At most one of these three fields is non-null for a given instance. The private
        /// properties further down return the same fields.
        /// </summary>
        private InnerRepPlusSDK _plusSDK;
        private InnerRepPlus_V5 _plusSDKv5;
        private InnerRepSdk _sdk;

        /// <summary>
        /// Set to true only at the very end of a Conectar whose connector returned 0. Both Conectar
        /// and Desconectar clear it as their first step.
        /// </summary>
        private bool _conectado;

        #region | GET/SET |

        /// <summary>
        /// Reading this property has a side effect. When the flag is false it calls Conectar, so
        /// one read may open a connection, and it returns the flag as it stands afterwards.
        /// </summary>
        public bool Conectado
        {
            get
            {
                LogEventos.GravarLog("REP conectado? ", _conectado);
                if (!_conectado)
                {
                    LogEventos.GravarLog("Acionando rotina de conexão");
                    Conectar();
                }
                return _conectado;
            }
        }

        /// <summary>
        /// True as soon as Autenticacao holds. Otherwise it needs both EmpresaEnviada and
        /// FuncionariosEnviados. Desconectar only logs when this is false and carries on.
        /// </summary>
        public bool EnviaConfiguracoes => Autenticacao || (EmpresaEnviada && FuncionariosEnviados);

        /// <summary>
        /// Callers set these flags. This class only reads them and copies them into new instances.
        /// </summary>
        public bool EmpresaEnviada { get; set; }
        public bool FuncionariosEnviados { get; set; }

        /// <summary>
        /// With Autenticacao set and no CPF, this returns false without ever attempting a
        /// connection. Otherwise it defers to Conectado, which may connect.
        /// </summary>
        public override bool ConexaoValida
        {
            get
            {
                if (Autenticacao && Cpf == null)
                {
                    LogEventos.GravarLog("CPF do responsável na empresa ", EmpresaVinculada, " não encontrado. Verifique se a empresa está vinculada ao relógio e se há um CPF cadastrado para essa empresa");
                    return false;
                }

                return Conectado;
            }
        }

        /// <summary>
        /// Assigned only in the constructor, so the SDK binding cannot change for the life of the
        /// instance.
        /// </summary>
        public MetodosUnificados Metodos { get; private set; }

        private InnerRepPlusSDK SdkPlus => _plusSDK;
        private InnerRepPlus_V5 SdkPlusv5 => _plusSDKv5;
        private InnerRepSdk Sdk => _sdk;
        #endregion

        /// <summary>
        /// Passed as the final argument of every parameter-setting call on each SDK.
        /// </summary>
        private const int _pingAtivado = 0;

        #region Construtor
        /// <summary>
        /// The model decides which SDK is created and which delegates are bound. A configuration
        /// change needs a new instance, as RetornarNovaInstancia does.
        /// </summary>
        public RepInner(ConfiguracaoConexao configuracao)
            : base(configuracao, _modeloAutenticacao)
        {
            // A blank or whitespace password is replaced in place with a fixed marker string.
            // Conexao is a reference type, so anyone holding the same configuration sees the
            // change too.
            if (String.IsNullOrWhiteSpace(configuracao.Conexao.Senha))
                configuracao.Conexao.Senha = "**AUTENTICACAO**";

            // Exactly one SDK field is created here and Metodos is bound to its calls. The others
            // stay null, and methods for another model rely on that field.
            switch (configuracao.Relogio.Modelo)
            {
                // Matching on the model string is exact and case-sensitive. Any other value, null
                // included, falls through to the InnerRepSdk branch.
                case "InnerRepPlus":
                case "InnerPonto4":
                    _plusSDK = new InnerRepPlusSDK();
                    Metodos = new MetodosUnificados
                    {
                        Conectar = ConfigurarParametrosComunicacao,
                        DefinirPortaComunicacao = _plusSDK.DefinirPortaComunicacao,
                        SolicitarMarcacao = _plusSDK.SolicitarRegistrosNsr,
                        ReceberMarcacao = _plusSDK.ReceberRegistro,
                        LerMarcacao = _plusSDK.LerRegistro,
                        FinalizarLeitura = _plusSDK.FinalizarLeituraRegistros,
                        VersaoFirmware = _plusSDK.LerVersaoFirmware,
                        EnviarHorarioVerao = InnerPlusEnviarHorarioVerao,
                        EnviarRelogio = _plusSDK.EnviarRelogio,
                        LerStatusPapel = InnerPlusPegarStatusPapel,
                        SolicitarListaEmpregados = _plusSDK.SolicitarListaEmpregados,
                        LerQuantidadeEmpregados = _plusSDK.LerQuantidadeEmpregados,
                        RetornarFuncionario = InnerPlusLerFuncionario,
                        EnviarEmpresa = InnerPlusEnviarEmpregador,
                        EnviarFuncionarios = InnerPlusIntegrarFuncionario,
                        RetornarVersaoFirmware = _plusSDK.LerVersaoFirmware,
                        RetornarNumeroSerie = _plusSDK.LerNumeroSerie,
                        RetornarNsrAtual = RetornarNsrAtual
                    };
                    break;
                case "InnerRepPlusV5":
                    _plusSDKv5 = new InnerRepPlus_V5();
                    Metodos = new MetodosUnificados
                    {
                        Conectar = InnerPlusv5DefinirParametrosComunicacao,
                        DefinirPortaComunicacao = _plusSDKv5.DefinirPortaComunicacao,
                        SolicitarMarcacao = _plusSDKv5.SolicitarRegistrosNsr,
                        ReceberMarcacao = _plusSDKv5.ReceberRegistro,
                        LerMarcacao = _plusSDKv5.LerRegistro,
                        FinalizarLeitura = _plusSDKv5.FinalizarLeituraRegistros,
                        VersaoFirmware = _plusSDKv5.LerVersaoFirmware,
                        EnviarHorarioVerao = InnerPlusv5EnviarHorarioVerao,
                        EnviarRelogio = _plusSDKv5.EnviarRelogio,
                        LerStatusPapel = InnerPlusv5PegarStatusPapel,
                        SolicitarListaEmpregados = _plusSDKv5.SolicitarListaFuncionarios,
                        LerQuantidadeEmpregados = _plusSDKv5.LerQuantidadeFuncionarios,
                        RetornarFuncionario = InnerPlusv5LerFuncionario,
                        EnviarEmpresa = InnerPlusv5EnviarEmpregador,
                        EnviarFuncionarios = InnerPlusv5IntegrarFuncionario,
                        RetornarVersaoFirmware = _plusSDKv5.LerVersaoFirmware,
                        RetornarNumeroSerie = _plusSDKv5.LerNumeroSerie
                    };
                    break;
                default:
                    _sdk = new InnerRepSdk();
                    Metodos = new MetodosUnificados
                    {
                        Conectar = InnerSdkConfigurarParametrosComunicacao,
                        DefinirPortaComunicacao = _sdk.DefinePortaComunicacao,
                        SolicitarMarcacao = _sdk.SolicitaRegistrosNsr,
                        ReceberMarcacao = _sdk.RecebeRegistro,
                        LerMarcacao = _sdk.LeRegistro,
                        FinalizarLeitura = _sdk.FinalizaLeituraRegistros,
                        VersaoFirmware = _sdk.LeVersaoFirmware,
                        EnviarHorarioVerao = InnerSdkEnviarHorarioVerao,
                        EnviarRelogio = _sdk.EnviaRelogio,
                        LerStatusPapel = InnerSdkPegarStatusPapel,
                        SolicitarListaEmpregados = _sdk.SolicitaListaEmpregados,
                        LerQuantidadeEmpregados = _sdk.LeQuantidadeEmpregados,
                        RetornarFuncionario = InnerSdkLerFuncionario,
                        EnviarEmpresa = InnerSdkEnviarEmpregador,
                        EnviarFuncionarios = InnerSdkIntegrarFuncionario,
                        RetornarVersaoFirmware = _sdk.LeVersaoFirmware,
                        RetornarNumeroSerie = _sdk.LeNumeroSerie
                    };
                    break;
            }
        } 
        #endregion

        /// <summary>
        /// Returns the Conectado result, which may trigger a connection attempt. The acao text is
        /// used only in the failure log.
        /// </summary>
        public bool VerificarConexao(string acao)
        {
            if (!Conectado)
            {
                LogEventos.GravarLog("Ocorreu um erro na comunicação com o relógio para ", acao);
                return false;
            }
            else return true;
        }

        /// <summary>
        /// Builds the connection through the bound connector and then sets the port when one is
        /// configured. It returns nothing, so callers learn the outcome from Conectado.
        /// </summary>
        public void Conectar()
        {
            // Clearing the flag first means that any early return below leaves the instance marked
            // as disconnected.
            _conectado = false;

            // Only the first three digits of the CPF reach the log, and the rest is masked. A
            // missing CPF leaves them blank, and the connector below then fails the connection.
            LogEventos.GravarLog("Conectando no relógio com IP: ", Ip, " porta: ", Porta, " senha: ", "******", Autenticacao ? " (CPF: " + Cpf?.Substring(0, 3) + ".***.***-**)" : string.Empty);

            // retorno is null when Metodos is null or when a plus-family connector found no CPF.
            // Any nonzero value is an SDK error code.
            var retorno = Metodos?.Conectar();

            if (retorno == null || retorno != 0)
            {
                if (retorno != null)
                    LogEventos.GravarLog("Ocorreu um erro na conexão com o relógio IP ", Ip, ". Erro: ", (InnerRepPlusSDK.ParametrosComunicacao)retorno.Value);
                else
                    LogEventos.GravarLog("Parâmetros inválidos para conexão.");
                return;
            }

            // When Porta is 0 or negative, the SDK keeps its own default port. The port call's
            // result is only logged, and a nonzero return still leads to _conectado = true.
            if (Porta > 0)
            {
                LogEventos.GravarLog("Setando porta informada para conexão: ", Porta);
                retorno = Metodos.DefinirPortaComunicacao(Porta);
                LogEventos.GravarLog("Retorno da configuração de porta: ", (InnerRepPlusSDK.ParametrosComunicacao)retorno.Value);
            }
            
            // This line is reached only after a zero connector result. For the plus paths that
            // requires a non-null Cpf.
            LogEventos.GravarLog("Conexão definida para o IP ", Ip, ". ", Autenticacao ? "(CPF: " + Cpf.Substring(0, 3) + ".***.***-**)" : string.Empty);

            _conectado = true;
        }

        /// <summary>
        /// Closes the session and, when Autenticacao is false, sends the accumulated configuration
        /// through Sdk. It returns false on an SDK error or an exception.
        /// </summary>
        public bool Desconectar()
        {
            LogEventos.GravarLog("Finalizando conexão");
            try
            {
                // Cleared before anything else, so even a failed disconnect forces a fresh
                // Conectar on the next Conectado read.
                _conectado = false;

                // The model matching the InnerRepBio enum name returns here with no configuration
                // sent.
                if (Modelo == Domain.Enum.Topdata.InnerRepBio.ToString())
                    return true;

                if (!EnviaConfiguracoes)
                    LogEventos.GravarLog("Para enviar as configurações do Inner Rep Bio é necessário enviar empresa e funcionários");

                // This send uses Sdk, which only the default branch of the constructor creates. It
                // is the only place in this class where EnviaConfiguracoes is called on that SDK.
                if (!Autenticacao)
                {
                    var retorno = Sdk.EnviaConfiguracoes();
                    if (retorno != 0)
                    {
                        LogEventos.GravarLog("Ocorreu um erro ao enviar as configurações ao relógio. Retorno SDK: ", (InnerRepSdk.ResultadoComunicacaoEnum)retorno);
                        return false;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                LogEventos.GravarLog(ex, "Ocorreu uma exceção ao encerrar a conexão do relógio");
                return false;
            }
        }

        /// <summary>
        /// Builds from the same ConfiguracaoConexao, so the model and SDK choice are repeated.
        /// _conectado is not copied, so the new instance connects on its first Conectado read.
        /// </summary>
        public RepInner RetornarNovaInstancia()
        {
            return new RepInner(ConfiguracaoConexao)
            {
                EmpresaEnviada = EmpresaEnviada,
                FuncionariosEnviados = FuncionariosEnviados
            };
        }

        #region Utilidades

        /// <summary>
        /// Reads the last NSR through _plusSDK, which only the InnerRepPlus and InnerPonto4 branch
        /// creates. A string that is not a number yields 0.
        /// </summary>
        public long RetornarNsrAtual()
        {
            if (!long.TryParse(_plusSDK.LerNumUltimoNsr(), out long retorno))
                retorno = 0;
            return retorno;
        }

        /// <summary>
        /// Returns the employees that still need to be sent. An inclusion stays unless some clock
        /// record is identical to it. An exclusion is added once for each clock record with the
        /// same Pis. Example: desktop I(Pis 1) and E(Pis 2), clock holds an identical Pis 1 and one
        /// Pis 2 record, so only E(Pis 2) comes back.
        /// </summary>
        public List<Funcionario> FiltrarFuncionarios(List<Funcionario> funcionarios, List<FuncionarioRep> funcionariosRep)
        {
            var listFiltrada = new List<Funcionario>();

            // Entries whose Tipo is neither 'I' nor 'E' are left out of the result.
            var funcionariosIncluir = funcionarios.Where(x => x.Tipo == 'I').ToList();
            var funcionariosExcluir = funcionarios.Where(x => x.Tipo == 'E').ToList();

            foreach (var funcionarioDsk in funcionariosIncluir)
            {
                var atualizarFuncionario = false;
                foreach (var funcionario in funcionariosRep)
                {
                    // CompararCadastro returns true when the records differ, not when they match. An
                    // identical record on the clock leaves the employee out of the list.
                    if (!funcionario.CompararCadastro(funcionarioDsk))
                    {
                        atualizarFuncionario = true;
                        break;
                    }
                }

                if (!atualizarFuncionario)
                {
                    LogEventos.GravarLog($"Funcionário inclusão: {funcionarioDsk.Pis} - {funcionarioDsk.Nome}");
                    listFiltrada.Add(funcionarioDsk);
                }
            }

            foreach (var funcionarioDsk in funcionariosExcluir)
            {
                // An exclusion with no matching Pis on the clock is dropped. Two clock records
                // with that Pis add the same employee twice.
                var cadastrosRelogio = funcionariosRep.Where(x => x.Pis == funcionarioDsk.Pis);
                foreach (var funcionario in cadastrosRelogio)
                {
                    LogEventos.GravarLog($"Funcionário exclusão: {funcionarioDsk.Pis} - {funcionarioDsk.Nome}");
                    listFiltrada.Add(funcionarioDsk);
                }
            }

            return listFiltrada;
        }
        #endregion

        #region Inner Rep Plus

        #region Métodos

        /// <summary>
        /// Returning null when there is no CPF makes Conectar log "Parâmetros inválidos" and stop
        /// without calling the SDK.
        /// </summary>
        private int? ConfigurarParametrosComunicacao()
        {
            if (Cpf != null)
                return _plusSDK.DefinirParametrosComunicacao(Cpf, Ip, Senha, _pingAtivado);
            else return null;
        }

        /// <returns>True se a configuração foi enviada para o relógio</returns>
        private bool InnerPlusEnviarHorarioVerao(DateTime dataInicio, DateTime dataFim)
        {
            // Substring(2) drops the first two digits of a four-digit year, so a year ending in 07
            // is sent as 7. Days and months are sent as they are.
            var retorno = _plusSDK.DefinirHorarioVeraoSemMinutos(
                    dataInicio.Day, dataInicio.Month, int.Parse(dataInicio.Year.ToString().Substring(2)),
                    dataFim.Day, dataFim.Month, int.Parse(dataFim.Year.ToString().Substring(2))
                    );

            // Defining the period and sending it are separate SDK calls. A failed define stops
            // before anything is sent to the clock.
            if (retorno != 0)
            {
                LogEventos.GravarLog("Ocorreu um erro ao definir o horário de verão do relógio. ", (InnerRepPlusSDK.HorarioVerao)retorno);
                return false;
            }

            LogEventos.GravarLog("Enviando horário de verão");
            retorno = _plusSDK.EnviarHorarioVerao();

            if (retorno != 0)
            {
                LogEventos.GravarLog("Ocorreu um erro ao enviar o horário de verão do relógio. ", (InnerRepPlusSDK.ResultadoComunicacaoEnum)retorno);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Codes 0 to 3 all map to printer-off. For example, 5 returns CODIGO_PAPER_NEAR_END, and
        /// any code outside 0 to 7 returns the paper-error value.
        /// </summary>
        private StatusPapelBobina InnerPlusPegarStatusPapel()
        {
            switch (_plusSDK.LerStatusPapel())
            {
                case 0:
                case 1:
                case 2:
                case 3:
                    return StatusPapelBobina.CODIGO_IMPRESSORA_OFF;
                case 4: return StatusPapelBobina.CODIGO_COVER_OFF;
                case 5: return StatusPapelBobina.CODIGO_PAPER_NEAR_END;
                case 6: return StatusPapelBobina.CODIGO_PAPER_OUT;
                case 7: return StatusPapelBobina.CODIGO_NONE;
                default: return StatusPapelBobina.CODIGO_STATUS_PAPER_ERROR;
            }
        }

        /// <summary>
        /// The position call must come before the constructor, because FuncionarioRep reads the
        /// fields of whichever employee the SDK currently points at.
        /// </summary>
        private FuncionarioRep InnerPlusLerFuncionario(int posicao)
        {
            _plusSDK.LerPosicaoEmpregado(posicao);
            return new FuncionarioRep(_plusSDK);
        }

        /// <summary>
        /// Sends three calls in order: employer, then location, then the actual send. Each returns
        /// false at the first nonzero code, so a later step never runs after a failure.
        /// </summary>
        private bool InnerPlusEnviarEmpregador(Empresa empresa, string numeroInscricao, int tipoIdentificador)
        {
            LogEventos.GravarLog("Definindo empregador ", empresa.RazaoSocial, ", ", numeroInscricao);
            
            // The third argument is twelve '0' characters, the same text the InnerRepSdk path
            // passes as a literal.
            var retorno = _plusSDK.DefinirEmpregador(empresa.RazaoSocial, numeroInscricao, "".PadLeft(12, '0'), tipoIdentificador);
            if (retorno != 0)
            {
                LogEventos.GravarLog("Ocorreu um erro ao definir as configurações de empresa. ", (InnerRepPlusSDK.CadastroEmpregador)retorno);
                return false;
            }

            LogEventos.GravarLog("Definindo local ", empresa.Local);
            retorno = _plusSDK.DefinirLocal(empresa.Local);

            if (retorno != 0)
            {
                LogEventos.GravarLog("Ocorreu um erro ao definir o local. ", (InnerRepPlusSDK.ConfigInnerRep)retorno);
                return false;
            }

            LogEventos.GravarLog("Enviando empregador");
            retorno = _plusSDK.EnviarEmpregador();

            if (retorno != 0)
            {
                LogEventos.GravarLog("Ocorreu um erro ao enviar o empregador. ", (InnerRepPlusSDK.ResultadoComunicacaoEnum)retorno);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns false both when the filtered list is empty and on a send failure, so callers
        /// cannot tell those two cases apart by the result. Single-item failures only change
        /// StatusEnvio.
        /// </summary>
        private bool InnerPlusIntegrarFuncionario(List<Funcionario> funcionarios, List<FuncionarioRep> funcionariosRep)
        {
            LogEventos.GravarLog("Integrar funcionários");

            // The filtered list replaces the parameter. Any entries dropped by the filter keep
            // their previous StatusEnvio.
            funcionarios = FiltrarFuncionarios(funcionarios, funcionariosRep);
            if (funcionarios.Count == 0)
            {
                LogEventos.GravarLog("Não contém funcionários para integração");
                return false;
            }

            var retorno = 0;

            // The list is created only when at least one inclusion exists. An exclusion-only sync
            // skips the whole block.
            if (funcionarios.Where(x => x.Tipo == 'I').ToList().Count > 0)
            {
                _plusSDK.InicializarListaEmpregados();

                foreach (var funcionario in funcionarios.Where(x => x.Tipo == 'I'))
                {
                    // The same badge text goes into all three credential arguments.
                    var cracha = funcionario.CodigoRelogio.ToString();

                    LogEventos.GravarLog(
                        "Funcionário: ", funcionario.Nome, funcionario.Pis,
                        cracha,
                        ConexaoBase.ReduzirNomeFuncionario(funcionario.Nome, 16)
                        );

                    retorno = _plusSDK.IncluirEmpregadosLista(
                        funcionario.Nome, funcionario.Pis.ToString(),
                        cracha, cracha, cracha,
                        ConexaoBase.ReduzirNomeFuncionario(funcionario.Nome, 16), funcionario.SenhaRelogio, false
                        );
                    // A rejected employee is marked ERRO but stays out of the list, and the loop
                    // goes on with the others.
                    if (retorno != 0)
                    {
                        LogEventos.GravarLog("Erro ao incluir o funcionário na lista: ", funcionario.Matricula, " - ", funcionario.Nome, " - ", funcionario.Pis, " - ", (InnerRepPlusSDK.InclusaoEmpregado)retorno);
                        funcionario.StatusEnvio = StatusEnvioRep.ERRO;
                    }
                    else funcionario.StatusEnvio = StatusEnvioRep.SUCESSO;
                }

                LogEventos.GravarLog("Enviando lista");

                // Positive returns are retried every 10 ms, up to 500 more calls, or about 5 s of
                // sleep. A negative or zero return ends the loop at once.
                retorno = _plusSDK.EnviarListaIndividualEmpregados();

                int waiting = 0;
                while (retorno > 0 && waiting < 500)
                {
                    Thread.Sleep(10);
                    retorno = _plusSDK.EnviarListaIndividualEmpregados();
                    waiting++;
                }

                // Any remaining nonzero code marks every inclusion ERRO, overwriting earlier
                // SUCESSO marks, and skips the exclusion step entirely.
                if (retorno != 0)
                {
                    foreach (var funcionario in funcionarios.Where(x => x.Tipo == 'I'))
                        funcionario.StatusEnvio = StatusEnvioRep.ERRO;
                    LogEventos.GravarLog("Ocorreu um erro ao enviar a lista de funcionários. Retorno SDK: ", (InnerRepPlusSDK.ResultadoComunicacaoEnum)retorno);
                    return false;
                }
            }

            // With ExcluiFuncionario off, exclusion entries are neither sent nor have their
            // StatusEnvio changed.
            if (ConfiguracaoConexao.Envios.ExcluiFuncionario)
            {
                if (funcionarios.Where(x => x.Tipo == 'E').ToList().Count > 0)
                {
                    // Both the employee list and the PIS exclusion list are reset before anything
                    // is queued.
                    _plusSDK.InicializarListaEmpregados();
                    _plusSDK.InicializarListaPisEmpregadosExclusao();

                    foreach (var funcionario in funcionarios.Where(x => x.Tipo == 'E'))
                    {
                        // The exclusion list is keyed by Pis, converted to text.
                        retorno = _plusSDK.IncluirPisEmpregadoListaExclusao(funcionario.Pis.ToString());
                        if (retorno != 0)
                        {
                            LogEventos.GravarLog("Erro ao remover CPF/PIS: ", funcionario.Pis, ". Erro: ", retorno);
                            funcionario.StatusEnvio = StatusEnvioRep.ERRO;
                        }
                        else funcionario.StatusEnvio = StatusEnvioRep.SUCESSO;
                    }

                    retorno = _plusSDK.EnviarListaExclusaoEmpregados();
                    int waiting = 0;
                    // Uses the same retry rule as the inclusion send: positive codes are retried
                    // every 10 ms, up to 500 times.
                    while (retorno > 0 && waiting < 500)
                    {
                        Thread.Sleep(10);
                        retorno = _plusSDK.EnviarListaExclusaoEmpregados();
                        waiting++;
                    }

                    if (retorno != 0)
                    {
                        foreach (var funcionario in funcionarios.Where(x => x.Tipo == 'E'))
                            funcionario.StatusEnvio = StatusEnvioRep.ERRO;
                        LogEventos.GravarLog("Ocorreu um erro ao excluir a lista de funcionários. ", (InnerRepPlusSDK.ResultadoComunicacaoEnum)retorno);
                        return false;
                    }
                }
            }

            return true;
        }

        #endregion

        #endregion

        #region Inner Rep Plus V5

        #region Métodos
        /// <summary>
        /// Same contract as ConfigurarParametrosComunicacao, with null for a missing CPF, but it
        /// calls the V5 SDK.
        /// </summary>
        private int? InnerPlusv5DefinirParametrosComunicacao()
        {
            if (Cpf != null)
                return SdkPlusv5.DefinirParametrosComunicacao(Cpf, Ip, Senha, _pingAtivado);
            else return null;
        }

        /// <returns>True se a configuração foi enviada para o relógio</returns>
        private bool InnerPlusv5EnviarHorarioVerao(DateTime dataInicio, DateTime dataFim)
        {
            // Uses the same two-digit year as the plus path, followed by the same separate define
            // and send steps.
            var retorno = SdkPlusv5.DefinirHorarioVeraoSemMinutos(
                    dataInicio.Day, dataInicio.Month, int.Parse(dataInicio.Year.ToString().Substring(2)),
                    dataFim.Day, dataFim.Month, int.Parse(dataFim.Year.ToString().Substring(2))
                    );

            if (retorno != 0)
            {
                LogEventos.GravarLog("Ocorreu um erro ao definir o horário de verão do relógio. ", (InnerRepPlus_V5.HorarioVerao)retorno);
                return false;
            }

            LogEventos.GravarLog("Enviando horário de verão");
            retorno = SdkPlusv5.EnviarHorarioVerao();

            if (retorno != 0)
            {
                LogEventos.GravarLog("Ocorreu um erro ao enviar o horário de verão do relógio. ", (InnerRepPlus_V5.ResultadoComunicacaoEnum)retorno);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The status codes map exactly as in the plus SDK, with 0 to 3 meaning printer-off.
        /// </summary>
        private StatusPapelBobina InnerPlusv5PegarStatusPapel()
        {
            switch (SdkPlusv5.LerStatusPapel())
            {
                case 0:
                case 1:
                case 2:
                case 3:
                    return StatusPapelBobina.CODIGO_IMPRESSORA_OFF;
                case 4: return StatusPapelBobina.CODIGO_COVER_OFF;
                case 5: return StatusPapelBobina.CODIGO_PAPER_NEAR_END;
                case 6: return StatusPapelBobina.CODIGO_PAPER_OUT;
                case 7: return StatusPapelBobina.CODIGO_NONE;
                default: return StatusPapelBobina.CODIGO_STATUS_PAPER_ERROR;
            }
        }

        /// <summary>
        /// Positions the SDK first, because the V5 FuncionarioRep constructor reads the current
        /// employee, including LerCPF into Pis.
        /// </summary>
        private FuncionarioRep InnerPlusv5LerFuncionario(int posicao)
        {
            SdkPlusv5.LerPosicaoFuncionario(posicao);
            return new FuncionarioRep(SdkPlusv5);
        }

        /// <summary>
        /// Runs employer, then location, then send, in the same order and with the same failure
        /// exits as the plus version.
        /// </summary>
        private bool InnerPlusv5EnviarEmpregador(Empresa empresa, string numeroInscricao, int tipoIdentificador)
        {
            LogEventos.GravarLog("Definindo empregador ", empresa.RazaoSocial, ", ", numeroInscricao);
            
            var retorno = SdkPlusv5.DefinirEmpregador(empresa.RazaoSocial, numeroInscricao, "".PadLeft(12, '0'), tipoIdentificador);
            if (retorno != 0)
            {
                LogEventos.GravarLog("Ocorreu um erro ao definir as configurações de empresa. ",(InnerRepPlus_V5.CadastroEmpregador)retorno);
                return false;
            }

            LogEventos.GravarLog("Definindo local ", empresa.Local);
            retorno = SdkPlusv5.DefinirLocal(empresa.Local);

            if (retorno != 0)
            {
                LogEventos.GravarLog("Ocorreu um erro ao definir o local. ", (InnerRepPlus_V5.ConfigInnerRep)retorno);
                return false;
            }

            LogEventos.GravarLog("Enviando empregador");
            retorno = SdkPlusv5.EnviarEmpregador();

            if (retorno != 0)
            {
                LogEventos.GravarLog("Ocorreu um erro ao enviar o empregador. ",(InnerRepPlus_V5.ResultadoComunicacaoEnum)retorno);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Follows the plus flow step by step, but uses the V5 Funcionarios calls and a CPF-keyed
        /// exclusion list.
        /// </summary>
        private bool InnerPlusv5IntegrarFuncionario(List<Funcionario> funcionarios, List<FuncionarioRep> funcionariosRep)
        {
            LogEventos.GravarLog("Integrar funcionários");

            // The comparison goes through FuncionarioRep.Pis, which the V5 reader filled from the
            // CPF field.
            funcionarios = FiltrarFuncionarios(funcionarios, funcionariosRep);
            if (funcionarios.Count == 0)
            {
                LogEventos.GravarLog("Não contém funcionários para integração");
                return false;
            }

            var retorno = 0;
            if (funcionarios.Where(x => x.Tipo == 'I').ToList().Count > 0)
            {
                SdkPlusv5.InicializarListaFuncionarios();
                foreach (var funcionario in funcionarios.Where(x => x.Tipo == 'I'))
                {
                    var cracha = funcionario.CodigoRelogio.ToString();

                    LogEventos.GravarLog(
                        "Funcionário: ", funcionario.Nome, funcionario.Pis,
                        cracha,
                        ConexaoBase.ReduzirNomeFuncionario(funcionario.Nome, 16)
                        );

                    retorno = SdkPlusv5.IncluirFuncionariosLista(
                        funcionario.Nome, funcionario.Pis.ToString(),
                        cracha, cracha, cracha,
                        ConexaoBase.ReduzirNomeFuncionario(funcionario.Nome, 16), funcionario.SenhaRelogio, false
                        );
                    if (retorno != 0)
                    {
                        LogEventos.GravarLog("Erro ao incluir o funcionário na lista: ", funcionario.Matricula, " - ", funcionario.Nome, " - ", funcionario.Pis, " - ", (InnerRepPlus_V5.InclusaoFuncionario)retorno);
                        funcionario.StatusEnvio = StatusEnvioRep.ERRO;
                    }
                    else funcionario.StatusEnvio = StatusEnvioRep.SUCESSO;
                }

                LogEventos.GravarLog("Enviando lista");
                // Unlike the plus path, this send has no retry loop. On failure every inclusion is
                // marked ERRO, as the device accepted none of the list.
                retorno = SdkPlusv5.EnviarListaIndividualFuncionarios();
                if (retorno != 0)
                {
                    foreach (var funcionario in funcionarios.Where(x => x.Tipo == 'I'))
                        funcionario.StatusEnvio = StatusEnvioRep.ERRO;
                    LogEventos.GravarLog("Ocorreu um erro ao enviar a lista de funcionários. Retorno SDK: ", (InnerRepPlus_V5.ResultadoComunicacaoEnum)retorno);
                    return false;
                }
            }

            if (ConfiguracaoConexao.Envios.ExcluiFuncionario)
            {
                if (funcionarios.Where(x => x.Tipo == 'E').ToList().Count > 0)
                {
                    SdkPlusv5.InicializarListaFuncionarios();
                    SdkPlusv5.InicializarListaCpfFuncionariosExclusao();

                    foreach (var funcionario in funcionarios.Where(x => x.Tipo == 'E'))
                    {
                        // The employee's Pis value is what gets queued into the CPF exclusion
                        // list.
                        retorno = SdkPlusv5.IncluirCpfFuncionarioListaExclusao(funcionario.Pis.ToString());
                        if (retorno != 0)
                        {
                            LogEventos.GravarLog("Erro ao remover CPF: ", funcionario.Pis, ". Erro: ", retorno);
                            funcionario.StatusEnvio = StatusEnvioRep.ERRO;
                        }
                        else funcionario.StatusEnvio = StatusEnvioRep.SUCESSO;
                    }

                    // This send has no retry. On failure every exclusion is marked ERRO.
                    retorno = SdkPlusv5.EnviarListaExclusaoFuncionarios();
                    if (retorno != 0)
                    {
                        foreach (var funcionario in funcionarios.Where(x => x.Tipo == 'E'))
                            funcionario.StatusEnvio = StatusEnvioRep.ERRO;
                        LogEventos.GravarLog("Ocorreu um erro ao excluir a lista de funcionários. ", (InnerRepPlus_V5.ResultadoComunicacaoEnum)retorno);
                        return false;
                    }
                }
            }

            return true;
        }

        #endregion

        #endregion

        #region Inner Rep Sdk

        #region Metodos
        /// <summary>
        /// Needs no CPF and never returns null, so Conectar's null branch cannot occur for this
        /// model.
        /// </summary>
        private int? InnerSdkConfigurarParametrosComunicacao()
        {
            return _sdk.DefineParametrosComunicacao(Ip, Senha, _pingAtivado);
        }

        /// <returns>True se a configuração foi enviada para o relógio</returns>
        private bool InnerSdkEnviarHorarioVerao(DateTime dataInicio, DateTime dataFim)
        {
            // This model has a single configuration call with no separate send, and the error is
            // cast to the communication enum.
            var retorno = _sdk.ConfiguraHorarioVeraoSemMinutos(
                    dataInicio.Day, dataInicio.Month, int.Parse(dataInicio.Year.ToString().Substring(2)),
                    dataFim.Day, dataFim.Month, int.Parse(dataFim.Year.ToString().Substring(2))
                    );

            if (retorno != 0)
            {
                LogEventos.GravarLog("Ocorreu um erro ao definir o horário de verão do relógio. ", (InnerRepSdk.ResultadoComunicacaoEnum)retorno);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only codes 0 and 1 have their own result. Every other code, 2 and 3 included, maps to
        /// the paper-error value.
        /// </summary>
        private StatusPapelBobina InnerSdkPegarStatusPapel()
        {
            switch (_sdk.LeStatusImpressora1())
            {
                case 0:
                    return StatusPapelBobina.CODIGO_IMPRESSORA_OFF;
                case 1:
                    return StatusPapelBobina.CODIGO_PAPER_OUT;
                case 2:
                case 3:
                default:
                    return StatusPapelBobina.CODIGO_STATUS_PAPER_ERROR;
            }
        }

        /// <summary>
        /// Like the other readers, it loads the position into the SDK before constructing from it.
        /// Proximity card and keypad stay 0 for this model.
        /// </summary>
        private FuncionarioRep InnerSdkLerFuncionario(int posicao)
        {
            _sdk.LeDadosEmpregados(posicao);
            return new FuncionarioRep(_sdk);
        }

        /// <summary>
        /// Sets location before employer, the reverse of the plus order. Nothing is pushed to the
        /// clock here, because sending happens in Desconectar through EnviaConfiguracoes.
        /// </summary>
        private bool InnerSdkEnviarEmpregador(Empresa empresa, string numeroInscricao, int tipoIdentificador)
        {
            LogEventos.GravarLog("Definindo local ", empresa.Local);
            
            // The fixed string arguments are passed through to the SDK exactly as written.
            var retorno = _sdk.ConfiguraInnerRep(empresa.Local, "123456", "123456", "123456", "01 02 03 04 05 06 07 08 09 10 11 12 13 14 15 16");

            if (retorno != 0)
            {
                LogEventos.GravarLog("Ocorreu um erro ao tentar configurar o local da empresa. ", ((InnerRepSdk.ConfigInnerRep)retorno).ToString());
                return false;
            }

            LogEventos.GravarLog("Definindo empregador ", empresa.RazaoSocial, ", ", numeroInscricao);
            
            retorno = _sdk.ConfiguraEmpregador(empresa.RazaoSocial, numeroInscricao, "000000000000", tipoIdentificador);

            if (retorno != 0)
            {
                LogEventos.GravarLog("Ocorreu um erro ao tentar enviar a empresa. ", ((InnerRepSdk.CadastroEmpregador)retorno).ToString());
                return false;
            }

            LogEventos.GravarLog("Empresa " + empresa.RazaoSocial.ToUpper() + " enviada");
            return true;
        }

        /// <summary>
        /// Skips FiltrarFuncionarios and ignores funcionariosRep. Every entry is queued whatever
        /// its Tipo, and nothing is sent here.
        /// </summary>
        private bool InnerSdkIntegrarFuncionario(List<Funcionario> funcionarios, List<FuncionarioRep> funcionariosRep)
        {
            var funcionariosComErro = 0;
            var resultado = 0;
            LogEventos.GravarLog("Inicializando lista de envio");
            // Starts from an empty list so that entries from an earlier call are not queued again.
            Sdk.LimpaListaEmpregados();

            foreach (var funcionario in funcionarios)
            {
                // The flag passed in the fifth position is true here, unlike the false given to
                // the other SDKs.
                resultado = _sdk.IncluiEmpregadoLista(funcionario.Nome, funcionario.Pis.ToString(),
                    funcionario.CodigoRelogio.ToString(), ConexaoBase.ReduzirNomeFuncionario(funcionario.Nome, 16), true, funcionario.SenhaRelogio, false);
                if (resultado != 0)
                {
                    LogEventos.GravarLog("Erro ao enviar: ", funcionario.Matricula, " - ", funcionario.Nome, " - ", funcionario.Pis, " - ", ((InnerRepSdk.InclusaoEmpregado)resultado).ToString());
                    funcionariosComErro++;
                    funcionario.StatusEnvio = StatusEnvioRep.ERRO;
                }
                else
                    funcionario.StatusEnvio = StatusEnvioRep.SUCESSO;
            }

            // A single failed item clears the whole list and returns false. Items already marked
            // SUCESSO keep that mark even though they were cleared.
            if (funcionariosComErro > 0)
            {
                Sdk.LimpaListaEmpregados();
                return false;
            }
            else
                ConfiguracaoConexao.Envios.ForcaEnviaEmpresa = true;

            return true;
        }
        #endregion

        #endregion

        #region Tipos
        /// <summary>
        /// Gives one shape to all three SDKs. Each member is either a direct SDK method group or an
        /// adapter bound to the instance, and members a branch does not assign stay null.
        /// </summary>
        public class MetodosUnificados
        {
            /// <summary>
            /// A nullable result lets an adapter report that no call was made, as opposed to an SDK
            /// error code.
            /// </summary>
            public Func<int?> Conectar { get; set; }
            public Func<int, int> DefinirPortaComunicacao { get; set; }
            public Func<int, int> SolicitarMarcacao { get; set; }
            public Func<int> ReceberStatus { get; set; }
            public Func<int> ReceberMarcacao { get; set; }
            public Func<string> LerMarcacao { get; set; }
            public Action FinalizarLeitura { get; set; }
            public Func<string> VersaoFirmware { get; set; }

            #region Envios
            public Func<DateTime, DateTime, bool> EnviarHorarioVerao { get; set; }
            public Func<int> EnviarRelogio { get; set; }
            #endregion

            #region Solicitação
            public Func<int> SolicitarRelogio { get; set; }
            public Func<int> SolicitarStatusPapel { get; set; }
            public Func<StatusPapelBobina> LerStatusPapel { get; set; }
            #endregion

            #region Funcionários
            public Func<int> SolicitarListaEmpregados { get; set; }
            public Func<int> LerQuantidadeEmpregados { get; set; }
            /// <summary>
            /// Takes a position and returns the employee read at that position. It relies on
            /// SolicitarListaEmpregados having been called first so the SDK has data to read.
            /// </summary>
            public Func<int, FuncionarioRep> RetornarFuncionario { get; set; }
            public Func<Empresa, string, int, bool> EnviarEmpresa { get; set; }
            /// <summary>
            /// Both plus families filter the list against the clock records. The InnerRepSdk
            /// binding ignores the second list.
            /// </summary>
            public Func<List<Funcionario>, List<FuncionarioRep>, bool> EnviarFuncionarios { get; set; }
            #endregion

            public Func<string> RetornarVersaoFirmware { get; set; } 
            public Func<string> RetornarNumeroSerie { get; set; }
            /// <summary>
            /// Assigned only in the InnerRepPlus and InnerPonto4 branch. Check it for null before
            /// calling it on other models.
            /// </summary>
            public Func<long> RetornarNsrAtual { get; set; }
        }

        /// <summary>
        /// A snapshot of one employee as read from the clock. It is compared with desktop records
        /// through CompararCadastro.
        /// </summary>
        public class FuncionarioRep
        {
            /// <summary>
            /// A null SDK leaves every property at its default. Each numeric field that fails to
            /// parse becomes 0 instead of throwing.
            /// </summary>
            public FuncionarioRep(InnerRepPlusSDK sdk)
            {
                if (sdk != null)
                {
                    Nome = sdk.LerNome();
                    NomeExibicao = sdk.LerNomeExibicao();
                    // An empty or non-numeric PIS from the clock becomes 0, which can only match a
                    // desktop Pis of 0.
                    Pis = long.TryParse(sdk.LerPis(), out long pis) ? pis : 0;
                    Senha = (short)(short.TryParse(sdk.LerSenha(), out short senha) ? senha : 0);
                    // The flag is true only for the exact string "1". Any other text, including
                    // "true", gives false.
                    VerificaBiometria = sdk.LerVerificarBiometria() == "1";
                    CartaoBarras = long.TryParse(sdk.LerCartaoBarras(), out long cartao) ? cartao : 0;
                    CartaoProximidade = long.TryParse(sdk.LerCartaoProx(), out long cartaoProx) ? cartaoProx : 0;
                    Teclado = long.TryParse(sdk.LerTeclado(), out long teclado) ? teclado : 0;
                }
            }
            public FuncionarioRep()
            {
            }

            public FuncionarioRep(InnerRepPlus_V5 sdk)
            {
                if (sdk != null)
                {
                    Nome = sdk.LerNome();
                    NomeExibicao = sdk.LerNomeExibicao();
                    Pis = long.TryParse(sdk.LerCPF(), out long pis) ? pis : 0;
                    Senha = (short)(short.TryParse(sdk.LerSenha(), out short senha) ? senha : 0);
                    VerificaBiometria = sdk.LerVerificarBiometria() == "1";
                    CartaoBarras = long.TryParse(sdk.LerCartaoBarras(), out long cartao) ? cartao : 0;
                    CartaoProximidade = long.TryParse(sdk.LerCartaoProx(), out long cartaoProx) ? cartaoProx : 0;
                    Teclado = long.TryParse(sdk.LerTeclado(), out long teclado) ? teclado : 0;
                }
            }

            /// <summary>
            /// This SDK exposes a single card field, stored as CartaoBarras, so CartaoProximidade
            /// and Teclado remain 0.
            /// </summary>
            public FuncionarioRep(InnerRepSdk sdk)
            {
                if (sdk != null)
                {
                    Nome = sdk.LeNome();
                    NomeExibicao = sdk.LeNomeExibicao();
                    Pis = long.TryParse(sdk.LePis(), out long pis) ? pis : 0;
                    Senha = (short)(short.TryParse(sdk.LeSenha(), out short senha) ? senha : 0);
                    VerificaBiometria = sdk.LeVerificarBiometria() == "1";
                    CartaoBarras = long.TryParse(sdk.LeCartao(), out long cartao) ? cartao : 0;
                }
            }

            /// <summary>
            /// True when any compared field differs. Name uses ordinal, case-sensitive equality,
            /// and NomeExibicao is not compared. Example: clock Senha 0 against a desktop
            /// SenhaRelogio of "" parses to 0, so those two passwords count as equal.
            /// </summary>
            public bool CompararCadastro(Funcionario funcionario)
            {
                // CodigoRelogio is compared with CartaoBarras, which matches the badge text the
                // senders write into the credential fields.
                return funcionario.Pis != Pis || funcionario.Nome != Nome || funcionario.CodigoRelogio != CartaoBarras || (short.TryParse(funcionario.SenhaRelogio, out short senhaRelogio) ? senhaRelogio : 0) != Senha;
            }

            public string Nome { get; set; }
            public string NomeExibicao { get; set; }
            public long Pis { get; set; }
            public short Senha { get; set; }
            public bool VerificaBiometria { get; set; }
            public long CartaoBarras { get; set; }
            public long CartaoProximidade { get; set; }
            public long Teclado { get; set; }

            /// <summary>
            /// The card number goes into Cracha rather than CodigoRelogio. NomeExibicao, biometrics
            /// and the other cards are not carried over.
            /// </summary>
            public Funcionario ToFuncionario()
            {
                return new Funcionario
                {
                    Pis = Pis,
                    Nome = Nome,
                    Cracha = CartaoBarras,
                    Senha = Senha
                };
            }
        }
        #endregion
    }
}
