using Dalririo.Ponto.Rep.Connection.Enum;
using Dalririo.Ponto.Rep.Connection.Rep.iDFace.Envio;
using Dalririo.Ponto.Rep.Domain.Entities;
using Dalririo.Ponto.Rep.Infra;
using Dalririo.Ponto.Rep.Infra.Extensions;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Dalririo.Ponto.Rep.Connection.Rep
{
    public sealed class RepControlIdFace : RepBase
    {
        #region Privados

        /// <summary>
        /// Session and credentials per "ip:port". The field is static, so every instance sees the
        /// same logins.
        /// </summary>
        private static Dictionary<string, InfoConexao> listaUsuario = new Dictionary<string, InfoConexao>();
        /// <summary>
        /// Last raw reply body or error JSON per "ip:port", read back by UltimaMensagem.
        /// </summary>
        private static Dictionary<string, string> lastMessage = new Dictionary<string, string>();

        #endregion Privados

        #region Variáveis

        public MetodosUnificados Metodos { get; private set; }
        /// <summary>
        /// Every read sends a login request to the device.
        /// </summary>
        public override bool ConexaoValida => Login(Ip, new Login(Usuario, Senha), Porta);

        #endregion Variáveis

        #region Construtor

        public RepControlIdFace(ConfiguracaoConexao configuracaoConexao)
            : base(configuracaoConexao)
        {
        }

        #endregion Construtor

        #region Métodos Privados

        private class InfoConexao
        {
            public string Sessao { get; }
            public Login Login { get; }

            public InfoConexao(string sessao, Login login)
            {
                Sessao = sessao;
                Login = login;
            }
        }

        #endregion Métodos Privados

        public class MetodosUnificados
        {
            public Func<Controlid.RepCid.ErrosRep> Conectar { get; set; }
            public Func<string, int, string, string, string, (bool sucesso, bool cadastroExiste)> EnviarEmpregador { get; set; }
        }

        #region Métodos Públicos

        public bool ConectarColetor() => Login(Ip,
                                               new Login(Usuario, Senha), Porta);

        /// <summary>
        /// A reply that comes back null makes resposta.Session throw. That is caught and reported
        /// as false, the same as a network failure. On success, the new session and credentials
        /// replace any stored for that ip:port.
        /// </summary>
        private bool Login(string ip,
                           Login login,
                           int porta = 80)
        {
            try
            {
                var resposta = RetornarRespostaConexao<LoginResposta>(ip, AcaoConexao.Login, porta, login);

                AddKey(listaUsuario, ip, porta, new InfoConexao(resposta.Session, login));
                return true;
            }
            catch (Exception e)
            {
                LogEventos.GravarLog($"***ERRO Conexao/Login - Login/Senha Invalidos ou Equipamento esta OffLine Erro: {e.Message} {e.InnerException}");
                return false;
            }
        }

        public bool Login(string ip,
                          string usuario,
                          string senha,
                          int porta = 80) => Login(ip,
                                                   new Login(usuario, senha),
                                                   porta);

        /// <summary>
        /// Returns the first IPv4 address of the local host, or an empty string when it has none.
        /// </summary>
        private string PegarIpLocal()
        {
            LogEventos.GravarLog("Procurando IP local");
            foreach (var ip in Dns.GetHostAddresses(Dns.GetHostName()))
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    LogEventos.GravarLog($"Aguardando no IP {ip}");
                    return ip.ToString();
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Serializes the parameter object with ToJson and deserializes the reply into T. The
        /// result is null when the request is skipped, fails or returns blank text.
        /// </summary>
        public T RetornarRespostaConexao<T>(string ip, AcaoConexao action, int porta = 80, object parametrosJson = null) where T : class => RetornarRespostaConexao<T>(ip, action,
                                                                                                                                                                  parametrosJson.ToJson(),
                                                                                                                                                                  porta);

        /// <summary>
        /// Returns the reply converted by ToObject, or null for a blank or missing reply.
        /// </summary>
        public object RetornarRespostaConexaoObj(string ip, AcaoConexao action, int porta = 80, object parametrosJson = null)
        {
            var retorno = RetornarRespostaConexao(ip, action, porta, parametrosJson);
            if (!string.IsNullOrWhiteSpace(retorno))
            {
                return retorno.ToObject();
            }

            return null;
        }

        public string RetornarRespostaConexao(string ip, AcaoConexao action, int porta = 80, object parametrosJson = null) => RetornarRespostaConexao(ip, action,
                                                                                                                                                    parametrosJson.ToJson(),
                                                                                                                                                    porta);
        private WebResponse RespostaConexao(string ip, AcaoConexao action, string parametrosJson, int porta = 80)
        {
            WebResponse result;

            // Inicializar always goes out. Other actions need a stored login and, except
            // SessaoValida itself, a valid session. SessaoValida is exempt because SessionIsValid
            // sends it, and checking it here would recurse.
            if (action == AcaoConexao.Inicializar
                || (GetKey(listaUsuario, ip, porta, out var infoUsuario) && (action == AcaoConexao.SessaoValida || SessionIsValid(ip, porta))))
            {
                try
                {

                    // Turns off the Expect: 100-continue handshake so the body goes out with the
                    // headers.
                    ServicePointManager.Expect100Continue = false;
                    // The dictionary is read again because SessionIsValid may have logged in again
                    // and stored a new session. Without a session, the URL has no query string.
                    var webRequest = WebRequest.Create(MontarUrl(ip, action, (GetKey(listaUsuario, ip, porta, out infoUsuario) ? infoUsuario : null)?.Sessao ?? string.Empty, porta)) as HttpWebRequest;
                    webRequest.ContentType = "application/json";
                    webRequest.Method = "POST";
                    webRequest.Accept = "application/json";
                    // 120000 ms, a two-minute timeout for both connecting and reading the
                    // response.
                    webRequest.Timeout = 120000;

                    using (var streamWriter = new StreamWriter(webRequest.GetRequestStream()))
                    {
                        streamWriter.Write(parametrosJson);
                    }

                    result = webRequest.GetResponse();

                }
                catch (WebException e)
                {
                    // Only when there is no response at all, such as a timeout or refused
                    // connection, is an error JSON stored as the last message. An HTTP error
                    // status still carries a response, and that is returned so its body is read.
                    if (e.Response == null)
                    {
                        AddKey(lastMessage, ip, porta, new Erro { Mensagem = e.Message }.ToJson());
                    }
                    result = e.Response;
                }
            }
            else
            {
                return null;
            }
            return result;
        }

        private string MontarUrl(string ip,
                                 AcaoConexao action,
                                 string session = "",
                                 int porta = 80) => $"http://{ip}:{(porta)}/{action.ToDescription()}.fcgi{(!string.IsNullOrWhiteSpace(session) ? "?session=" + session : string.Empty)}";

        private string MontarUrlImage(string ip,
                                      AcaoConexao action,
                                      string session = "",
                                      int porta = 80) => $"http://{ip}:{(porta)}/{action.ToDescription()}.fcgi{(!string.IsNullOrWhiteSpace(session) ? "?user_id=123&timestamp=1624997578&match=0session=" + session : string.Empty)}";

        /// <summary>
        /// Asks the device whether the stored session is still valid. If not, or if the reply can't
        /// be read, it logs in again with the stored credentials. False means there is no stored
        /// login or the new login failed.
        /// </summary>
        private bool SessionIsValid(string ip, int porta = 80)
        {
            var result = RetornarRespostaConexao<SessaoValida>(ip, AcaoConexao.SessaoValida, porta);

            if (result?.Valida ?? false)
            {
                return true;
            }

            return GetKey(listaUsuario, ip, porta, out var infoUsuario) && Login(ip, infoUsuario.Login, porta);
        }

        /// <summary>
        /// Reads the whole body as UTF-8 and stores it as the last message before checking the
        /// status. Only 200 returns the body. A 408 replaces the stored message with a timeout
        /// error, and any other status keeps the body stored and returns null.
        /// </summary>
        public string RetornarRespostaConexao(string ip, AcaoConexao action,
            string parametrosJson, int porta = 80)
        {
            var resposta = RespostaConexao(ip, action, parametrosJson, porta);

            if (resposta != null)
            {

                using (var streamReader = new StreamReader(resposta.GetResponseStream(), System.Text.Encoding.UTF8))
                {
                    var retorno = streamReader.ReadToEnd();
                    AddKey(lastMessage, ip, porta, retorno);
                    switch (((HttpWebResponse)resposta).StatusCode)
                    {
                        case HttpStatusCode.OK:
                            return retorno;

                        case HttpStatusCode.RequestTimeout:
                            AddKey(lastMessage, ip, porta, new Erro { Codigo = 408, Mensagem = "Timeout" }.ToJson());
                            break;

                        default:
                            break;
                    }
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Null on a blank reply, so callers see failures and empty bodies the same way.
        /// </summary>
        public T RetornarRespostaConexao<T>(string ip,
                                            AcaoConexao action,
                                            string parametrosJson,
                                            int porta = 80) where T : class
        {
            var resultado = RetornarRespostaConexao(ip, action, parametrosJson, porta);
            if (!string.IsNullOrWhiteSpace(resultado))
            {
                return resultado.ToObject<T>();
            }
            return null;
        }

        /// <summary>
        /// Parses the stored last message as Erro. When nothing is stored for this ip:port, it
        /// returns code -1 with an explanatory message.
        /// </summary>
        public Erro UltimaMensagem(string ip, int porta = 80)
        {
            if (GetKey(lastMessage, ip, porta, out var lastMsg))
            {
                return lastMsg.ToObject<Erro>();
            }

            return new Erro
            {
                Codigo = -1,
                Mensagem = "Nenhuma mensagem para esse ip e porta"
            };
        }

        /// <summary>
        /// Inserts or overwrites under the "ip:port" key, so each device keeps only its latest
        /// value.
        /// </summary>
        private void AddKey<T>(Dictionary<string, T> dictionary, string ip, int porta, T valor)
        {
            var nome = $"{ip}:{porta}";
            if (dictionary.ContainsKey(nome))
            {
                dictionary[nome] = valor;
            }
            else
            {
                dictionary.Add(nome, valor);
            }
        }

        private bool GetKey<T>(Dictionary<string, T> dictionary, string ip, int porta, out T valor) => dictionary.TryGetValue($"{ip}:{porta}", out valor);

        /// <summary>
        /// Sends the changes and the filter under AlterarObjetos to the IP and port in the
        /// configuration. Returns the number of changed objects, or 0 when the request fails.
        /// </summary>
        public int AlterarObjeto(ConfiguracaoConexao configuracao, Usuario.Parametros mudancas, Usuario.Filtro filtros, int porta = 80)
        {
            var ip = configuracao.Conexao.Ip;
            var action = AcaoConexao.AlterarObjetos;
            var port = configuracao.Conexao.Porta;
            var param = new AlteracaoUsuario(mudancas) { Filtros = filtros };

            return RetornarRespostaConexao<RespostaMudanca>(ip, action, port, param)?.Mudancas ?? 0;
        }

        /// <summary>
        /// Returns the ids the device reports for the new objects, or null when the request fails.
        /// </summary>
        public long[] CadastrarObjeto(ConfiguracaoConexao configuracao, Usuario usuario) => RetornarRespostaConexao<RespostaCadastro>(configuracao.Conexao.Ip, AcaoConexao.CadastrarObjetos, configuracao.Conexao.Porta, usuario)?.Ids;

        /// <summary>
        /// Posts the face list under CadastrarFace and returns the raw reply, or null on failure.
        /// After a failure, the error is left as the last message for ip:port.
        /// </summary>
        public string CadastrarObjeto(string ip,
                                      Face.EnviarListaFace face,
                                      int porta = 80)
        {
            var resultado = RetornarRespostaConexao(ip, AcaoConexao.CadastrarFace, porta, face);
            if (resultado == null)
            {
                var mensagemErro = UltimaMensagem(ip, porta);
            }

            return resultado;
        }

        /// <summary>
        /// Deletes by sending a Usuario with an empty parameter array that carries only the
        /// filters. Returns the number of deleted objects, or 0.
        /// </summary>
        public int ApagarObjeto(ConfiguracaoConexao configuracao, Usuario.Filtro filtros)
        {
            var ip = configuracao.Conexao.Ip;
            var action = AcaoConexao.DeletarObjetos;
            var port = configuracao.Conexao.Porta;
            var param = new Usuario(new Usuario.Parametros[0]) { Filtros = filtros };

            return RetornarRespostaConexao<RespostaMudanca>(ip, action, port, param)?.Mudancas ?? 0;
        }
        #endregion Métodos Públicos
    }
}
