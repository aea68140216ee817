/*
 * Stores one status entry for a clock code, with a type, an operation status and a note, in its
 * own NHibernate session and transaction.
 */
using System;
using System.Threading.Tasks;
using Dalririo.Ponto.Rep.Domain.Interface.IRepository;
using Dalririo.Ponto.Rep.Repository.Helpers;
using Dalririo.Ponto.Rep.Repository.Entities;


namespace Dalririo.Ponto.Rep.Repository.Repositories
{
    public sealed class StatusRepository : BaseRepository<Domain.Entities.Status>, IStatusRepository
    {
        public async Task Salvar(int codigoRelogio, int tipo, int status, string observacao)
        {
            using (var session = ConexaoNHibernate.OpenSession(false))
            {
                var registro = new Status { CodigoRelogio = codigoRelogio, Tipo = tipo, StatusOperacao = status, Data = DateTime.Now, Observacao = observacao };

                using (var tx = session.BeginTransaction())
                {
                    session.SaveOrUpdate(registro);

                    // If SaveOrUpdate throws, Commit is skipped and disposing the uncommitted
                    // transaction rolls it back.
                    tx.Commit();
                }
            }
        }
    }
}
