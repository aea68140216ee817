/*
 * Starts the service executable as a child process in the test output folder, with RELOGIOS_DIR
 * set to the simulated clocks' folder, and reads back the text log it writes there. Executar runs
 * one cycle and waits for it, while Iniciar is also used directly for long-running starts.
 * PortaLivre and OuvirSmtp supply loopback ports, the latter with a minimal SMTP responder
 * recording one session.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Dalririo.Ponto.Rep.Tests
{
    /// <summary>
    /// Runs the built service (copied beside the tests, so it reads their settings file) as its own
    /// process, and an SMTP listener that keeps what it receives.
    /// </summary>
    public static class Servico
    {
        public static string Diretorio => AppDomain.CurrentDomain.BaseDirectory;
        public static string Log => Path.Combine(Diretorio, "log.txt");

        public static Process Iniciar(string programa, string argumentos)
        {
            // Deleting the old log first means any text read afterwards was written by this run.
            File.Delete(Log);
            var inicio = new ProcessStartInfo(programa, argumentos) { UseShellExecute = false, WorkingDirectory = Diretorio };
            inicio.EnvironmentVariables["RELOGIOS_DIR"] = Relogios.Pasta;
            return Process.Start(inicio);
        }

        /// <summary>
        /// Main with an argument: one cycle, and the process ends with it. Returns the text log.
        /// </summary>
        public static string Executar(string argumento = "test")
        {
            using var processo = Iniciar("mono", Path.Combine(Diretorio, "Dalririo.Ponto.Rep.Service.exe") + " " + argumento);
            // Waits at most 180000 ms, three minutes, then kills the process and still reads
            // whatever log it left.
            if (!processo.WaitForExit(180000))
                processo.Kill();
            return File.ReadAllText(Log);
        }

        public static int PortaLivre()
        {
            // Port 0 lets the system pick a free port; the listener stops at once, so the port is
            // only free, not held, when the caller binds it.
            var ouvinte = new TcpListener(IPAddress.Loopback, 0);
            ouvinte.Start();
            var porta = ((IPEndPoint)ouvinte.LocalEndpoint).Port;
            ouvinte.Stop();
            return porta;
        }

        /// <summary>
        /// Accepts one SMTP session on a free loopback port and returns its text once QUIT arrives.
        /// </summary>
        public static (int, Task<string>) OuvirSmtp()
        {
            var ouvinte = new TcpListener(IPAddress.Loopback, 0);
            ouvinte.Start();
            var porta = ((IPEndPoint)ouvinte.LocalEndpoint).Port;
            var sessao = Task.Run(async () =>
            {
                using var cliente = await ouvinte.AcceptTcpClientAsync();
                // Stopping the listener after the first client means only one session is ever
                // accepted.
                ouvinte.Stop();
                var fluxo = cliente.GetStream();
                var leitor = new StreamReader(fluxo, Encoding.ASCII);
                var escritor = new StreamWriter(fluxo, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                var texto = new StringBuilder();
                escritor.WriteLine("220 localhost");
                string linha;
                var dados = false;
                while ((linha = leitor.ReadLine()) != null)
                {
                    texto.AppendLine(linha);
                    // Between DATA and a line holding only a dot, lines are message body: they are
                    // recorded, and only the dot gets a reply, 250.
                    if (dados)
                    {
                        if (linha == ".")
                        {
                            dados = false;
                            escritor.WriteLine("250 OK");
                        }
                        continue;
                    }
                    // Commands are matched case-insensitively; anything but DATA and QUIT is
                    // answered 250 OK.
                    var comando = linha.ToUpperInvariant();
                    if (comando.StartsWith("DATA"))
                    {
                        dados = true;
                        escritor.WriteLine("354 fim com .");
                    }
                    else if (comando.StartsWith("QUIT"))
                    {
                        escritor.WriteLine("221 tchau");
                        break;
                    }
                    else
                        escritor.WriteLine("250 OK");
                }
                return texto.ToString();
            });
            return (porta, sessao);
        }
    }
}
