/*
 * Lists paper-roll states, from paper levels to printer condition codes, numbered implicitly from
 * zero in declaration order.
 */
namespace Dalririo.Ponto.Rep.Domain.Enum
{
    /// <summary>
    /// StatusRep starts with SemStatus.
    /// </summary>
    public enum StatusPapelBobina
    {
        /// <summary>
        /// Alto is 0, the default value, so inserting a member anywhere shifts every later number.
        /// </summary>
        Alto,
        Medio,
        Baixo,
        MuitoBaixo,
        SemPapel,
        SemStatus,
        NaoContemStatus,
        CODIGO_IMPRESSORA_OFF,
        CODIGO_COVER_OFF,
        CODIGO_PAPER_NEAR_END,
        CODIGO_PAPER_OUT,
        CODIGO_NONE,
        CODIGO_STATUS_PAPER_ERROR
    }
}
