/*
 * Records one status row per clock action through the status repository, with the clock code,
 * action type, result and an optional note.
 */
using System.Threading.Tasks;
using Dalririo.Ponto.Rep.Domain.Entities;
using Dalririo.Ponto.Rep.Domain.Interface.IRepository;

namespace Dalririo.Ponto.Rep.Domain.Service;

public class StatusService : BaseService<Status>
{
    private IStatusRepository _repository;
    private readonly IConfiguracaoConexaoRepository _configuracaoConexaoRepository;

    public StatusService(IStatusRepository repositorio, IConfiguracaoConexaoRepository configuracaoConexaoRepositorio)
        : base(repositorio)
    {
        _repository = repositorio;
        _configuracaoConexaoRepository = configuracaoConexaoRepositorio;
    }

    public void AtualizarRepositorio(IStatusRepository novoRepositorio)
    {
        _repository = novoRepositorio;
    }

    /// <summary>
    /// Callers pass tipo and status as enum values cast to int. The code goes through int.Parse, so
    /// a code outside the int range throws OverflowException. Returns true once the save completes.
    /// </summary>
    public async Task<bool> Salvar(ConfiguracaoConexao configuracao, int tipo, int status, string observacao = "")
    {
        await _repository.Salvar(int.Parse(configuracao.Codigo.ToString()), tipo, status, observacao);

        return true;
    }
}
