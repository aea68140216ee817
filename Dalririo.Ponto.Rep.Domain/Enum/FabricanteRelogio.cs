/*
 * Supported clock manufacturers. ConfiguracaoRelogio.FabricanteRelogio parses the configured text
 * into these, ignoring case.
 */
using System;

namespace Dalririo.Ponto.Rep.Domain.Enum
{
    public enum FabricanteRelogio
    {
        Telematica,
        ControlId,
        Henry,
        TopData,
        Madis,
        Digicon,
        EVO
    }

}
