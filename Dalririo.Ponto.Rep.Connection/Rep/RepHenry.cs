/*
 * Drives a clock over a raw TCP socket with framed text commands. EnviarComando numbers each
 * command, frames it and sends it, then parses the '+'-separated reply. When the model contains
 * "hexa", frames are encrypted with the AES key agreed during authentication. Connecting opens the
 * socket and, if authentication is needed, runs a key exchange through CriptografiaHenry that sets
 * _chaveAes. A connection counts as live for 10 minutes after its last successful connect; after
 * that, the next check reconnects.
 */
using Dalririo.Ponto.Rep.Connection.Helpers.Henry;
using Dalririo.Ponto.Rep.Connection.Rep;
using Dalririo.Ponto.Rep.Domain.Entities;
using Dalririo.Ponto.Rep.Infra;
using Dalririo.Ponto.Rep.Infra.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Dalririo.Ponto.Rep.Connection.Rep
{
    public sealed class RepHenry : RepBase
    {
        #region Privados

        private const string _modeloAutenticacao = "hexa";
        /// <summary>
        /// Key for encrypted frames, replaced at each authentication by
        /// CriptografiaHenry.GerarChave.
        /// </summary>
        private byte[] _chaveAes = new byte[16];
        /// <summary>
        /// Framing bytes stripped from each reply: 2 at the end (check byte and end byte).
        /// </summary>
        private const int _quantidadeBytesFinal = 2;
        /// <summary>
        /// Framing bytes stripped at the start: the start byte and the two length bytes.
        /// </summary>
        private const int _quantidadeBytesInicial = 3;
        /// <summary>
        /// Set only after a successful connect; Conectado treats the link as stale 10 minutes
        /// later.
        /// </summary>
        private DateTime _horaConexao;
        /// <summary>
        /// Sequence number put in front of every command, shown as two digits and cycling from 01
        /// to 99.
        /// </summary>
        private int _indexMensagem;

        private readonly object _lockObject = new object();
        private Socket _cliente;
        /// <summary>
        /// Receive buffer of 1024 bytes, reused by every read.
        /// </summary>
        private byte[] _buffer = new byte[1024];

        #endregion Privados

        #region Variáveis

        /// <summary>
        /// Checks the IP and, when authenticating, the user and password. It then reads Conectado,
        /// which may reconnect.
        /// </summary>
        public override bool ConexaoValida
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Ip.Trim()))
                {
                    LogEventos.GravarLog("Não foi possível conectar ao relógio. Ip incorreto");
                    return false;
                }

                if (Autenticacao)
                {
                    if (string.IsNullOrWhiteSpace(Usuario.Trim()) || string.IsNullOrWhiteSpace(Senha.Trim()))
                    {
                        LogEventos.GravarLog("Usuário e/ou senha do relógio inválido");
                        return false;
                    }
                }
                return Conectado;
            }
        }
        /// <summary>
        /// An open socket whose connection is under 10 minutes old counts as live. Otherwise one
        /// reconnect is tried and the check repeated. For a connection made 11 minutes ago, the age
        /// check fails, ConectarColetor resets _horaConexao, and the second check passes if the
        /// socket is open.
        /// </summary>
        private bool Conectado
        {
            get
            {
                //Função local que retorna se esta conectado ao coletor
                bool conectado()
                {
                    if (IsSocketConnected(_cliente))
                    {
                        return (DateTime.Now - _horaConexao).TotalMinutes < 10;
                    }

                    return false;
                }

                if (!conectado())
                {
                    ConectarColetor();
                    return conectado();
                }

                return true;
            }
        }

        #endregion Variáveis

        #region Construtor

        public RepHenry(ConfiguracaoConexao configuracaoConexao)
            : base(configuracaoConexao, _modeloAutenticacao)
        {
        }

        #endregion Construtor

        #region Métodos Públicos

        /// <summary>
        /// Calls, with the connection check and any reconnect, are serialized by the lock. The
        /// reply is split on '+' into at most 4 parts: the third is the error code and the fourth
        /// is the data.
        /// </summary>
        public (bool, string) EnviarComando(string comando, bool naoAutenticar = false, bool pularVerificacaoConectado = false)
        {
            lock (_lockObject)
            {
                // Authentication passes pularVerificacaoConectado, because Conectado would call
                // back into connecting.
                if (!pularVerificacaoConectado && !Conectado)
                {
                    return (false, null);
                }

                // With index 7, the command "RA+00" becomes "07+RA+00".
                comando = $"{GetIndexMensagem()}+{comando}";

                LogEventos.GravarLog("Enviando comando ", comando);

                byte[] iv = null;
                // Encrypts only when the model authenticates and the caller didn't ask to skip it.
                // The IV is kept so the reply is decrypted; a null IV means a plain reply is read.
                var enviar = !naoAutenticar && Autenticacao ? GerarComandoEncriptado(comando, out iv) : GerarComando(comando);
                _cliente.Send(enviar);

                var resposta = RetornarResposta(iv).Split(new[] { '+' }, 4);

                // With fewer than three parts there is no error code, and the call fails. Data
                // keeps any '+' after the third separator, because the split stops at 4 parts.
                var sucesso = resposta.Length > 2 ? VerificarErroResposta(resposta[2]) : false;
                var data = resposta.Length > 3 ? resposta[3] : string.Empty;

                return (sucesso, data);
            }
        }

        public bool DesconectarColetor()
        {
            try
            {
                // With no socket this throws, and the catch returns false. The socket is closed
                // and cleared on both paths.
                _cliente.Disconnect(false);
                _cliente.Close();
                _cliente = null;

                return true;
            }
            catch (Exception ex)
            {
                LogEventos.GravarLog(ex);
                _cliente?.Close();
                _cliente = null;

                return false;
            }
        }

        #endregion Métodos Públicos

        #region Métodos Privados

        private string GetIndexMensagem()
        {
            // Incrementing past 99 wraps to 1, so 99 is followed by 01.
            _indexMensagem++;
            if (_indexMensagem > 99)
            {
                _indexMensagem = 1;
            }

            return _indexMensagem.ToString().PadLeft(2, '0');
        }

        private bool IsSocketConnected(Socket s)
        {
            if (s == null)
            {
                return false;
            }

            // Poll waits up to 1000 microseconds. Readable with zero bytes available means the
            // peer closed, and a socket no longer Connected also counts as closed.
            var result = s.Poll(1000, SelectMode.SelectRead) && s.Available == 0 || !s.Connected;

            return !result;
        }

        /// <summary>
        /// Code 0 is success. Known ErroHenry codes log their description, other codes log the raw
        /// number, and non-numeric text is a failure.
        /// </summary>
        private bool VerificarErroResposta(string resposta)
        {
            if (!int.TryParse(resposta, out var erroInt))
            {
                LogEventos.GravarLog("Resposta inválida");
                return false;
            }

            if (erroInt == 0)
            {
                return true;
            }

            if (System.Enum.IsDefined(typeof(ErroHenry), erroInt))
            {
                LogEventos.GravarLog(erroInt, " - " + ((ErroHenry)erroInt).ToDescription());
            }
            else
            {
                LogEventos.GravarLog("Código de erro - ", erroInt);
            }

            return false;
        }

        private string RetornarResposta(byte[] iv = null)
        {
            if (iv == null)
            {
                return CriptografiaHenry.Encoding.GetString(RetornarResposta());
            }

            return RetornarRespostaDecriptado(iv);
        }

        /// <summary>
        /// When authentication fails, connecting is retried once; the retry reuses the existing
        /// socket if it is still connected. A socket that lost its connection can't connect again,
        /// so it is closed and a new one made. The port defaults to 3000.
        /// </summary>
        private bool ConectarColetor(bool tentandoNovamente = false)
        {
            try
            {
                // The IP must parse as an address, so a host name throws and ends up logged as
                // false. Port 3000 is used when none is set.
                var endereco = new IPEndPoint(IPAddress.Parse(Ip.Trim()), Porta > 0 ? Porta : 3000);

                LogEventos.GravarLog("Conectando ao relógio");

                if (_cliente == null || !IsSocketConnected(_cliente))
                {
                    _cliente?.Close();
                    _cliente = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                }
                if (!IsSocketConnected(_cliente))
                {
                    _cliente.Connect(endereco);
                }
                if (!IsSocketConnected(_cliente))
                {
                    LogEventos.GravarLog("Falha ao conectar");
                    return false;
                }

                if (!AutenticarUsuario())
                {
                    if (tentandoNovamente)
                        return false;
                    LogEventos.GravarLog("Tentando conectar novamente");
                    return ConectarColetor(true);
                }

                // Starts the 10-minute window that Conectado checks.
                _horaConexao = DateTime.Now;
                return true;
            }
            catch (Exception ex)
            {
                LogEventos.GravarLog(ex, "Exceção ao conectar ao coletor");
            }

            return false;
        }

        private bool AutenticarUsuario()
        {
            // Models without authentication need no key exchange.
            if (!Autenticacao)
                return true;

            (var sucesso, var chave) = EnviarComando("RA+00", true, true);
            // "RA+00" is sent plain and without the connected check. The data part of its reply is
            // the key material handed to CalcularChaves.
            if (!sucesso)
            {
                return false;
            }

            var usuarioCripPass = "";

            try
            {
                (var chaveRSAPriv, var chaveRSAPub) = CriptografiaHenry.CalcularChaves(chave);

                _chaveAes = CriptografiaHenry.GerarChave();
                CriptografiaHenry.PersistirChaveRSANoContainer(chaveRSAPriv);

                // The encrypted text is "1]user]password]base64 AES key", with fields joined by
                // ']'. The result is base64 so it fits in a text command.
                usuarioCripPass = Convert.ToBase64String(CriptografiaHenry.EncriptarRSA("1" + "]" + Usuario.Trim() + "]" + Senha.Trim() + "]" + Convert.ToBase64String(_chaveAes), chaveRSAPriv, chaveRSAPub, false));
            }
            catch (Exception ex)
            {
                LogEventos.GravarLog(ex, "Erro ao encriptar");

                return false;
            }

            (sucesso, chave) = EnviarComando($"EA+00+{usuarioCripPass}", true, true);
            // On failure the reply's data part is logged.
            if (!sucesso)
            {
                LogEventos.GravarLog(chave);
            }

            return sucesso;
        }

        /// <summary>
        /// Frame layout: 2, length low byte, length high byte, payload, check byte, 3. A 10-byte
        /// command therefore becomes a 15-byte frame.
        /// </summary>
        private byte[] GerarComando(string comando)
        {
            byte[] cmdBytes = CriptografiaHenry.Encoding.GetBytes(comando);
            var tamanhoCMD = cmdBytes.Length;
            var arr = new byte[tamanhoCMD + 5];
            var indexArr = 3;

            foreach (var cmdByte in cmdBytes)
            {
                arr[indexArr] = cmdByte;
                indexArr++;
            }

            arr[0] = 2;
            // The length is little-endian, so 300 is written as 0x2C then 0x01; payloads over
            // 65535 bytes don't fit these two bytes.
            arr[1] = (byte)(tamanhoCMD & 0xff);
            arr[2] = (byte)((tamanhoCMD >> 8) & 0xff);

            var lrc = 0;

            // The check byte XORs the two length bytes and every payload byte, from index 1 up to
            // the byte before the check byte.
            for (int i = 1; i < indexArr; i++)
            {
                lrc = lrc ^ arr[i];
            }

            arr[arr.Length - 2] = (byte)lrc;
            arr[arr.Length - 1] = 3;

            return arr;
        }

        /// <summary>
        /// Same frame as GerarComando, but the payload is the fresh IV followed by the ciphertext,
        /// and the length counts both.
        /// </summary>
        private byte[] GerarComandoEncriptado(string comando, out byte[] iv)
        {
            iv = CriptografiaHenry.GerarChave();

            var cmdBytes = CriptografiaHenry.EncriptarStringParaBytes(comando, _chaveAes, iv);

            var tamanhoCMD = iv.Length + cmdBytes.Length;
            var arr = new byte[tamanhoCMD + 5];
            var indexArr = 3;

            foreach (var b in iv)
            {
                arr[indexArr] = b;
                indexArr++;
            }
            foreach (var cmdByte in cmdBytes)
            {
                arr[indexArr] = cmdByte;
                indexArr++;
            }

            arr[0] = 2;
            arr[1] = (byte)(tamanhoCMD & 0xff);
            arr[2] = (byte)((tamanhoCMD >> 8) & 0xff);

            var lrc = 0;

            for (int i = 1; i < indexArr; i++)
            {
                lrc = lrc ^ arr[i];
            }

            // indexArr now points just past the payload, so this is the same position as
            // arr.Length - 2 in GerarComando.
            arr[indexArr] = (byte)lrc;
            arr[indexArr + 1] = 3;

            return arr;
        }

        /// <summary>
        /// Waits up to about 30 seconds, polling once per second, then reads until the whole frame
        /// is in: its length (bytes 1 and 2) plus the 5 framing bytes, waiting up to 30 seconds
        /// for each further chunk. An empty result is returned unstripped.
        /// </summary>
        public byte[] RetornarResposta()
        {
            var listaBytes = new List<byte>();

            var retry = 0;
            while (_cliente.Available == 0 && retry < 30)
            {
                Thread.Sleep(1000);
                retry++;
            }

            // The frame is incomplete once some bytes have arrived but fewer than length + 5.
            // Length bytes 0x0A, 0x00 therefore need 15 bytes. With under 3 bytes, the length
            // isn't known yet.
            bool incompleto() => listaBytes.Count > 0 && (listaBytes.Count < 3 || listaBytes.Count < listaBytes[1] + (listaBytes[2] << 8) + 5);

            while (_cliente.Available > 0 || incompleto() && _cliente.Poll(30000000, SelectMode.SelectRead) && _cliente.Available > 0)
            {
                var recebidos = _cliente.Receive(_buffer);

                // On a full read the whole buffer is added; otherwise only the bytes received.
                listaBytes.AddRange(recebidos >= _buffer.Length ? _buffer : _buffer.Take(recebidos));
            }

            if (listaBytes.Count == 0)
            {
                return listaBytes.ToArray();
            }

            // Drops the 3 header bytes and the 2 trailing bytes, leaving only the payload.
            return listaBytes
                .Take(listaBytes.Count - _quantidadeBytesFinal)
                .Skip(_quantidadeBytesInicial)
                .ToArray();
        }

        /// <summary>
        /// The first 16 payload bytes are the reply's IV and are copied into the caller's iv array,
        /// overwriting the one sent. The rest is decrypted with _chaveAes. A payload or iv shorter
        /// than 16 bytes throws.
        /// </summary>
        public string RetornarRespostaDecriptado(byte[] iv)
        {
            var dados = RetornarResposta();
            var tamanhoDados = dados.Length;

            //iv
            var j = 0;
            for (; j < 16; j++)
            {
                iv[j] = dados[j];
            }

            var decrip = new byte[tamanhoDados - 16];
            for (; j < tamanhoDados; j++)
            {
                decrip[j - 16] = dados[j];
            }

            return CriptografiaHenry.DecriptarByteParaString(decrip, _chaveAes, iv);
        }

        #endregion Métodos Privados
    }
}
