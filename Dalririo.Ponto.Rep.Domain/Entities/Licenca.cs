/*
 * Licence data pairing a serial number with a registration number, as returned by
 * ILicencaRepository.
 */
namespace Dalririo.Ponto.Rep.Domain.Entities
{
    public class Licenca
    {
        public decimal NumeroSerie { get; set; }
        public decimal NumeroInscricao { get; set; }
    }
}
