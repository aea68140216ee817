/*
 * MySQL connection type chosen by ConexaoNHibernate for unmatched database types.
 */
using Dalririo.Ponto.Rep.BaseRepository.Contexts;
using Dalririo.Ponto.Rep.Infra;

namespace Dalririo.Ponto.Rep.Repository.Helpers
{
    internal sealed class ConexaoMySql : BaseRepository.Contexts.ConexaoMySql { }
}
