/*
 * Yes or no flag, stored as the characters 'S' and 'N'.
 */
using System;

namespace Dalririo.Ponto.Rep.Domain.Enum
{
    public enum TipoConfiguracao
    {
        Sim = 'S',
        Nao ='N'
    }
}
