/*
 * Sends a clock's linked company to that clock and keeps an in-memory record of which collectors
 * have received each company. A send is skipped when the stored company status is Ativa or this
 * instance already sent it to the collector, unless the send is forced. After each send, the
 * company and its returned status are saved only once every collector in its Coletores list is in
 * the record. The record lives only as long as the instance, so repeated calls must use the same
 * object.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalririo.Ponto.Rep.Domain.Entities;
using Dalririo.Ponto.Rep.Domain.Enum;
using Dalririo.Ponto.Rep.Domain.Interface;
using Dalririo.Ponto.Rep.Domain.Interface.IRepository;

namespace Dalririo.Ponto.Rep.Domain.Service;

public class EmpresaService(
        IEmpresaRepository repository,
        ILogRepository logRepository,
        IConfiguracaoConexaoRepository _configuracaoRepository,
        IStatusRepository statusRepository)
    : BaseService<Empresa>(repository)
{
    private readonly LogService _logService = new(logRepository, _configuracaoRepository);

    private readonly StatusService _statusService = new(statusRepository, _configuracaoRepository);
    private IEmpresaRepository _repository = repository;

    /// <summary>
    /// Maps a company key to the collector codes sent to during this instance's lifetime. Entries
    /// are written under configuracao.Relogio.Empresa and read at the skip check under empresa.Id.
    /// </summary>
    private readonly Dictionary<long, List<long>> _empresasEnviadas = new();

    public void AtualizarRepositorio(IEmpresaRepository novoRepositorio)
    {
        _repository = novoRepositorio;
    }

    public async Task EnviarEmpresa(IConexaoRep conexao, ConfiguracaoConexao configuracao)
    {
        await _logService.Salvar("Enviar empresa: " + configuracao.Envios.EnviaEmpresa, configuracao);
        if (configuracao.Envios.EnviaEmpresa || configuracao.Envios.ForcaEnviaEmpresa)
        {
            // A missing company is logged and the method returns without sending or writing a
            // status row.
            var empresa = await _repository.RetornarEmpresaPorColetor(configuracao.Codigo);

            if (empresa == null)
            {
                await _logService.Salvar(
                    "Empresa " + configuracao.Relogio.Empresa +
                    " não encontrada. Certifique-se que a vinculação está correta", configuracao);
                return;
            }

            // StatusEnvio Ativa or an earlier send to this clock counts as already sent, and the send
            // is skipped unless it is forced.
            if (empresa.StatusEnvio == StatusEnvioRep.Ativa || (_empresasEnviadas.TryGetValue(empresa.Id, out var empresasIds) &&
                empresasIds.Contains(configuracao.Codigo)))
            {
                if (configuracao.Envios.ForcaEnviaEmpresa == false)
                {
                    await _logService.Salvar("Empresa " + empresa.Id +
                                             " já enviada aos reps. Desvincule e vincule-a novamente e reinicie o serviço para enviar essa empresa", configuracao);
                    return;
                }
            }

            // Clears the force flag before sending, so a later run will not resend unless the flag
            // is set again.
            configuracao.Envios.ForcaEnviaEmpresa = false;
            // The clock's location is copied onto the company before it is sent.
            empresa.Local = configuracao.Relogio.Local;
            empresa.StatusEnvio = conexao.EnviarEmpresa(empresa);

            await _statusService.Salvar(configuracao, tipo: (int)TipoAcaoRep.EnvioEmpresa, status: (int)StatusAcaoRep.Finalizado);

            await SalvarStatusEmpresa(configuracao, empresa);
        }
    }

    /// <summary>
    /// Records this collector, then saves the company only if all its collectors are recorded.
    /// Example: with Coletores {1,2}, sending to 1 saves nothing; sending to 2 then saves the
    /// company with the status returned by that last send.
    /// </summary>
    private async Task SalvarStatusEmpresa(ConfiguracaoConexao configuracao, Empresa empresa)
    {
        if (_empresasEnviadas.ContainsKey(configuracao.Relogio.Empresa) == false)
            _empresasEnviadas.Add(configuracao.Relogio.Empresa, new List<long>());
        _empresasEnviadas[configuracao.Relogio.Empresa].Add(configuracao.Codigo);

        if (VerificaEmpresaEnviada(configuracao.Relogio.Empresa, empresa.Coletores))
        {
            await _repository.Salvar(empresa);
        }
    }

    /// <summary>
    /// Needs the key to be present, which the caller ensures by adding it first. Returns true for
    /// an empty coletores array.
    /// </summary>
    private bool VerificaEmpresaEnviada(long empresa, long[] coletores)
    {
        foreach (var coletor in coletores)
        {
            if (_empresasEnviadas[empresa].Contains(coletor) == false)
                return false;
        }
        return true;
    }
}
