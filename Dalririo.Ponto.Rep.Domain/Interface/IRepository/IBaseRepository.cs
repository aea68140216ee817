namespace Dalririo.Ponto.Rep.Domain.Interface.IRepository
{
    /// <summary>
    /// Marker interface named by every repository of entity T.
    /// </summary>
    public interface IBaseRepository<T> where T : class
    {
    }
}
