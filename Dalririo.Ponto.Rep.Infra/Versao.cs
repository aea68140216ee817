using System.Reflection;

namespace Dalririo.Ponto.Rep.Infra
{
    public static class Versao
    {
        /// <summary>
        /// Version of the running program (the entry assembly, else this one).
        /// </summary>
        public static string RetornarVersao()
        {
            var assembly = Assembly.GetEntryAssembly() ?? typeof(Versao).Assembly;
            return $"Versão: {assembly.GetName().Version}";
        }
    }
}
