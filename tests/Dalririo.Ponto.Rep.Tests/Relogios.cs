/*
 * Keeps each simulated clock's state as a JSON file named after its IP, all in one folder.
 * Preparar empties that folder and publishes it through RELOGIOS_DIR so the tested code reads the
 * same files, which is why Gravar and Ler need Preparar first.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using SdkRelogios;

namespace Dalririo.Ponto.Rep.Tests
{
    /// <summary>
    /// The simulated clocks' data files, in a folder of their own for each test class.
    /// </summary>
    public static class Relogios
    {
        public static string Pasta => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "relogios-teste");

        public static void Preparar()
        {
            if (Directory.Exists(Pasta))
                Directory.Delete(Pasta, true);
            Directory.CreateDirectory(Pasta);
            Environment.SetEnvironmentVariable("RELOGIOS_DIR", Pasta);
        }

        public static void Gravar(string ip, RelogioSimulado relogio) => File.WriteAllText(Path.Combine(Pasta, ip + ".json"), JsonConvert.SerializeObject(relogio));

        public static RelogioSimulado Ler(string ip) => RelogioSimulado.Abrir(ip);

        /// <summary>
        /// All records share one day and differ only by the hour given.
        /// </summary>
        public static RegistroRelogio Registro(long nsr, string pis, int hora) => new RegistroRelogio { Nsr = nsr, Pis = pis, DataHora = new DateTime(2026, 12, 1, hora, 0, 0) };
    }
}
