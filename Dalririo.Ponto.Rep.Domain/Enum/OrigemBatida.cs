/*
 * Punch origins stored as character codes. DigitadoRelogio shares 'R' with Relogio, so the two
 * cannot be told apart.
 */
using System;

namespace Dalririo.Ponto.Rep.Domain.Enum
{
    public enum OrigemBatida
    {
        Relogio = 'R',
        BiometriaFacial = 'B',
        DigitadoRelogio = Relogio
    }
}
