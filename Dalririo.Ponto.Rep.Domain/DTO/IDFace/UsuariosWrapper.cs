/*
 * Wraps a user list under a lowercase users property, so it serializes as a users array.
 */
using System.Collections.Generic;

namespace Dalririo.Ponto.Rep.Domain.DTO.IDFace
{
    public class UsuariosWrapper
    {
        public List<Usuario> users { get; set; }
    }
}
