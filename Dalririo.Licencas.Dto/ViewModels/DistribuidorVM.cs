/*
 * Holds an integer Id plus RazaoSocial and NumeroInscricao as strings.
 */
namespace Dalririo.Licencas.Dto.ViewModels
{
    public class DistribuidorVM
    {
        public int Id { get; set; }

        public string RazaoSocial { get; set; }

        public string NumeroInscricao { get; set; }
    }
}
