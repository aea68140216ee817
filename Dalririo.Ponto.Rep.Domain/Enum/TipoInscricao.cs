/*
 * Company registration kinds, numbered 1 to 3 and used by Empresa.
 */
using System;

namespace Dalririo.Ponto.Rep.Domain.Enum
{
    public enum TipoInscricao
    {
        Cnpj = 1, Cei = 2, Cpf = 3
    }
}
