using Dalririo.Ponto.Rep.Domain.Entities;
using System.Threading.Tasks;

namespace Dalririo.Ponto.Rep.Domain.Interface.IRepository
{
    /// <summary>
    /// Status records for a clock device; saving replaces the intermediate entries rather than
    /// adding more, so repeated saves for the same device should not pile up duplicates.
    /// </summary>
    public interface IStatusRepository : IBaseRepository<Status>
    {
        /// <summary>
        /// Salva o status do relógio e limpa os status intermediários, para evitar duplicação.
        /// </summary>
        Task Salvar(int codigoRelogio, int tipo, int status, string conteudo);
    }
}
