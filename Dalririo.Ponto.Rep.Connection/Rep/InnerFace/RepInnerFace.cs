/*
 * Runs a WebSocket server that the face time clock connects to, and drives the device with JSON
 * commands over that connection. Login starts the server on the given port at /pub/chat and polls
 * for up to 30 seconds until InnerFaceHandler reports an open, ready connection; Desconectar stops
 * it. Every command sent here arms InnerFaceHandler's single reply wait, sends through the current
 * connection and takes the next reply, so calls must not overlap or one cancels the other's wait.
 * Punch collection pages through the device log, requesting more until a page is empty or reaches
 * the reported total.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Dalririo.Ponto.Rep.Connection.Rep.InnerFace.Comandos;
using Dalririo.Ponto.Rep.Connection.Rep.InnerFace.Envio;
using static Dalririo.Ponto.Rep.Connection.Rep.InnerFace.Envio.Face;
using Dalririo.Ponto.Rep.Connection.Enum;
using Dalririo.Ponto.Rep.Domain.Entities;
using Dalririo.Ponto.Rep.Infra;
using Newtonsoft.Json;
using WebSocketSharp;
using WebSocketSharp.Server;
namespace Dalririo.Ponto.Rep.Connection.Rep.InnerFace
{
    public sealed class RepInnerFace : RepBase
    {
        /// <summary>
        /// Null before the first Login, after a failed start and after Desconectar.
        /// </summary>
        private WebSocketServer _wssv;
        private bool _isRunning = false;
        private bool _serviceAdded;

        private static Dictionary<string, InfoConexao> listaUsuario = new Dictionary<string, InfoConexao>();
        /// <summary>
        /// Keyed by "ip:porta" strings built the same way in AddKey and GetKey.
        /// </summary>
        private static Dictionary<string, string> lastMessage = new Dictionary<string, string>();

        private static readonly object _serverLock = new object();

        /// <summary>
        /// True only when Login completed, the server is listening and the handler's current
        /// connection is open.
        /// </summary>
        public override bool ConexaoValida => _isRunning && (_wssv?.IsListening ?? false) && InnerFaceHandler.ConexaoAtual?.State == WebSocketState.Open;

        private WebSocketServer _server;
        private WebSocket _client;

        public MetodosUnificados Metodos { get; private set; }

        public class MetodosUnificados
        {
            public Func<string, int, string, string, string, (bool, bool)> EnviarEmpregador { get; set; }
        }

        private class InfoConexao
        {
            public string Sessao { get; }
            public Envio.Login Login { get; }

            public InfoConexao(string sessao, Envio.Login login)
            {
                Sessao = sessao;
                Login = login;
            }
        }

        public RepInnerFace(ConfiguracaoConexao configuracaoConexao) : base(configuracaoConexao, "", false)
        {
        }

        public async Task<bool> ConectarColetor()
        {
            return await Login(Porta);
        }

        public async Task<bool> DesconectarColetor()
        {
            return await Desconectar(Porta);
        }

        private async Task<bool> Login(int porta = 7792)
        {
            try
            {
                // Returns right away when a server is running and a device connection is already
                // open.
                if (_isRunning && ConexaoValida)
                    return true;

                // The server is built once and reused by later logins until it is discarded; its
                // log output goes to a no-op delegate.
                if (_wssv == null)
                {
                    _wssv = new WebSocketServer(IPAddress.Any, porta, secure: false);
                    _wssv.Log.Level = LogLevel.Trace;
                    _wssv.Log.Output = (data, msg) => { };
                    _wssv.AddWebSocketService<InnerFaceHandler>("/pub/chat");
                }
                if (!_wssv.IsListening)
                {
                    // A failed start clears the server, so the next Login builds a new one.
                    try { _wssv.Start(); }
                    catch (Exception)
                    {
                        _wssv = null;
                        _isRunning = false;
                        return false;
                    }
                }

                LogEventos.GravarLog(new[] { $"WebSocket ativo? {_wssv.IsListening}. Porta={porta}" });
                if (!_wssv.IsListening)
                    throw new InvalidOperationException("WebSocketServer não está ouvindo após Start().");

                _isRunning = true;

                // Aguarda o pré-handshake OU o evento de conexão
                using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(30));

                int tentativa = 0;
                // Polls every 500 ms for at most 30 seconds, about 60 checks. Once a connection is
                // open it waits up to 10 seconds for "reg" and returns without polling again: a
                // device that connects at 2 seconds and sends "reg" at 4 seconds gives true at
                // about 4 seconds.
                while (!cts.IsCancellationRequested)
                {
                    var conn = InnerFaceHandler.ConexaoAtual;
                    if (conn != null && conn.State == WebSocketState.Open)
                    {
                        try
                        {
                            // Esperamos o handshake 'reg' estar concluído
                            await conn.AguardaReadyAsync(TimeSpan.FromSeconds(10));
                            return true;
                        }
                        catch (TimeoutException)
                        {
                            return false;
                        }
                    }


                    tentativa++;
                    await Task.Delay(500);
                }

                return false;
            }
            catch (Exception ex)
            {
                // Any other error stops and discards the server, so the next Login starts over.
                LogEventos.GravarLog(new[] { $"***ERRO de Conexao/Login: {ex.Message} {ex.InnerException}" });
                try { if (_wssv != null) { if (_wssv.IsListening) _wssv.Stop(); _wssv = null; } } catch { }
                _isRunning = false;
                return false;
            }
        }




        private async Task<bool> Desconectar(int porta = 7792)
        {
            try
            {
                // Stops and discards the server only when Login marked it running.
                if (_isRunning)
                {
                    _wssv.Stop();
                    _isRunning = false;
                    _wssv = null;
                }

                return await Task.FromResult(true);
            }
            catch (Exception ex)
            {
                LogEventos.GravarLog(new[] { $"***ERRO de Conexao/Login - Login/Senha Invalidos ou Equipamento esta OffLine Erro: {ex.Message} {ex.InnerException}" });
                return false;
            }
        }

        /// <summary>
        /// Only the port reaches the server start; ip, usuario and senha are not passed on.
        /// </summary>
        public async Task<bool> Login(string ip, string usuario, string senha, int porta = 7792)
        {
            return await Login(porta);
        }

        public T RetornarRespostaConexao<T>(string ip, AcaoConexao action, int porta = 80, object parametrosJson = null!) where T : class
        {
            return RetornarRespostaConexao<T>(ip, action, parametrosJson.ToJson(), porta);
        }

        public object RetornarRespostaConexaoObj(string ip, AcaoConexao action, int porta = 80, object parametrosJson = null!)
        {
            var retorno = RetornarRespostaConexao(ip, action, porta, parametrosJson);
            // A blank or null reply gives null instead of an object.
            return !string.IsNullOrWhiteSpace(retorno) ? retorno.ToObject() : null;
        }

        public string RetornarRespostaConexao(string ip, AcaoConexao action, int porta = 80, object parametrosJson = null!)
        {
            return RetornarRespostaConexao(ip, action, parametrosJson.ToJson(), porta);
        }

        /// <summary>
        /// Only ModificarObjetos and BuscarAFD send anything; any other action returns null. The
        /// command goes to the single current connection, whatever ip and porta hold.
        /// </summary>
        public string RetornarRespostaConexao(string ip, AcaoConexao action, string parametrosJson, int porta = 80)
        {
            string? respostaRest = null;

            switch (action)
            {
                case AcaoConexao.ModificarObjetos:
                    respostaRest = EnviarFuncionario(parametrosJson);
                    break;
                case AcaoConexao.BuscarAFD:
                    // Result blocks the caller until the log reply arrives; a timeout or failure
                    // comes out wrapped in an AggregateException.
                    respostaRest = ColetarMarcacoesAsync().Result;
                    break;
                default:
                    break;
            }

            return respostaRest;
        }

        private async Task<string> ColetarMarcacoesAsync()
        {
            var conn = InnerFaceHandler.ConexaoAtual;
            if (conn == null || conn.State != WebSocketState.Open)
                throw new InvalidOperationException("Não há conexão WS aberta com o equipamento.");

            // Waits up to 30 seconds for "reg"; if it never comes, a TimeoutException ends the
            // call.
            if (!conn.Ready)
            {
                await conn.AguardaReadyAsync(TimeSpan.FromSeconds(30));
            }

            var json = JsonConvert.SerializeObject(new
            {
                cmd = "getalllog",
                stamp = true
            });

            using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(30));

            // arma o TCS ANTES de enviar
            var pending = InnerFaceHandler.EsperarRespostaAsync(cts.Token);

            // Sending only after arming matters: a reply that came in before the wait existed
            // would find no wait and be dropped.
            conn.EnviarComando(json);             // envia o comando

            // With no reply in 30 seconds, the token cancels the wait and this await throws.
            return await pending;                 // espera o JSON a ser processado no OnMessage
        }


        private string EnviarFuncionario(string parametrosJson)
        {
            // This wait has no token, so Result blocks until a reply arrives, a newer wait
            // replaces this one, or the connection closes and cancels it.
            var pendente = InnerFaceHandler.EsperarRespostaAsync();
            InnerFaceHandler.ConexaoAtual.EnviarComando(parametrosJson);
            return pendente.Result;
        }

        public T RetornarRespostaConexao<T>(string ip, AcaoConexao action, string parametrosJson, int porta = 80) where T : class
        {
            var retorno = RetornarRespostaConexao(ip, action, parametrosJson, porta);
            return !string.IsNullOrWhiteSpace(retorno) ? retorno.ToObject<T>() : null;
        }

        public Erro UltimaMensagem(string ip, int porta = 80)
        {
            // A key with no stored message yields code -1 and a fixed message instead of null.
            return (GetKey(lastMessage, ip, porta, out var value)
                ? value.ToObject<Erro>()
                : new Erro { Codigo = -1, Mensagem = "Nenhuma mensagem para esse ip e porta" });
        }

        private void AddKey<T>(Dictionary<string, T> dictionary, string ip, int porta, T valor)
        {
            // For ip "rep1" and porta 80 the key is "rep1:80".
            var key = ip + ":" + porta;
            if (dictionary.ContainsKey(key))
            {
                dictionary[key] = valor;
                return;
            }

            dictionary.Add(key, valor);
        }

        private bool GetKey<T>(Dictionary<string, T> dictionary, string ip, int porta, out T valor)
        {
            return dictionary.TryGetValue(ip + ":" + porta, out valor);
        }

        public string CadastrarObjeto(string ip, EnviarListaFace face, int porta = 80)
        {
            var resultado = RetornarRespostaConexao(ip, AcaoConexao.CadastrarFace, porta, face);
            if (resultado == null)
                UltimaMensagem(ip, porta);
            return resultado;
        }

        public RespostaColetaMarcacoes ColetarMarcacoes(DateTime? dataInicio, DateTime? dataFim)
            => ColetarMarcacoesAsync(dataInicio, dataFim, default).GetAwaiter().GetResult();

        public async Task<RespostaColetaMarcacoes> ColetarMarcacoesAsync(DateTime? dataInicio, DateTime? dataFim, CancellationToken ct = default)
        {
            // Handshake etc...
            var conn = InnerFaceHandler.ConexaoAtual;
            if (conn == null || conn.State != WebSocketState.Open)
                throw new InvalidOperationException("Não há conexão WS aberta com o equipamento.");
            if (!conn.Ready)
                await conn.AguardaReadyAsync(TimeSpan.FromSeconds(30));

            bool primeira = true;
            // Only the first request carries true and the date range; each follow-up is built with
            // false and no dates.
            var cmd = new BuscarRegistrosCommand(primeira, dataInicio, dataFim);
            var todosRegistros = new List<Registro>();
            RespostaColetaMarcacoes ultimaResposta = null;
            int pagina = 1;

            // Use um escopo de timeout para TODA a operação, e não zere por página
            using var ctsGeral = CancellationTokenSource.CreateLinkedTokenSource(ct);
            // One deadline for the whole collection, linked to the caller's token; every page wait
            // is also linked to it.
            ctsGeral.CancelAfter(TimeSpan.FromMinutes(10)); // tempo total máximo do ciclo

            // Espera de uma página: aqui sim, use um timeout por página; arma o TCS ANTES de enviar
            CancellationTokenSource ctsPagina = null;
            // Each page gets a new 60-second token source linked to the overall one, so a slow
            // page fails on its own without resetting the 10-minute limit.
            Task<string> ArmarPagina()
            {
                ctsPagina = CancellationTokenSource.CreateLinkedTokenSource(ctsGeral.Token);
                ctsPagina.CancelAfter(TimeSpan.FromSeconds(60));
                return InnerFaceHandler.EsperarRespostaAsync(ctsPagina.Token);
            }

            try
            {
                // Envia a primeira página
                var pendente = ArmarPagina();
                // The first request goes out only after its wait is armed.
                conn.EnviarComando(cmd.ToJson());

                while (true)
                {
                    string? payload = null;

                    // The using disposes the page's token source once its reply is in or canceled;
                    // the next ArmarPagina makes a new one.
                    try
                    {
                        // Espera essa página
                        using (ctsPagina)
                            payload = await pendente;
                    }
                    catch (OperationCanceledException)
                    {
                        // Cancelado pelo timeout da página, pelo ct ou pelos 10min
                        throw;
                    }
                    catch (Exception)
                    {
                        throw; // abortamos, já que precisamos de todas as páginas
                    }

                    RespostaColetaMarcacoes resposta = null;
                    try
                    {
                        // A payload of "null" gives a null response, which ends the loop;
                        // malformed JSON throws and ends the whole collection.
                        resposta = JsonConvert.DeserializeObject<RespostaColetaMarcacoes>(payload);
                    }
                    catch (Exception)
                    {
                        throw;
                    }

                    // Keeps the latest page so its counters and other fields are returned at the
                    // end.
                    ultimaResposta = resposta;

                    // Acumula registros
                    if (resposta?.Registros != null && resposta.Registros.Count > 0)
                        todosRegistros.AddRange(resposta.Registros);

                    // Condição de término
                    if (resposta == null || resposta.Registros == null || resposta.Registros.Count == 0
                        || resposta.To >= (resposta.Quantidade - 1))
                    {
                        // Stops on a null or empty page, or when To reaches Quantidade - 1. With
                        // Quantidade = 250, a page with To = 99 continues, while To = 249 stops
                        // because 249 >= 249.
                        break;
                    }

                    // Próxima página
                    pagina++;
                    cmd = new BuscarRegistrosCommand(false, null, null);
                    var json = cmd.ToJson();

                    try
                    {
                        // Não precisa “esperar novamente” o WS; ele já recebe tudo. Se você não envia nada aqui,
                        // o equipamento pode não reenviar já que o ciclo de leitura está processando a anterior.
                        pendente = ArmarPagina();
                        conn.EnviarComando(json);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            // Monta resposta final
            if (ultimaResposta != null)
            {
                // The result keeps the last page's fields but carries the records of every page.
                ultimaResposta.Registros = todosRegistros;
                return ultimaResposta;
            }
            // Reached when the last page read was null; the records gathered from earlier pages
            // are still returned.
            return new RespostaColetaMarcacoes { Registros = todosRegistros };
        }

        private static string Truncar(string texto, int tamanhoMaximo)
        {
            // Null or empty text comes back as is; "abcdef" with 3 gives "abc...".
            if (string.IsNullOrEmpty(texto))
                return texto;

            if (texto.Length > tamanhoMaximo)
                return texto.Substring(0, tamanhoMaximo) + "...";

            return texto;
        }

        public RespostaEnvioFuncionario EnviarFuncionario(Usuario usuario)
        {
            string parametrosJson = new EnviarUsuarioCommand(
                usuario.Id.Value,
                usuario.Nome,
                usuario.Cartao,
                usuario.Senha,
                usuario.Foto
            ).ToJson();

            // Blocks on the shared send-and-wait path and turns the reply JSON into the response
            // type.
            return JsonConvert.DeserializeObject<RespostaEnvioFuncionario>(EnviarFuncionario(parametrosJson));
        }

        public RespostaBase ExcluirFuncionario(long id)
        {
            // The same command object is reused; each call below overwrites its BackupNum before
            // it is serialized.
            var comando = new ExcluirUsuarioCommand(id);

            // Ajuda a limpar stale de versões antigas e novas
            ExecutarDeleteUser(comando, backupNum: 12);
            ExecutarDeleteUser(comando, backupNum: 50);
            return ExecutarDeleteUser(comando, backupNum: 0);
        }

        /// <summary>
        /// Envia deleteuser para um backup e valida a confirmação do equipamento.
        /// Esperado no retorno: ret=deleteuser, result=true, enrollid=&lt;id&gt;.
        /// </summary>
        private RespostaExclusaoUsuario ExecutarDeleteUser(ExcluirUsuarioCommand comando, int backupNum)
        {
            comando.BackupNum = backupNum;

            string parametrosJson = comando.ToJson();

            string retorno = EnviarFuncionario(parametrosJson);
            RespostaExclusaoUsuario? resposta = JsonConvert.DeserializeObject<RespostaExclusaoUsuario>(retorno);

            // A reply of "null" deserializes to null and ends up here.
            if (resposta == null)
                throw new InvalidOperationException($"Resposta nula ao executar deleteuser. BackupNum={backupNum}. Payload: {retorno}");

            // A reply that belongs to another command, such as a late answer to an earlier
            // request, fails this check and throws.
            if (!string.Equals(resposta.Retorno, "deleteuser", StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException($"Resposta inesperada (esperado ret=deleteuser). BackupNum={backupNum}. Payload: {retorno}");

            if (!resposta.Sucesso)
                throw new InvalidOperationException($"Falha ao executar deleteuser. EnrollId={comando.Id}, BackupNum={backupNum}. Payload: {retorno}");

            return resposta;
        }
    }
}
