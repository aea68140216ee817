/*
 * Collection status, coded as 'S' or 'N' character values.
 */
namespace Dalririo.Ponto.Rep.Domain.Core.Enums
{
    public enum StatusColeta
    {
        Coletada = 'S',
        NaoColetada = 'N'
    }
}
