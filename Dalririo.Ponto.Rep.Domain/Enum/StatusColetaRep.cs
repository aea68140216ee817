/*
 * Whether a clock's punches have been collected; StatusRep starts at NaoColetado.
 */
using System;

namespace Dalririo.Ponto.Rep.Domain.Enum
{
    public enum StatusColetaRep
    {
        Coletado,
        NaoColetado
    }
}
