/*
 * Constant key names for the program's settings, kept in one place so that every place that reads
 * or writes a setting spells its key the same way. Each constant is only the text of a key and
 * carries no default value or type.
 */
namespace Dalririo.Ponto.Rep.Infra
{
    /// <summary>
    /// Setting names. WpeRep names the cloud token, read by the service and by the cloud
    /// repositories.
    /// </summary>
    public static class AppConfig
    {
        /// <summary>
        /// Its text is the same as Config.NomePadrao, the default settings file name, so one string
        /// serves as a key here and as a file name there.
        /// </summary>
        public const string WpeRep = "wpe_rep";
        /// <summary>
        /// Config matches keys with an exact, case-sensitive comparison, so each of these must
        /// match the spelling and case used in the file.
        /// </summary>
        public const string CloudUrl = "CloudUrl";
        public const string TempoServico = "TempoServico";
        public const string ExecutarListaIp = "ExecutarListaIp";
        public const string RepConnectionString = "RepConnectionString";
        public const string EnviarFuncionarios = "EnviarFuncionarios";
        public const string EnviarHorarioVerao = "EnviarHorarioVerao";
        public const string EnviarDataHora = "EnviarDataHora";
        public const string ExcluirFuncionarios = "ExcluirFuncionarios";
        public const string EnviarEmpresa = "EnviarEmpresa";
        public const string DataInicioHorarioVerao = "DataInicioHorarioVerao";
        public const string DataFimHorarioVerao = "DataFimHorarioVerao";
        public const string UserMaster = "UserMaster";
    }
}
