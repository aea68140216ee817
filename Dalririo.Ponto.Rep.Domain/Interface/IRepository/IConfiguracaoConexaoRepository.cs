/*
 * Stores clock configurations. MarcacaoService calls Salvar after each saved batch, so the
 * advanced NSR survives a later failure.
 */
using Dalririo.Ponto.Rep.Domain.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dalririo.Ponto.Rep.Domain.Interface.IRepository
{
    public interface IConfiguracaoConexaoRepository : IBaseRepository<ConfiguracaoConexao>
    {
        IEnumerable<ConfiguracaoConexao> RetornarConfiguracoes();
        Task<IList<ConfiguracaoConexao>> RetornarTodos();
        Task<ConfiguracaoConexao> Salvar(ConfiguracaoConexao configuracao);
    }
}
