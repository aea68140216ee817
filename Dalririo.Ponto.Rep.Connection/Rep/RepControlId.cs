/*
 * Drives a clock through the Controlid.RepCid SDK. When an SDK is created, it picks between an
 * authenticated call set and a plain one. ConexaoValida checks the settings, then calls
 * ConectarColetor, which drops any prior SDK, builds a new one and connects through the delegates
 * in Metodos. Assigning Sdk is what rebuilds Metodos, so Metodos is null before the first
 * connection and after DesconectarColetor succeeds.
 */
using Dalririo.Ponto.Rep.Domain.Entities;
using Dalririo.Ponto.Rep.Infra;
using System;

namespace Dalririo.Ponto.Rep.Connection.Rep
{
    public sealed class RepControlId : RepBase
    {
        #region Privados

        private const string _modeloAutenticacao = "idclass";
        private const string _modeloSemAutenticacao = "idx";

        private Controlid.RepCid _sdk;

        #endregion Privados

        #region Custom Type

        /// <summary>
        /// Pairs a connect function with an employer-upload function so callers use one shape for
        /// both SDK call styles. EnviarEmpregador returns the SDK's success flag together with
        /// whether the record already existed.
        /// </summary>
        public class MetodosUnificados
        {
            public Func<Controlid.RepCid.ErrosRep> Conectar { get; set; }
            public Func<string, int, string, string, string, (bool sucesso, bool cadastroExiste)> EnviarEmpregador { get; set; }
        }

        #endregion Custom Type

        #region Variáveis

        /// <summary>
        /// Each read of this property opens a new connection. With authentication, a non-blank user
        /// and a CPF must both be present before connecting is tried.
        /// </summary>
        public override bool ConexaoValida
        {
            get
            {
                if (Autenticacao)
                {
                    if (string.IsNullOrWhiteSpace(Usuario))
                    {
                        LogEventos.GravarLog("Informações incorretas na configuração da autenticação");
                        return false;
                    }

                    if (Cpf == null)
                    {
                        LogEventos.GravarLog("CPF do responsável na empresa ", EmpresaVinculada, " não encontrado. Verifique se a empresa está vinculada ao relógio e se há um CPF cadastrado para essa empresa");
                        return false;
                    }

                    return ConectarColetor();
                }

                // Without authentication, only a model equal to "idx" (case-insensitive) tries to
                // connect; any other model is reported invalid at once.
                return Modelo.ToLower() == _modeloSemAutenticacao && ConectarColetor();
            }
        }
        /// <summary>
        /// Null while no SDK exists.
        /// </summary>
        public string UltimoLog => Sdk?.LastLog();
        public MetodosUnificados Metodos { get; private set; }
        public Controlid.RepCid Sdk
        {
            get => _sdk;
            private set
            {
                _sdk = value;

                // Clearing the SDK also clears Metodos, so callers must connect again before using
                // it.
                if (value == null)
                {
                    Metodos = null;
                    return;
                }

                // The authenticated calls need the model to equal "idclass" exactly. A model that
                // only contains "idclass" still sets Autenticacao but falls into the plain branch
                // below.
                if (Autenticacao && Modelo.ToLower() == _modeloAutenticacao)
                {
                    // Connects with user and password, using port 443 when none is configured, and
                    // the employer write also sends the CPF.
                    Metodos = new MetodosUnificados
                    {
                        Conectar = () => Sdk.iDClass_Conectar(Ip, Usuario, Senha, Porta > 0 ? Porta : 443),
                        EnviarEmpregador = (numeroInscricao, identificador, cei, razaoSocial, local) =>
                                           {
                                               var result = Sdk.iDClass_GravarEmpregador(numeroInscricao,
                                                                                         identificador,
                                                                                         cei,
                                                                                         razaoSocial,
                                                                                         local,
                                                                                         Cpf, out var cadastroExiste);

                                               return (result, cadastroExiste);
                                           }
                    };
                }
                else
                {
                    // Plain connect uses port 1818 when none is set and sends the password as an
                    // unsigned number, 0 when it doesn't parse. For example, "1234" sends 1234 and
                    // "abc" sends 0.
                    Metodos = new MetodosUnificados
                    {
                        Conectar = () => Sdk.Conectar(Ip,
                                                      Porta > 0 ? Porta : 1818, uint.TryParse(Senha.Trim(), out var senha) ? senha : 0),
                        EnviarEmpregador = (numeroInscricao, identificador, cei, razaoSocial, local) =>
                                           {
                                               var result = Sdk.GravarEmpregador(numeroInscricao,
                                                                                 identificador,
                                                                                 cei,
                                                                                 razaoSocial,
                                                                                 local, out var cadastroExiste);

                                               return (result, cadastroExiste);
                                           }
                    };

                }
            }
        }

