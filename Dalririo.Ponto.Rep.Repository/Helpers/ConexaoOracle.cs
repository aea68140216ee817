/*
 * Oracle connection type, chosen by ConexaoNHibernate for the oracle type.
 */
namespace Dalririo.Ponto.Rep.Repository.Helpers
{
    internal sealed class ConexaoOracle : BaseRepository.Contexts.ConexaoOracle { }
}
