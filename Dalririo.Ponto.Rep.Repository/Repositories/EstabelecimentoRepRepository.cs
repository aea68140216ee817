/*
 * Computes the next NSR for a company and clock pair and stores the EstabelecimentoRep record that
 * carries it. GerarNSR returns the next number together with a flag telling whether a row already
 * existed. Adicionar takes that flag to choose between an update and an insert.
 */
using Dalririo.Ponto.Rep.Domain.Entities;
using Dalririo.Ponto.Rep.Domain.Interface.IRepository;
using Dalririo.Ponto.Rep.Repository.Helpers;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Dalririo.Ponto.Rep.Repository.Repositories
{
    public class EstabelecimentoRepRepository : IEstabelecimentoRepRepository

    {
        public Task<(long, bool)> GerarNSR(long empresaId, long relogioId, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var session = ConexaoNHibernate.OpenSession(false))
            {
                // The query sorts this pair's rows by Nsr in descending order and keeps only the
                // top value, which is null when the pair has no rows.
                var nsr = session.QueryOver<EstabelecimentoRep>()
                        .Where(e => e.EmpresaId == empresaId && e.CodigoRep == relogioId)
                        .OrderBy(e => e.Nsr).Desc.Select(e => e.Nsr)
                        .Take(1)
                        .SingleOrDefault<long?>();

                // The next number is the highest stored Nsr plus one: a maximum of 41 gives (42,
                // true), while no row gives (1, false).
                var proximoNsr = nsr.HasValue ? nsr.Value + 1 : 1;
                var temValor = nsr.HasValue;

                return Task.FromResult((proximoNsr, temValor));
            }
        }

        public void Adicionar(EstabelecimentoRep estabelecimentoRep, bool temValor)
        {
            using (var session = ConexaoNHibernate.OpenSession(false))
            {
                using (var tx = session.BeginTransaction())
                {
                    var existente = session.QueryOver<EstabelecimentoRep>()
                                                    .Where(e => e.EmpresaId == estabelecimentoRep.EmpresaId &&
                                                                e.CodigoRep == estabelecimentoRep.CodigoRep)
                                                    .SingleOrDefault();

                    // Evicting the copy this query loaded keeps the session from holding two
                    // instances with the same identifier when the passed object is updated.
                    if (existente != null) session.Evict(existente);

                    // The lookup above only decides eviction, so a temValor of false still calls
                    // Save even when a row was found.
                    if (temValor)
                        session.Update(estabelecimentoRep);
                    else
                        session.Save(estabelecimentoRep);

                    tx.Commit();
                }
            }
        }
    }
}
