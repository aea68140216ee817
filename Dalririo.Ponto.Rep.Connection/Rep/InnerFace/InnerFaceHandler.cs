/*
 * Handles the WebSocket session opened by the time clock device: it keeps the newest connection in
 * a static field, answers the commands the device sends by itself, and hands other incoming text
 * to one waiting caller. A connection becomes ready when the device first sends "reg", which gets
 * a connection reply and a device-info message and then completes the task behind
 * AguardaReadyAsync. Callers arm EsperarRespostaAsync, send through EnviarComando, and the next
 * text message that is not a device command completes that wait. Only one wait exists at a time,
 * because the slot is static and swapped atomically.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Dalririo.Ponto.Rep.Infra;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocketSharp;
using WebSocketSharp.Server;
using Dalririo.Ponto.Rep.Connection.Rep.InnerFace.Envio;
using Dalririo.Ponto.Rep.Domain.Entities;

namespace Dalririo.Ponto.Rep.Connection.Rep.InnerFace
{
    public class InnerFaceHandler : WebSocketBehavior
    {
        // Conexão atual
        public static InnerFaceHandler ConexaoAtual = null;

        // Responsável por entregar a próxima resposta enviada pelo equipamento
        private readonly TaskCompletionSource<bool> _readyTcs = new(TaskCreationOptions.RunContinuationsAsynchronously);
        /// <summary>
        /// Shared by every handler instance and by RepInnerFace; holds at most one pending wait,
        /// and each swap goes through Interlocked so the receive thread and the caller don't
        /// complete or replace it twice.
        /// </summary>
        private static TaskCompletionSource<string>? respostaTcs;
        /// <summary>
        /// Set once, on the first "reg"; this class never sets it back to false.
        /// </summary>
        public bool Ready { get; private set; }

        protected override void OnOpen()
        {
            try
            {
                // Every new connection replaces the previous one as the target for commands.
                ConexaoAtual = this;
                string? ip = null;
                try { ip = Context?.UserEndPoint?.Address?.ToString(); } catch (ObjectDisposedException) { }
            }
            catch (Exception ex)
            {
                LogEventos.GravarLog(ex, "InnerFaceHandler: Erro no OnOpen");
            }
        }

        protected override void OnClose(CloseEventArgs e)
        {
            // Only the handler that is still current clears the slot, so an older session closing
            // late does not drop a newer one.
            if (ConexaoAtual == this)
            {
                ConexaoAtual = null;
                // Quem espera uma resposta desta conexão não a receberá mais
                Interlocked.Exchange(ref respostaTcs, null)?.TrySetCanceled();
            }
        }

        protected override void OnError(ErrorEventArgs e)
        {
            LogEventos.GravarLog(new[] { $"InnerFaceHandler: Erro: {e.Message} | Ex: {e.Exception}" });
        }

        protected override void OnMessage(MessageEventArgs e)
        {
            // Binary frames are ignored and do not complete a pending wait.
            if (!e.IsText)
                return;

            JObject json;
            try
            {
                // Text that fails to parse as JSON still counts as a reply to the pending wait.
                json = JObject.Parse(e.Data);
            }
            catch (Exception)
            {
                // Se não for json válido, repassa direto para espera-de-resposta
                TrySetResposta(e.Data);
                return;
            }

            // A message with a non-blank "cmd" is a request from the device: it is answered here
            // and does not complete the wait. Any other parsed message, with "ret" or with neither
            // field, goes to the waiter; a missing field reads as null.
            try
            {
                // Se for um comando, cmd tem valor
                string? cmd = (string)json["cmd"]!;
                // Se for ret (resposta), o comando vem em ret
                string? ret = (string)json["ret"]!;

                // Trata comandos e respostas
                if (!string.IsNullOrWhiteSpace(cmd))
                    HandleCmd(cmd!, json);
                else if (!string.IsNullOrWhiteSpace(ret))
                    HandleRet(ret!, json);

                // Dispara a resposta para quem estiver esperando no channel; um comando enviado
                // pelo equipamento por conta própria não é resposta
                if (string.IsNullOrWhiteSpace(cmd))
                    TrySetResposta(e.Data);
            }
            catch (Exception ex)
            {
                LogEventos.GravarLog(ex, "InnerFaceHandler: Erro ao tratar mensagem.");
            }
        }

        private void HandleCmd(string cmd, JObject json)
        {
            // Lower-casing makes "REG" and "reg" match; unknown commands get no reply.
            switch (cmd.ToLowerInvariant())
            {
                case "reg":
                    HandleReg(json);
                    break;
                case "sendlog":
                    HandleSendLog(json);
                    break;
                case "senduser":
                    HandleSendUser(json);
                    break;
                default:
                    break;
            }
        }

        private void HandleReg(JObject json)
        {
            // Dispara o evento de primeiro conectado para as classes externas
            try
            {
                // Only the first "reg" is answered; later ones on the same connection get no
                // reply.
                if (!Ready)
                {
                    // Envia a resposta de conexão para o equipamento
                    var respostaConexao = JObject.FromObject(new RespostaConexao()).ToString(Formatting.None);
                    // The connection reply goes out before the device-info message, and Ready is
                    // set only after both were sent; if Send throws, Ready stays false and
                    // AguardaReadyAsync keeps waiting.
                    Send(respostaConexao);

                    var setdevinfo = JObject.FromObject(new SetDevInfo()).ToString(Formatting.None);
                    Send(setdevinfo);

                    Ready = true;
                    _readyTcs.TrySetResult(true);
                }
            }
            catch (Exception ex)
            {
                LogEventos.GravarLog(ex, "InnerFaceHandler.HandleReg -> ERRO ao processar comando 'reg'.");
            }
        }

        private void HandleSendLog(JObject json)
        {
            try
            {
                // Every sendlog gets the same fixed acknowledgement with result true, whatever its
                // payload holds.
                var resposta = new JObject
                {
                    ["ret"] = "sendlog",
                    ["result"] = true
                };
                string respostaJson = resposta.ToString(Formatting.None);
                Send(respostaJson);
            }
            catch (Exception ex)
            {
                LogEventos.GravarLog(ex, "InnerFaceHandler.HandleSendLog -> ERRO ao processar comando 'sendlog'.");
            }
        }

        private void HandleSendUser(JObject json)
        {
            try
            {
                // Like sendlog, every senduser gets a fixed acknowledgement with result true.
                var resposta = new JObject
                {
                    ["ret"] = "senduser",
                    ["result"] = true
                };

                string respostaJson = resposta.ToString(Formatting.None);
                Send(respostaJson);
            }
            catch (Exception ex)
            {
                LogEventos.GravarLog(ex, "InnerFaceHandler: Erro ao tratar comando 'senduser'.");
            }
        }

        private void HandleRet(string ret, JObject json)
        {
            switch (ret.ToLowerInvariant())
            {
                case "setdevinfo":
                    break;
                case "sendlog":
                    break;
                case "senduser":
                    break;
            }
        }

        // Método unificado para envio de comando
        public void EnviarComando(string json)
        {
            // A closed socket is only logged, not thrown, so a caller that armed a wait keeps
            // waiting until its own timeout. The log keeps at most 200 characters, so a
            // 250-character command is logged as its first 200 followed by "...".
            if (State == WebSocketState.Open)
            {
                Send(json);
            }
            else
            {
                LogEventos.GravarLog(new[] { $"InnerFaceHandler.EnviarComando -> ERRO: WebSocket não está aberto (State={State}). Comando não enviado: {(json?.Length > 200 ? json.Substring(0, 200) + "..." : json)}" });
            }
        }

        public static Task<string> EsperarRespostaAsync() => EsperarRespostaAsync(CancellationToken.None);

        public static Task<string> EsperarRespostaAsync(CancellationToken ct)
        {
            // RunContinuationsAsynchronously keeps the awaiting code from running inline on the
            // WebSocket receive thread inside TrySetResult.
            var tcs = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            // cancela qualquer espera anterior
            Interlocked.Exchange(ref respostaTcs, tcs)?.TrySetCanceled();

            if (ct.CanBeCanceled)
            {
                // ao cancelar, devolve para null e cancela o TCS
                ct.Register(() =>
                {
                    // CompareExchange clears the slot only if it still holds this wait, so a late
                    // cancellation cannot clear a newer caller's wait.
                    if (Interlocked.CompareExchange(ref respostaTcs, null, tcs) == tcs)
                        tcs.TrySetCanceled(ct);
                });
            }

            return tcs.Task;
        }

        private static void TrySetResposta(string data)
        {
            // pega o tcs atual (se houver) e zera para que a próxima chamada crie um novo
            var tcs = Interlocked.Exchange(ref respostaTcs, null);
            tcs?.TrySetResult(data);
        }

        /// <summary>
        /// Aguarda até o dispositivo enviar o 'reg' (primeiro ping).
        /// </summary>
        public Task AguardaReadyAsync(TimeSpan timeout)
        {
            // Quick path when "reg" has already been handled.
            if (Ready) return Task.CompletedTask;

            var t = _readyTcs.Task;
            if (t.IsCompleted) return t;

            // espera por timeout
            return Task.WhenAny(t, Task.Delay(timeout))
                       .ContinueWith(_ =>
                       {
                           if (!Ready)
                               throw new TimeoutException("Handshake 'reg' não concluído a tempo.");
                       });
        }
    }
}
