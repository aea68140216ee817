using Dalririo.Ponto.Rep.Domain.Entities;
using System.Threading.Tasks;

namespace Dalririo.Ponto.Rep.Domain.Interface.IService
{
    /// <summary>
    /// Logging contract whose saves also reach the monitoring panel; the returned flag reports
    /// success, and the text file write is on by default.
    /// </summary>
    public interface ILogService
    {
        /// <summary>
        /// Salvar log no sistema e notificar no painel.
        /// </summary>
        /// <param name="conteudo">conteudo</param>
        Task<bool> Salvar(string conteudo, ConfiguracaoConexao configuracao, bool gravarTxt = true);
    }
}
