/*
 * Records a log message for a clock connection, to the text log when gravarTxt is set and to the
 * repository when the clock's GravarLog flag is 'S'.
 */
using Dalririo.Ponto.Rep.Domain.Entities;
using Dalririo.Ponto.Rep.Domain.Interface.IRepository;
using Dalririo.Ponto.Rep.Domain.Interface.IService;
using Dalririo.Ponto.Rep.Infra;
using Dalririo.Ponto.Rep.Repository.Repositories;
using System.Threading.Tasks;

namespace Dalririo.Ponto.Rep.Repository.Services
{
    internal class LogService : ILogService
    {
        private readonly ILogRepository _logRepository;

        public LogService()
        {
            _logRepository = new LogRepository();
        }

        public async Task<bool> Salvar(string conteudo, ConfiguracaoConexao configuracao, bool gravarTxt = true)
        {
            if (gravarTxt)
                LogEventos.GravarLog(conteudo);

            // Codigo goes through ToString and int.Parse, so a value above int.MaxValue throws
            // instead of saving.
            if (configuracao.Relogio.GravarLog.Equals('S'))
                await _logRepository.Salvar(int.Parse(configuracao.Codigo.ToString()), conteudo);
            return true;
        }
    }
}
