/*
 * Opens a session, passing testeConexao through, and reads the single ControleVersao row. It
 * returns that row's VersaoFormatada with ValidaVersao fixed to true.
 */
using System.Threading.Tasks;

using Dalririo.Ponto.Rep.Domain.Entities;
using Dalririo.Ponto.Rep.Domain.Interface.IRepository;
using Dalririo.Ponto.Rep.Repository.Entities;
using Dalririo.Ponto.Rep.Repository.Helpers;

using NHibernate.Linq;

namespace Dalririo.Ponto.Rep.Repository.Repositories
{
    public sealed class VersaoRepository : BaseRepository<Versao>, IVersaoRepository
    {
        public async Task<Versao> RetornarVersaoAtual(bool testeConexao = false)
        {
            using (var session = ConexaoNHibernate.OpenSession(testeConexao))
            {
                // The query runs synchronously inside the using block, and Task.FromResult only
                // wraps the finished result.
                return await Task.FromResult(new Versao { ValidaVersao = true, VersaoAtual = (session.QueryOver<Entities.ControleVersao>().SingleOrDefault().VersaoFormatada) });
            }
        }
    }
}
