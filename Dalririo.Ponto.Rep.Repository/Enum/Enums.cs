/*
 * Enum values are character codes; Valida equals NaoColetada, both 'N'.
 */
using System;

namespace Dalririo.Ponto.Rep.Repository.Enum
{
    public enum TipoLayout
    {
        Integracao         = 'I'
    }

    public enum StatusColeta
    {
        Coletada = 'S',
        NaoColetada = 'N',
        Valida = NaoColetada
    }
}
