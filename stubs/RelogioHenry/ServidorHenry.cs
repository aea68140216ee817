// Stand-in for a Henry clock, which can't be had here: a TCP server that speaks the clock's frames
// (STX, length, payload, XOR check, ETX) and answers "index+cmd+error+data" from the simulated
// clock's data file. Started with credentials it plays a Hexa (RSA handshake RA/EA, then AES-CBC
// frames with a random IV each); without them, a Prisma (plain frames). As over a slow link, a frame
// of more than 128 bytes goes out in two chunks, 1.2 s apart.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SdkRelogios;

namespace RelogioHenry
{
    public class ServidorHenry
    {
        private static readonly Encoding Codificacao = Encoding.GetEncoding("ISO-8859-1");
        private readonly string _arquivo;
        private readonly string _usuario;
        private readonly string _senha;
        private readonly RSACryptoServiceProvider _rsa = new RSACryptoServiceProvider(1024);
        private TcpListener _ouvinte;
        private readonly List<TcpClient> _clientes = new List<TcpClient>();

        public ServidorHenry(string arquivo, string usuario = null, string senha = null)
        {
            _arquivo = arquivo;
            _usuario = usuario;
            _senha = senha;
        }

        public int Porta => ((IPEndPoint)_ouvinte.LocalEndpoint).Port;

