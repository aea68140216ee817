/*
 * Outcome of a clock action, cast to int when MarcacaoService saves a status record.
 */
namespace Dalririo.Ponto.Rep.Domain.Enum
{
    public enum StatusAcaoRep
    {
        Executando = 1,
        Finalizado = 2,
        Erro = 3
    }
}
