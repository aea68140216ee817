/*
 * Runs per-clock actions on connection configurations: filtering the stored configurations,
 * sending daylight-saving and date/time data to a clock through an IConexaoRep, reading its paper
 * status and closing the connection. Each action writes a log entry through LogService. Some
 * actions also write a status row through StatusService, and most then save the configuration
 * through the current repository. AtualizarRepositorio swaps the repository used by every later
 * call, while the log and status services keep the configuration repository given at construction.
 * The parameterless RetornarConfiguracoes overlays sending flags read from app config and a fresh
 * status onto each stored configuration.
 */
using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using Dalririo.Ponto.Rep.Domain.Entities;
using Dalririo.Ponto.Rep.Domain.Enum;
using Dalririo.Ponto.Rep.Domain.Interface;
using Dalririo.Ponto.Rep.Domain.Interface.IRepository;
using Dalririo.Ponto.Rep.Infra;

namespace Dalririo.Ponto.Rep.Domain.Service;

public class ConfiguracaoConexaoService(
        IConfiguracaoConexaoRepository repositorio,
        ILogRepository logRepository,
        IStatusRepository statusRepository)
    : BaseService<ConfiguracaoConexao>(repositorio)
{
    private readonly LogService _logService = new(logRepository, repositorio);
    private readonly StatusService _statusService = new(statusRepository, repositorio);
    /// <summary>
    /// Not readonly so that AtualizarRepositorio can replace it; the base class keeps its own
    /// reference to the original repository.
    /// </summary>
    private IConfiguracaoConexaoRepository _repositorio = repositorio;

    public void AtualizarRepositorio(IConfiguracaoConexaoRepository novoRepositorio)
    {
        _repositorio = novoRepositorio;
    }

    /// <summary>
    /// Matches manufacturer and model as case-insensitive substrings, and an empty or whitespace
    /// filter matches everything. Configurations with a blank IP are dropped unless retornarSemIp
    /// is true. Example: fabricante "Top" keeps a clock whose Fabricante is "TopData" and drops one
    /// whose Fabricante is blank.
    /// </summary>
    public async Task<List<ConfiguracaoConexao>> RetornarConfiguracoes(string fabricante = "", string modelo = "",
        bool retornarSemIp = false)
    {
        var configuracoesRetorno = new List<ConfiguracaoConexao>();

        var contemFabricante = !string.IsNullOrWhiteSpace(fabricante);
        var contemModelo = !string.IsNullOrWhiteSpace(modelo);

        // Lowercased only after the presence checks, so a whitespace-only filter is already marked
        // absent and its content is never compared.
        modelo = modelo.ToLower();
        fabricante = fabricante.ToLower();

        // Loads every configuration and filters it in memory.
        var configuracoes = await _repositorio.RetornarTodos();

        foreach (var config in configuracoes)
        {
            if (contemFabricante == false ||
                (string.IsNullOrWhiteSpace(config.Relogio.Fabricante) == false &&
                 config.Relogio.Fabricante.ToLower().Contains(fabricante)))
            {
                if (contemModelo == false || (string.IsNullOrWhiteSpace(config.Relogio.Modelo) == false &&
                                              config.Relogio.Modelo.ToLower().Contains(modelo)))
                {
                    if (string.IsNullOrWhiteSpace(config.Conexao.Ip) == false || retornarSemIp)
                    {
                        configuracoesRetorno.Add(config);
                    }
                }
            }
        }

        return configuracoesRetorno;
    }

    /// <summary>
    /// The configuration is saved, logged and given a Finalizado status row before the clock is
    /// asked to disconnect. The returned bool is the connection's own result, and the status row is
    /// written whatever it turns out to be.
    /// </summary>
    public async Task<bool> FinalizarConexao(IConexaoRep conexao, ConfiguracaoConexao configuracao)
    {
        //// Libera conexão atual e desconecta dispositivo
        await _repositorio.Salvar(configuracao);
        await _logService.Salvar("Finalizar conexão", configuracao);
        await _statusService.Salvar(configuracao, tipo: (int)TipoAcaoRep.FinalizaConexao, status: (int)StatusAcaoRep.Finalizado);
        return conexao.FinalizarConexao();
    }

    /// <summary>
    /// The flag is always logged, and nothing else happens when it is off. Both dates must be set.
    /// If either is null, the status becomes Falha, the clock is not called, and the configuration
    /// is still saved.
    /// </summary>
    public async Task EnviarHorarioVerao(IConexaoRep conexao, ConfiguracaoConexao configuracao)
    {
        await _logService.Salvar("Enviar horário de verão: " + configuracao.Envios.EnviaHorarioVerao, configuracao);
        if (configuracao.Envios.EnviaHorarioVerao)
        {
            if (configuracao.Envios.DataInicioHorarioDeVerao != null && configuracao.Envios.DataFimHorarioDeVerao != null)
            {
                configuracao.Status.StatusEnvioHorarioDeVerao =
                    conexao.AtualizarHorarioVerao(configuracao.Envios.DataInicioHorarioDeVerao.Value,
                        configuracao.Envios.DataFimHorarioDeVerao.Value);
            }
            else
            {
                configuracao.Status.StatusEnvioHorarioDeVerao = StatusEnvioRep.Falha;
                await _logService.Salvar("Horário de verão não configurado corretamente.", configuracao);
            }

            await _repositorio.Salvar(configuracao);
        }
    }

    /// <summary>
    /// Logs the flag, and only when it is on asks the clock to set its time from the configuration,
    /// keeping the clock's result in Status before saving.
    /// </summary>
    public async Task EnviarDataHora(IConexaoRep conexao, ConfiguracaoConexao configuracao)
    {
        await _logService.Salvar("Enviar horário: " + configuracao.Envios.EnviaDataHora, configuracao);
        if (configuracao.Envios.EnviaDataHora)
        {
            // The status row below is always written as Finalizado, whatever result the clock
            // returned.
            configuracao.Status.StatusEnvioHorario = conexao.AtualizarRelogio(configuracao);
            await _statusService.Salvar(configuracao, tipo: (int)TipoAcaoRep.EnvioDataHora, status: (int)StatusAcaoRep.Finalizado);
            await _repositorio.Salvar(configuracao);
        }
    }

    /// <summary>
    /// Runs unconditionally, with no flag check: reads the paper status from the clock, logs it and
    /// saves the configuration.
    /// </summary>
    public async Task RetornarStatusPapel(IConexaoRep conexao, ConfiguracaoConexao configuracao)
    {
        configuracao.Status.StatusPapelBobina = conexao.RetornarStatusPapel();
        await _logService.Salvar("Status do papel: " + configuracao.Status.StatusPapelBobina, configuracao);
        await _repositorio.Salvar(configuracao);
    }

    /// <summary>
    /// An iterator, so the repository is queried only when enumeration starts. Envios and Status
    /// are replaced on each item as it is yielded, which leaves ForcaEnviaEmpresa at its default
    /// and discards any stored status values.
    /// </summary>
    public IEnumerable<ConfiguracaoConexao> RetornarConfiguracoes()
    {
        var configuracoes = _repositorio.RetornarConfiguracoes();

        foreach (var configuracao in configuracoes)
        {
            configuracao.Envios = new ConfiguracaoConexao.EnviosRelogio
            {
                EnviaFuncionario = Config.Retornar<bool>(AppConfig.EnviarFuncionarios),
                EnviaHorarioVerao = Config.Retornar<bool>(AppConfig.EnviarHorarioVerao),
                EnviaDataHora = Config.Retornar<bool>(AppConfig.EnviarDataHora),
                ExcluiFuncionario = Config.Retornar<bool>(AppConfig.ExcluirFuncionarios),
                EnviaEmpresa = Config.Retornar<bool>(AppConfig.EnviarEmpresa),
                DataInicioHorarioDeVerao = Config.Retornar<DateTime?>(AppConfig.DataInicioHorarioVerao),
                DataFimHorarioDeVerao = Config.Retornar<DateTime?>(AppConfig.DataFimHorarioVerao)
            };
            configuracao.Status = new ConfiguracaoConexao.StatusRep();
            yield return configuracao;
        }
    }

    /// <summary>
    /// Processes the configurations one after another, and each save finishes before the next one
    /// starts.
    /// </summary>
    public async Task MarcarParaConexao(List<ConfiguracaoConexao> configuracoes)
    {
        foreach (var configuracao in configuracoes)
        {
            await MarcarParaConexao(configuracao);
        }
    }

    /// <summary>
    /// Resets the collector status to SemConexao and saves the configuration.
    /// </summary>
    public async Task MarcarParaConexao(ConfiguracaoConexao configuracao)
    {
        configuracao.Status.StatusColetorRep = StatusColetorRep.SemConexao;
        await _repositorio.Salvar(configuracao);
    }
}