        public void Iniciar(int porta)
        {
            _ouvinte = new TcpListener(IPAddress.Loopback, porta);
            _ouvinte.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            _ouvinte.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    var cliente = await _ouvinte.AcceptTcpClientAsync();
                    _clientes.Add(cliente);
                    _ = Task.Run(() => Atender(cliente));
                }
            });
        }

        /// <summary>
        /// Turns the clock off: it stops listening and drops its connections.
        /// </summary>
        public void Parar()
        {
            _ouvinte.Stop();
            _clientes.ForEach(c => c.Close());
        }

        private void Atender(TcpClient cliente)
        {
            byte[] chaveAes = null;
            using (cliente)
            {
                var fluxo = cliente.GetStream();
                byte[] quadro;
                while ((quadro = LerQuadro(fluxo)) != null)
                {
                    byte[] iv = null;
                    string comando;
                    if (chaveAes != null)
                    {
                        iv = quadro.Take(16).ToArray();
                        comando = Aes(false, chaveAes, iv, quadro.Skip(16).ToArray());
                    }
                    else
                        comando = Codificacao.GetString(quadro);

                    var partes = comando.Split(new[] { '+' }, 4);
                    var (erro, dados) = Responder(partes, ref chaveAes);
                    var resposta = $"{partes[0]}+{(partes.Length > 1 ? partes[1] : "")}+{erro:000}+{dados}";
                    byte[] carga;
                    if (iv != null)
                    {
                        var novoIv = new byte[16];
                        RandomNumberGenerator.Create().GetBytes(novoIv);
                        carga = novoIv.Concat(AesBytes(true, chaveAes, novoIv, Codificacao.GetBytes(resposta))).ToArray();
                    }
                    else
                        carga = Codificacao.GetBytes(resposta);
                    var saida = Quadro(carga);
                    var primeiro = saida.Length > 128 ? saida.Length / 2 : saida.Length;
                    fluxo.Write(saida, 0, primeiro);
                    if (primeiro < saida.Length)
                    {
                        Thread.Sleep(1200);
                        fluxo.Write(saida, primeiro, saida.Length - primeiro);
                    }
                }
            }
        }

        private (int, string) Responder(string[] partes, ref byte[] chaveAes)
        {
            var comando = partes.Length > 1 ? partes[1] : "";
            var dados = partes.Length > 3 ? partes[3] : "";
            var hexa = _usuario != null;

            if (comando == "RA")
            {
                var chavePublica = _rsa.ExportParameters(false);
                return (0, Convert.ToBase64String(chavePublica.Modulus) + "]" + Convert.ToBase64String(chavePublica.Exponent));
            }
            if (comando == "EA")
            {
                var campos = Codificacao.GetString(_rsa.Decrypt(Convert.FromBase64String(dados), false)).Split(']');
                if (!hexa || campos.Length < 4 || campos[1] != _usuario || campos[2] != _senha)
                    return (30, "Credenciais recusadas");
                chaveAes = Convert.FromBase64String(campos[3]);
                return (0, "");
            }
            if (hexa && chaveAes == null)
                return (31, "");

            var relogio = RelogioSimulado.AbrirArquivo(_arquivo);
            var campo = dados.Split(']');
            switch (comando)
            {
                case "EH":
                    relogio.DataHora = DateTime.ParseExact(campo[0], "dd/MM/yy HH:mm:ss", CultureInfo.InvariantCulture);
                    relogio.HorarioVerao = campo[1] == "00/00/00" ? null : campo[1] + "-" + campo[2];
                    break;
                case "EE":
                    relogio.Empregador = new EmpregadorRelogio { Tipo = int.Parse(campo[0]), Inscricao = campo[1], Cei = campo[2], RazaoSocial = campo[3] };
                    relogio.Local = campo[4];
                    break;
                case "EU":
                    var entradas = dados.Substring(dados.IndexOf('+') + 1).Split(new[] { ']' }, StringSplitOptions.RemoveEmptyEntries).Select(e => e.Split('[')).ToList();
                    relogio.IncluirUsuarios(entradas.Where(e => e[0] == "I").Select(e => new UsuarioRelogio { Pis = e[1], Nome = e[2], Cartao = e[5] }));
                    relogio.ExcluirUsuarios(entradas.Where(e => e[0] == "E").Select(e => e[1]));
                    break;
                case "RR":
                    var registros = campo[0] == "N"
                        ? relogio.RegistrosDesde(long.Parse(campo[2]))
                        : relogio.Registros.Where(r => r.DataHora >= DateTime.ParseExact(campo[2], "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture)).OrderBy(r => r.Nsr).ToList();
                    return (0, string.Join("]", registros.Take(int.Parse(campo[1])).Select(r => r.Afd())));
                case "RU":
                    return (0, string.Join("]", relogio.Usuarios.Skip(int.Parse(campo[1])).Take(int.Parse(campo[0])).Select(u => $"{u.Pis}[{u.Nome}[{u.Cartao}")));
                default:
                    return (10, "");
            }
            relogio.Gravar();
            return (0, "");
        }

        private static byte[] LerQuadro(NetworkStream fluxo)
        {
            var cabecalho = new byte[3];
            if (!Ler(fluxo, cabecalho) || cabecalho[0] != 2)
                return null;
            var carga = new byte[cabecalho[1] | (cabecalho[2] << 8)];
            var fim = new byte[2];
            return Ler(fluxo, carga) && Ler(fluxo, fim) ? carga : null;
        }

        private static bool Ler(NetworkStream fluxo, byte[] destino)
        {
            for (var lidos = 0; lidos < destino.Length;)
            {
                var n = fluxo.Read(destino, lidos, destino.Length - lidos);
                if (n == 0)
                    return false;
                lidos += n;
            }
            return true;
        }

        private static byte[] Quadro(byte[] carga)
        {
            var quadro = new List<byte> { 2, (byte)(carga.Length & 0xff), (byte)((carga.Length >> 8) & 0xff) };
            quadro.AddRange(carga);
            quadro.Add(quadro.Skip(1).Aggregate((byte)0, (x, b) => (byte)(x ^ b)));
            quadro.Add(3);
            return quadro.ToArray();
        }

        private static string Aes(bool encriptar, byte[] chave, byte[] iv, byte[] dados) => Codificacao.GetString(AesBytes(encriptar, chave, iv, dados));

        private static byte[] AesBytes(bool encriptar, byte[] chave, byte[] iv, byte[] dados)
        {
            using var aes = System.Security.Cryptography.Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            using var transformacao = encriptar ? aes.CreateEncryptor(chave, iv) : aes.CreateDecryptor(chave, iv);
            return transformacao.TransformFinalBlock(dados, 0, dados.Length);
        }
    }
}
