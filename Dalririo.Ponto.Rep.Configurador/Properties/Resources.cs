namespace Dalririo.Ponto.Rep.Configurador.Properties
{
    /// <summary>
    /// Message box titles used by Mensagem.
    /// </summary>
    public static class Resources
    {
        public static string Apresentacao => "Informação";
        public static string Alerta => "Alerta";
        public static string Erro => "Erro";
    }
}