        #endregion Variáveis

        #region Construtor

        /// <summary>
        /// Passes "idclass" as the model text that turns on authentication in RepBase.
        /// </summary>
        public RepControlId(ConfiguracaoConexao configuracaoConexao)
            : base(configuracaoConexao, _modeloAutenticacao)
        {
        }

        #endregion Construtor

        #region Métodos Públicos

        public bool ConectarColetor()
        {
            try
            {
                // Releases any existing SDK so every attempt starts from a fresh instance.
                // Assigning Sdk then rebuilds Metodos for the current model.
                DesconectarColetor();

                Sdk = new Controlid.RepCid();

                // Only the first three CPF digits are logged.
                LogEventos.GravarLog("Conectando no relógio com IP: ", Ip, " porta: ", Porta, " senha: ", "******", (Autenticacao ? $" (CPF: {Cpf.Substring(0, 3)}.***.***-**)" : string.Empty));
                var resultado = Metodos.Conectar();
                // A configured port other than 443 is set on the SDK after the connect call, for
                // any model containing "idclass".
                if (Modelo.ToLower().Contains(_modeloAutenticacao) && Porta > 0 && Porta != 443)
                {
                    Sdk.iDClass_ConfigurePort(Porta);
                }

                LogEventos.GravarLog("Status REP: ", resultado.ToString());

                // Only ErrosRep.OK counts as connected. Each known failure logs its own hint, and
                // any other value logs an unknown reason.
                switch (resultado)
                {
                    case Controlid.RepCid.ErrosRep.OK:
                        return true;
                    case Controlid.RepCid.ErrosRep.ErroConexao:
                        LogEventos.GravarLog("Sem conexão com o relógio REP. Verifique se o equipamento esta na rede e se o GERENCIADOR do fabricante esta desabilitado.");
                        return false;
                    case Controlid.RepCid.ErrosRep.ErroAutenticacao:
                        LogEventos.GravarLog("Credenciais do relógio REP estão incorretas, verifique as credenciais informadas no WPE - Ponto Eletrônico.");
                        return false;
                    case Controlid.RepCid.ErrosRep.ErroNaoOcioso:
                        LogEventos.GravarLog("Não foi possível conectar ao relógio REP, pois o equipamento está sendo utilizado no momento.");
                        return false;
                    default:
                        LogEventos.GravarLog("Não foi possível conectar ao relógio REP, motivo desconhecido.");
                        return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from SDK creation or the connect call, is logged
                // and reported as false.
                LogEventos.GravarLog(ex, "Ocorreu uma exceção ao tentar conectar com o REP.");
                return false;
            }
        }

        /// <summary>
        /// Returns true even when no SDK existed. Sdk is cleared only when Desconectar doesn't
        /// throw, so after a failure the old instance stays assigned.
        /// </summary>
        public bool DesconectarColetor()
        {
            try
            {
                Sdk?.Desconectar();
                Sdk = null;

                return true;
            }
            catch (Exception ex)
            {
                LogEventos.GravarLog(ex, "Erro ao desconectar o coletor");
                return false;
            }
        }

        #endregion Métodos Públicos
    }
}
