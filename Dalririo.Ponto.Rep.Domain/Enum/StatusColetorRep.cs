/*
 * Connection state of a collector; StatusRep leaves it at Conectado, the default value.
 */
using System;

namespace Dalririo.Ponto.Rep.Domain.Enum
{
    public enum StatusColetorRep
    {
        Conectado,
        SemConexao,
        Aguardando
    }
}
