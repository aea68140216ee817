/*
 * Synchronizes a clock's pending employees. It loads the list for the collector, removes
 * exclusions in some cases, attaches photo paths (plus base64 image data for one model), logs each
 * entry, hands the list to the clock connection and saves what the clock reports as sent. Any
 * exception in that flow is caught, logged with the clock IP, recorded as an Erro status and
 * returned as Falha. AtualizarRepositorio replaces only the employee repository; the photo, log
 * and status dependencies are fixed at construction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dalririo.Ponto.Rep.Domain.Entities;
using Dalririo.Ponto.Rep.Domain.Enum;
using Dalririo.Ponto.Rep.Domain.Interface;
using Dalririo.Ponto.Rep.Domain.Interface.IRepository;

namespace Dalririo.Ponto.Rep.Domain.Service;

public class FuncionarioService(
        IFuncionarioRepository repository,
        IFuncionarioFotoRepository funcionarioFotoRepository,
        ILogRepository logRepository,
        IConfiguracaoConexaoRepository configuracaoConexaoRepository,
        IStatusRepository statusRepository)
    : BaseService<Funcionario>(repository)
{
    private readonly IFuncionarioFotoRepository _funcionarioFotoRepository = funcionarioFotoRepository;
    private readonly LogService _logService = new(logRepository, configuracaoConexaoRepository);
    private readonly StatusService _statusService = new(statusRepository, configuracaoConexaoRepository);
    private IFuncionarioRepository _repository = repository;

    public void AtualizarRepositorio(IFuncionarioRepository novoRepositorio)
    {
        _repository = novoRepositorio;
    }

    public async Task SalvarFuncionariosEnviados(List<Funcionario> funcionarios, long coletorId)
    {
        await _repository.SalvarFuncionariosEnviados(funcionarios, coletorId);
    }

    public async Task<List<Funcionario>> RetornarFuncionariosParaEnvio(long coletorId)
    {
        return await _repository.RetornarFuncionariosParaEnvio(coletorId);
    }

    /// <summary>
    /// Returns NaoEnviado when sending is off, and then writes no status row. Returns Enviado after
    /// a full run and Falha after any exception.
    /// </summary>
    public async Task<StatusEnvioRep> EnviarFuncionarios(IConexaoRep conexao, ConfiguracaoConexao configuracao)
    {
        try
        {
            await _logService.Salvar("Enviar funcionário: " + configuracao.Envios.EnviaFuncionario, configuracao);

            if (configuracao.Envios.EnviaFuncionario == false)
                return StatusEnvioRep.NaoEnviado;

            var funcionarios = await RetornarFuncionariosParaEnvio(configuracao.Codigo);

            // Exclusion entries (Tipo 'E') are removed when exclusion is off, and also on
            // biometric TopData clocks even when it is on. Example: ExcluiFuncionario true,
            // FabricanteRelogio TopData, Modelo "Inner Bio" sends only the 'I' entries.
            if (
                !configuracao.Envios.ExcluiFuncionario ||
                    ( configuracao.Relogio.FabricanteRelogio.ToString().ToLower().Contains("topdata") 
                    && configuracao.Relogio.Modelo.ToLower().Contains("bio")
                    )
                )
            {
                funcionarios = funcionarios.Where(x => x.Tipo != 'E').ToList();
            }

            // The photo repository is optional; without it no employee gets photo data.
            if (_funcionarioFotoRepository is not null)
            {
                foreach (var funcionario in funcionarios)
                {
                    var retorno = _funcionarioFotoRepository.RetornarFotoFuncionario(funcionario.Empresa, funcionario.Filial, funcionario.Matricula);
                    // Only the first photo record is used, and any path containing "SEMFOTO", in
                    // any letter case, counts as no photo.
                    if (retorno.Count > 0 && !retorno[0].CaminhoFoto.ToUpper().Contains("SEMFOTO"))
                    {
                        funcionario.LocalFoto = retorno[0].CaminhoFoto;

                        if (IsTopDataInnerFace(configuracao))
                        {
                            // Reads the whole file synchronously. A missing or unreadable file
                            // throws, which sends the whole call to the catch path, so no employee
                            // is sent.
                            funcionario.FotoImage64 = Convert.ToBase64String(File.ReadAllBytes(funcionario.LocalFoto));
                        }
                    }
                }
            }

            // The two counts cover only Tipo 'I' and 'E'. Entries with any other Tipo are counted
            // in neither, are still sent, and are labelled Exclusão in the per-employee log below.
            await _logService.Salvar(funcionarios.Where(x => x.Tipo == 'I').ToList().Count + " funcionários vinculados para envio", configuracao);
            await _logService.Salvar(funcionarios.Where(x => x.Tipo == 'E').ToList().Count + " funcionários vinculados para exclusão", configuracao);

            foreach (var funcionario in funcionarios)
            {
                await _logService.Salvar(
                    "-> Nome: " + funcionario.Nome + " CPF/PIS: " + funcionario.Pis + " Tipo: " +
                    (funcionario.Tipo == 'I' ? "Inclusão" : "Exclusão"), configuracao);
            }

            await _logService.Salvar(
                "Sincronizando funcionários para envio! Solicitado exclusão dos funcionários? " + (configuracao.Envios.ExcluiFuncionario ? "Sim" : "Não"), configuracao);
            // The clock returns the subset it handled, and only that subset is saved as sent. The
            // status note below counts the whole list.
            var funcionariosEnviados = conexao.SincronizarFuncionarios(funcionarios, configuracao);
            await SalvarFuncionariosEnviados(funcionariosEnviados, configuracao.Codigo);
            await _logService.Salvar(
                "Final da integração de funcionários com o REP -> IP: " + configuracao.Conexao.Ip +
                " Fabricante/Modelo: " + configuracao.Relogio.Fabricante + " - " + configuracao.Relogio.Modelo, configuracao);
            await _statusService.Salvar(configuracao, tipo: (int)TipoAcaoRep.EnvioFuncionario, status: (int)StatusAcaoRep.Finalizado, observacao: funcionarios.Count() + " funcionários pra envio/exclusão");
            return StatusEnvioRep.Enviado;
        }
        catch (Exception ex)
        {
            await _logService.Salvar($"{ex}Ocorreu um erro ao integrar os funcionários ao relógio {configuracao.Conexao.Ip}", configuracao);
            await _statusService.Salvar(configuracao, tipo: (int)TipoAcaoRep.EnvioFuncionario, status: (int)StatusAcaoRep.Erro, observacao: "Ocorreu um erro ao integrar os funcionários");
            return StatusEnvioRep.Falha;
        }

    }

    /// <summary>
    /// Returns true when no clock entry shares the employee's Pis, that is, when the employee is
    /// missing from the clock list.
    /// </summary>
    private static bool VerificaFuncionarioNaLista(List<Funcionario> funcionariosRelogio, Funcionario funcionario)
    {
        foreach (var funcionarioRelogio in funcionariosRelogio)
        {
            if (funcionarioRelogio.Pis == funcionario.Pis) 
                return false;
        }

        return true;
    }

    /// <summary>
    /// Compares Fabricante and Modelo to the enum names for exact equality, ignoring case, unlike
    /// the substring test on FabricanteRelogio used for the exclusion filter.
    /// </summary>
    private bool IsTopDataInnerFace( ConfiguracaoConexao configuracao)
    {
        if (configuracao.Relogio.Fabricante.ToLower() == FabricanteRelogio.TopData.ToString().ToLower())
        {
            return configuracao.Relogio.Modelo.ToLower() == Topdata.InnerFace.ToString().ToLower();
        }

        return false;
    }

    /// <summary>
    /// Keeps registered employees whose Pis is not on the clock. A null registered list yields an
    /// empty list.
    /// </summary>
    private List<Funcionario> FiltrarFuncionariosExclusao(List<Funcionario> funcionariosRelogio,
        List<Funcionario> funcionariosCadastrados)
    {
        var funcionariosRetorno = new List<Funcionario>();

        if (funcionariosCadastrados != null)
        {
            foreach (var funcionario in funcionariosCadastrados)
            {
                if (VerificaFuncionarioNaLista(funcionariosRelogio, funcionario))
                    funcionariosRetorno.Add(funcionario);
            }

            return funcionariosRetorno;
        }

        return funcionariosRetorno;
    }
}
