namespace Dalririo.Ponto.Rep.Domain.Enum
{
    /// <summary>
    /// StatusRep starts with SemStatus.
    /// </summary>
    public enum StatusPapelBobina
    {
        Alto,
        Medio,
        Baixo,
        MuitoBaixo,
        SemPapel,
        SemStatus,
        NaoContemStatus
    }
}
