/*
 * Returns the photo records of one employee, found by company, establishment and registration.
 */
using Dalririo.Ponto.Rep.Domain.Entities;
using System.Collections.Generic;

namespace Dalririo.Ponto.Rep.Domain.Interface.IRepository
{
    public interface IFuncionarioFotoRepository : IBaseRepository<FuncionarioFoto>
    {
        IList<FuncionarioFoto> RetornarFotoFuncionario(long empresa, long estabelecimento, long matricula);
    }
}
