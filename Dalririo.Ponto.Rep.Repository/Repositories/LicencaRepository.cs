/*
 * Reads the licence row that has a positive serial number through a new NHibernate session. It
 * then copies that row's serial and inscription numbers into the domain Licenca.
 */
using System.Linq;

using Dalririo.Ponto.Rep.Domain.Entities;
using Dalririo.Ponto.Rep.Domain.Interface.IRepository;
using Dalririo.Ponto.Rep.Repository.Entities;
using Dalririo.Ponto.Rep.Repository.Helpers;

using NHibernate.Linq;

namespace Dalririo.Ponto.Rep.Repository.Repositories
{
    public sealed class LicencaRepository : BaseRepository<Repository.Entities.Licenca>, ILicencaRepository
    {
        public Domain.Entities.Licenca RetornarNumeroSerie()
        {
            using (var session = ConexaoNHibernate.OpenSession())
            {
                // SingleOrDefault throws if more than one row has a positive serial number.
                var licenca = session.QueryOver<Repository.Entities.Licenca>().Where(l => l.NumeroSerie > 0).SingleOrDefault();

                return new Domain.Entities.Licenca { NumeroSerie = licenca.NumeroSerie, NumeroInscricao = licenca.NumeroInscricao };
            }
        }
    }
}
