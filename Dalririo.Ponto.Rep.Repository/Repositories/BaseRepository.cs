/*
 * Generic repository base for any reference type T, declared as implementing IBaseRepository<T>
 * and inherited by ConfiguracaoConexaoRepository.
 */
using Dalririo.Ponto.Rep.Domain.Entities;
using Dalririo.Ponto.Rep.Domain.Interface.IRepository;
using Dalririo.Ponto.Rep.Repository.Entities;
using Dalririo.Ponto.Rep.Repository.Helpers;
using NHibernate;

namespace Dalririo.Ponto.Rep.Repository.Repositories
{
    public class BaseRepository<T> : IBaseRepository<T> where T : class
    {

    }
}
