/*
 * Stores one log entry for a clock code through NHibernate, each call opening its own session and
 * committing its own transaction.
 */
using System;
using System.Threading.Tasks;
using Dalririo.Ponto.Rep.Domain.Interface.IRepository;
using Dalririo.Ponto.Rep.Repository.Helpers;
using Dalririo.Ponto.Rep.Repository.Entities;


namespace Dalririo.Ponto.Rep.Repository.Repositories
{
    public sealed class LogRepository : BaseRepository<Domain.Entities.Log>, ILogRepository
    {
        public async Task Salvar(int codigoRelogio, string conteudo)
        {
            using (var session = ConexaoNHibernate.OpenSession(false))
            {
                // Data is stamped with the server's local time at save, so callers cannot supply
                // the moment of the event.
                var log = new Log { CodigoRelogio = codigoRelogio, Data = DateTime.Now, Conteudo = conteudo };

                using (var tx = session.BeginTransaction())
                {
                    session.SaveOrUpdate(log);

                    tx.Commit();
                }
            }
        }
    }
}
