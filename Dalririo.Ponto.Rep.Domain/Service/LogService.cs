/*
 * Writes a log message to a text log and, for clocks set to record logs, to the log repository
 * under the clock's code.
 */
using System.Threading.Tasks;
using Dalririo.Ponto.Rep.Domain.Entities;
using Dalririo.Ponto.Rep.Domain.Interface.IRepository;
using Dalririo.Ponto.Rep.Domain.Interface.IService;
using Dalririo.Ponto.Rep.Infra;

namespace Dalririo.Ponto.Rep.Domain.Service;

public class LogService : BaseService<Log>, ILogService
{
    private ILogRepository _repository;
    private readonly IConfiguracaoConexaoRepository _configuracaoConexaoRepository;

    public LogService(ILogRepository repositorio, IConfiguracaoConexaoRepository configuracaoConexaoRepositorio) : base(repositorio)
    {
        _repository = repositorio;
        _configuracaoConexaoRepository = configuracaoConexaoRepositorio;
    }

    public void AtualizarRepositorio(ILogRepository novoRepositorio)
    {
        _repository = novoRepositorio;
    }

    /// <summary>
    /// gravarTxt controls only the text log. The repository write depends only on GravarLog being
    /// 'S'. The result is true whenever no exception is thrown.
    /// </summary>
    public async Task<bool> Salvar(string conteudo, ConfiguracaoConexao configuracao, bool gravarTxt = true)
    {
        if (gravarTxt)
            LogEventos.GravarLog(conteudo);

        if (configuracao.Relogio.GravarLog == 'S')
            await _repository.Salvar(int.Parse(configuracao.Codigo.ToString()), conteudo);
        return true;
    }
}
