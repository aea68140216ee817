/*
 * Writes timestamped lines to the console and to log.txt beside the executable. The overload that
 * takes an exception adds the exception's text to the message and then goes through the same path.
 */
using System;
using System.IO;
using System.Linq;

namespace Dalririo.Ponto.Rep.Infra
{
    /// <summary>
    /// Text log: one line per call, written to the console and to log.txt beside the executable.
    /// </summary>
    public static class LogEventos
    {
        private static readonly object Trava = new object();

        public static string Arquivo => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log.txt");

        public static void GravarLog(params object[] conteudo)
        {
            var linha = $"{DateTime.Now:dd/MM/yyyy HH:mm:ss} {string.Concat((conteudo ?? new object[0]).Select(x => x?.ToString()))}";
            // The lock keeps lines from concurrent callers whole and in the same order in both
            // outputs.
            lock (Trava)
            {
                Console.WriteLine(linha);
                try
                {
                    // If the file can't be written (IOException), only the file copy of the line
                    // is lost; the console line has already been written.
                    File.AppendAllText(Arquivo, linha + Environment.NewLine);
                }
                catch (IOException)
                {
                }
            }
        }

        public static void GravarLog(Exception erro, params object[] conteudo)
        {
            // The exception goes after a space as its ToString text, so (erro, "Falha") gives
            // "Falha <exception text>".
            GravarLog(erro == null ? conteudo : conteudo.Concat(new object[] { " ", erro }).ToArray());
        }
    }
}
