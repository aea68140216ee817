using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Dalririo.Ponto.Rep.Connection.Helpers.Henry
{
    /// <summary>
    /// Cryptography of the Henry handshake and frames: the clock's RSA public key (RA reply,
    /// "modulus]exponent" in Base64) encrypts the credentials with the new AES key (EA), then every
    /// frame is AES-CBC with a random IV.
    /// </summary>
    public static class CriptografiaHenry
    {
        private const string _nomeContainer = "Dalririo.Ponto.Rep.Henry";

        public static Encoding Encoding { get; } = Encoding.GetEncoding("ISO-8859-1");

        /// <summary>
        /// Both keys carry the modulus and exponent the clock sent; the clock keeps its private part.
        /// </summary>
        public static (RSAParameters, RSAParameters) CalcularChaves(string chave)
        {
            var partes = chave.Split(']');
            var parametros = new RSAParameters
            {
                Modulus = Convert.FromBase64String(partes[0].Trim()),
                Exponent = Convert.FromBase64String(partes[1].Trim())
            };
            return (parametros, parametros);
        }

        public static byte[] GerarChave()
        {
            var chave = new byte[16];
            using var gerador = RandomNumberGenerator.Create();
            gerador.GetBytes(chave);
            return chave;
        }

        public static void PersistirChaveRSANoContainer(RSAParameters chave)
        {
            using var rsa = new RSACryptoServiceProvider(new CspParameters { KeyContainerName = _nomeContainer }) { PersistKeyInCsp = true };
            rsa.ImportParameters(chave);
        }

        public static byte[] EncriptarRSA(string texto, RSAParameters chavePrivada, RSAParameters chavePublica, bool oaep)
        {
            using var rsa = new RSACryptoServiceProvider();
            rsa.ImportParameters(chavePublica);
            return rsa.Encrypt(Encoding.GetBytes(texto), oaep);
        }

        public static byte[] EncriptarStringParaBytes(string texto, byte[] chave, byte[] iv)
        {
            using var aes = CriarAes(chave, iv);
            using var encriptador = aes.CreateEncryptor();
            var bytes = Encoding.GetBytes(texto);
            return encriptador.TransformFinalBlock(bytes, 0, bytes.Length);
        }

        public static string DecriptarByteParaString(byte[] dados, byte[] chave, byte[] iv)
        {
            using var aes = CriarAes(chave, iv);
            using var decriptador = aes.CreateDecryptor();
            return Encoding.GetString(decriptador.TransformFinalBlock(dados, 0, dados.Length));
        }

        private static Aes CriarAes(byte[] chave, byte[] iv)
        {
            var aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = chave;
            aes.IV = iv;
            return aes;
        }
    }
}
