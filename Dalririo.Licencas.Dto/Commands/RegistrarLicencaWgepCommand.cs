/*
 * Extends the base registration command with a string Chave property.
 */
namespace Dalririo.Licencas.Dto.Commands
{
    public class RegistrarLicencaWgepCommand : RegistrarLicencaCommand
    {
        public string Chave { get; set; }
    }
}
