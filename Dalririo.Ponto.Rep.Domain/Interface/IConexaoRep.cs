/*
 * Contract for one live clock connection: connect, push clock settings, the company and employees,
 * read device statuses, and pull punches. MarcacaoService calls ColetarMarcacoes by NSR repeatedly
 * until the returned next NSR stops growing. It uses the date overload for the InnerFace model. In
 * both cases it takes the tuple's list and next NSR.
 */
using Dalririo.Ponto.Rep.Domain.Entities;
using Dalririo.Ponto.Rep.Domain.Enum;
using System;
using System.Collections.Generic;

namespace Dalririo.Ponto.Rep.Domain.Interface
{
    public interface IConexaoRep
    {
        bool ConectarRep();
        bool FinalizarConexao();
        StatusEnvioRep AtualizarHorarioVerao(DateTime dataInicio, DateTime dataFim);
        StatusEnvioRep AtualizarRelogio(ConfiguracaoConexao configuracao);
        /// <summary>
        /// Retorna tupla com lista de marcações coletadas e próximo nsr
        /// </summary>
        /// <param name="nsr">Ultimo nsr coletado</param>
        (List<Marcacao>, long) ColetarMarcacoes(long nsr, ConfiguracaoConexao configuracao);
        (List<Marcacao>, long) ColetarMarcacoes(DateTime dataInicio, ConfiguracaoConexao configuracao);
        StatusEnvioRep EnviarEmpresa(Empresa empresa);
        List<Funcionario> SincronizarFuncionarios(List<Funcionario> funcionarios, ConfiguracaoConexao configuracao);
        List<Funcionario> RetornarFuncionarios();
        StatusPapelBobina RetornarStatusPapel();
        string RetornarVersaoFirmware();
        string RetornarNumeroSerie();
    }
}
