/*
 * SQL Server connection type, chosen for the sql server or sqlserver types.
 */
namespace Dalririo.Ponto.Rep.Repository.Helpers
{
    internal sealed class ConexaoSqlServer : BaseRepository.Contexts.ConexaoSqlServer { }
}
