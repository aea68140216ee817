/*
 * Device model names grouped under the ControlId manufacturer.
 */
using System;

namespace Dalririo.Ponto.Rep.Domain.Enum
{
    public enum ControlId
    {
        IdClass,
        IdX,
        iDFace,
        IdClass671,
        IdClassFacial,
        xpe,
        Iclock260,
        iDAccess
    }
}
