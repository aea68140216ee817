using System.Net;
using System.Net.Mail;
using System.Threading.Tasks;

namespace Dalririo.Ponto.Rep.Infra
{
    /// <summary>
    /// Notification e-mail through the SMTP server named in the settings (SmtpHost, SmtpPorta,
    /// SmtpUsuario, SmtpSenha, EmailDe, EmailPara). Nothing is sent when SmtpHost or EmailPara is blank.
    /// </summary>
    public class Email
    {
        public async Task Enviar(string assunto, string conteudo)
        {
            var host = Config.Retornar("SmtpHost");
            var para = Config.Retornar("EmailPara");
            if (string.IsNullOrWhiteSpace(host) || string.IsNullOrWhiteSpace(para))
            {
                LogEventos.GravarLog("E-mail não configurado: ", assunto);
                return;
            }

            int.TryParse(Config.Retornar("SmtpPorta"), out var porta);
            using var cliente = new SmtpClient(host, porta > 0 ? porta : 25);
            var usuario = Config.Retornar("SmtpUsuario");
            if (!string.IsNullOrWhiteSpace(usuario))
                cliente.Credentials = new NetworkCredential(usuario, Config.Retornar("SmtpSenha"));
            using var mensagem = new MailMessage(Config.Retornar("EmailDe"), para, assunto, conteudo);
            await cliente.SendMailAsync(mensagem);
        }
    }
}
