/*
 * Extends the base registration command with a nested UsuarioCommand Usuario.
 */
namespace Dalririo.Licencas.Dto.Commands
{
    public class RegistrarLicencaWpeCommand: RegistrarLicencaCommand
    {
        public UsuarioCommand Usuario { get; set; }
    }
}
