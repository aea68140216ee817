/*
 * Loads the company linked to a collector code and saves company records.
 */
using Dalririo.Ponto.Rep.Domain.Entities;
using System.Threading.Tasks;

namespace Dalririo.Ponto.Rep.Domain.Interface.IRepository
{
    public interface IEmpresaRepository : IBaseRepository<Empresa>
    {
        Task<Empresa> RetornarEmpresaPorColetor(long coletor);
        Task<Empresa> Salvar(Empresa empresa);
    }
}
