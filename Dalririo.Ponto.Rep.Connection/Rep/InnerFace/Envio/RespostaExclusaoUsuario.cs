/*
 * Reply to a user deletion, reading only the base ret and result fields.
 */
using Newtonsoft.Json;

namespace Dalririo.Ponto.Rep.Connection.Rep.InnerFace.Envio
{
    public class RespostaExclusaoUsuario : RespostaBase
    {
        
    }
}
