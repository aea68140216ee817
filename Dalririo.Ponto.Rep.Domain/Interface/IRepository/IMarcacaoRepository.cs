/*
 * Stores collected punches and integrates them afterwards. MarcacaoService saves each batch with
 * SalvarMarcacoes and calls IntegrarMarcacoes at the end of a collection. It uses the NSR lookups
 * to resume InnerFace collection by date.
 */
using Dalririo.Ponto.Rep.Domain.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dalririo.Ponto.Rep.Domain.Interface.IRepository
{
    public interface IMarcacaoRepository : IBaseRepository<Marcacao>
    {
        int UltimasInseridas { get; set; }
        long? UltimoNsrInserido { get; set; }

        /// <summary>
        /// Retorna a marcação com o NSR mais alto do coletor.
        /// </summary>
        Task<Marcacao> BuscarUltimaMarcacaoDoColetorAsync(long coletorId);

        Task<Marcacao> BuscarPorNsrAsync(long coletorId, long nsr);

        Task<bool> SalvarMarcacoes(List<Marcacao> marcacoes, ConfiguracaoConexao configuracao);

        Task<bool> IntegrarMarcacoes();
    }
}
