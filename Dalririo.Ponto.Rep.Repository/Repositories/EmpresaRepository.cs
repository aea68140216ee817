/*
 * Reads and updates company data tied to time-clock collectors through NHibernate, with each
 * method opening and closing its own session and returning a Task that is already complete.
 * RetornarEmpresaPorColetor joins an EmpresaRelogio row to its Empresa row to build one domain
 * Empresa. Salvar writes the domain StatusEnvio back into the EmpresaRelogio flag that the read
 * maps from.
 */
using Dalririo.Ponto.Rep.Domain.Entities;
using Dalririo.Ponto.Rep.Domain.Interface.IRepository;
using Dalririo.Ponto.Rep.Repository.Entities;
using Dalririo.Ponto.Rep.Repository.Helpers;
using System.Linq;
using System.Threading.Tasks;

namespace Dalririo.Ponto.Rep.Repository.Repositories
{
    public sealed class EmpresaRepository : BaseRepository<Domain.Entities.Empresa>, IEmpresaRepository
    {
        public Task<Domain.Entities.Empresa> RetornarEmpresaPorColetor(long coletor)
        {
            using (var session = ConexaoNHibernate.OpenSession(false))
            {
                // Future().FirstOrDefault enumerates the EmpresaRelogio rows and applies the
                // collector match in memory, taking the first row whose Coletores contains the
                // given number.
                var empresaRelogio = session.QueryOver<EmpresaRelogio>()
                                            .Future()
                                            .FirstOrDefault(e => e.Coletores.Any(c => c == coletor));
                if (empresaRelogio == null)
                    return Task.FromResult((Domain.Entities.Empresa)null);

                // The Empresa row is looked up by the code stored on the matched EmpresaRelogio,
                // and the result is null when that code has no Empresa row.
                var empresa = session.QueryOver<Repository.Entities.Empresa>()
                                     .Where(s => s.Codigo == empresaRelogio.Empresa)
                                     .Take(1)
                                     .SingleOrDefault();
                if (empresa == null)
                    return Task.FromResult((Domain.Entities.Empresa)null);

                return Task.FromResult(new Domain.Entities.Empresa
                {
                    Coletores = empresaRelogio.Coletores,
                    Id = (long)empresa.Codigo,
                    NumeroInscricao = (long)empresa.NumeroInscricao,
                    RazaoSocial = empresaRelogio.RazaoSocial,
                    StatusEnvio = !empresaRelogio.EmpresaEnviada ? Domain.Enum.StatusEnvioRep.NaoEnviada : Domain.Enum.StatusEnvioRep.Ativa,
                    TipoInscricao = empresa.TipoInscricao
                });
            }
        }

        public Task<Domain.Entities.Empresa> Salvar(Domain.Entities.Empresa entidade)
        {
            using (var session = ConexaoNHibernate.OpenSession(false))
            {
                var empresaRelogio = session.QueryOver<Repository.Entities.EmpresaRelogio>()
                                            .Where(s => s.Empresa == entidade.Id)
                                            .Take(1)
                                            .SingleOrDefault();

                // Any status other than Ativa, NaoEnviada included, stores false here, so a later
                // read of the same company gives NaoEnviada.
                empresaRelogio.EmpresaEnviada = entidade.StatusEnvio == Domain.Enum.StatusEnvioRep.Ativa;

                using (var tx = session.BeginTransaction())
                {
                    session.SaveOrUpdate(empresaRelogio);
                    tx.Commit();
                }
            }

            return Task.FromResult(entidade);
        }
    }
}
