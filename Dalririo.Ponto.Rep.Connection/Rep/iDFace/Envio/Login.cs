/*
 * Holds device credentials, serialized as "login" and "password" and set through the constructor.
 */
using Newtonsoft.Json;

namespace Dalririo.Ponto.Rep.Connection.Rep.iDFace.Envio
{
    public class Login
    {
        [JsonProperty("login")] public string Usuario { get; set; }
        [JsonProperty("password")] public string Senha { get; set; }

        public Login(string usuario, string senha)
        {
            Usuario = usuario;
            Senha = senha;
        }
    }
}
