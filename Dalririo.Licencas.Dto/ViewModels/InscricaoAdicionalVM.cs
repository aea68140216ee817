/*
 * Entry with a char TipoInscricao and two strings; LicencaWpeVM holds a sequence of them.
 */
namespace Dalririo.Licencas.Dto.ViewModels
{
    public class InscricaoAdicionalVM
    {
        public char TipoInscricao { get; set; }
        
        public string NumeroInscricao { get; set; }

        public string RazaoSocial { get; set; }
    }
}
