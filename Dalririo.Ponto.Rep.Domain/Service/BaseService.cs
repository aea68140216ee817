/*
 * Generic base that keeps the repository for entity type T, passed in by each derived service's
 * constructor.
 */
using Dalririo.Ponto.Rep.Domain.Interface.IRepository;

namespace Dalririo.Ponto.Rep.Domain.Service;

public class BaseService<T> where T : class
{
    private readonly IBaseRepository<T> _baseRepository;

    public BaseService(IBaseRepository<T> baseRepository)
    {
        _baseRepository = baseRepository;
    }

}
