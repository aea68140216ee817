/*
 * Pair of Email and Senha strings nested in RegistrarLicencaWpeCommand.
 */
namespace Dalririo.Licencas.Dto.Commands
{
    public class UsuarioCommand
    {
        public string Email { get; set; }

        public string Senha { get; set; }
    }
}
