using Newtonsoft.Json;

namespace Dalririo.Ponto.Rep.Connection.Rep.InnerFace.Comandos
{
    public class ConsultarListaUsuariosCommand
    {
        //STN = true para primeira vez, false nas demais para indicar paginação.

        [JsonProperty("cmd")]
        public readonly string CMD = "getuserlist";

        public ConsultarListaUsuariosCommand(bool primeiraPagina)
        {
            PrimeiraPagina = primeiraPagina;
        }

        /// <summary>
        /// Sent as "stn" next to the fixed "cmd" field. Use true only on the first request and
        /// false for the pages after it.
        /// </summary>
        [JsonProperty("stn")]
        public bool PrimeiraPagina { get; private set; }
    }
}
