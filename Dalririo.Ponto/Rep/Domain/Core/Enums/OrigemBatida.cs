/*
 * Punch origin code, stored as a character's numeric value.
 */
namespace Dalririo.Ponto.Rep.Domain.Core.Enums
{
    public enum OrigemBatida
    {
        Relogio = 'R'
    }
}
