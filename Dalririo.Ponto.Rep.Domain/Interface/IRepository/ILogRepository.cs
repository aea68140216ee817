/*
 * Saves a log text under a clock's code.
 */
using Dalririo.Ponto.Rep.Domain.Entities;
using System.Threading.Tasks;

namespace Dalririo.Ponto.Rep.Domain.Interface.IRepository
{
    public interface ILogRepository : IBaseRepository<Log>
    {
        Task Salvar(int codigoRelogio, string conteudo);
    }
}
