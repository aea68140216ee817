/*
 * Lists a collector's employees that are due for sending, and saves the ones sent to that
 * collector.
 */
using Dalririo.Ponto.Rep.Domain.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dalririo.Ponto.Rep.Domain.Interface.IRepository
{
    public interface IFuncionarioRepository : IBaseRepository<Funcionario>
    {
        Task SalvarFuncionariosEnviados(List<Funcionario> funcionarios, long coletorId);
        Task<List<Funcionario>> RetornarFuncionariosParaEnvio(long coletorId);
    }
}
