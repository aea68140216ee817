using Dalririo.Ponto.Rep.Domain.Entities;
using System.Threading.Tasks;

namespace Dalririo.Ponto.Rep.Domain.Interface.IRepository
{
    /// <summary>
    /// Looks up the newest version whether it ships as a resource or is offered for download.
    /// </summary>
    public interface IVersaoRepository
    {

        /// <summary>
        /// Busca a última versão do sistema, esteja no resource ou disponível para download
        /// </summary>
        Task<Versao> RetornarVersaoAtual(bool testeConexao = false);

    }
}
