/*
 * Base command carrying NumeroSerie and NumeroInscricao, both typed long.
 */
namespace Dalririo.Licencas.Dto.Commands
{
    public class RegistrarLicencaCommand
    {
        public long NumeroSerie { get; set; }

        public long NumeroInscricao { get; set; }
    }
}
