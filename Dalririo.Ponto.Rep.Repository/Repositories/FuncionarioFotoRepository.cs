/*
 * Looks up the stored photo path of one employee, identified by company, establishment and
 * registration number, and returns it as a list of zero or one domain FuncionarioFoto.
 */
using Dalririo.Ponto.Rep.Domain.Entities;
using Dalririo.Ponto.Rep.Domain.Interface.IRepository;
using Dalririo.Ponto.Rep.Repository.Entities;
using Dalririo.Ponto.Rep.Repository.Helpers;
using System.Collections.Generic;

namespace Dalririo.Ponto.Rep.Repository.Repositories
{
    public sealed class FuncionarioFotoRepository : BaseRepository<Domain.Entities.FuncionarioFoto>, IFuncionarioFotoRepository
    {
        public IList<Domain.Entities.FuncionarioFoto> RetornarFotoFuncionario(long empresa, long estabelecimento, long matricula)
        {
            using (var session = ConexaoNHibernate.OpenSession(false))
            {
                // SingleOrDefault throws if more than one row shares all three keys, and gives
                // null when no row does.
                var foto = session.QueryOver<Repository.Entities.FuncionarioFoto>()
                                  .Where(e => e.Empresa == empresa && e.Estabelecimento == estabelecimento && e.Matricula == matricula)
                                  .SingleOrDefault();
                var lista = new List<Domain.Entities.FuncionarioFoto>();

                if (foto != null)
                {
                    // Matricula is used in the filter but is not copied, so the returned object
                    // carries only Empresa, Estabelecimento and CaminhoFoto.
                    var funcionarioFoto = new Domain.Entities.FuncionarioFoto
                    {
                        Empresa = foto.Empresa,
                        Estabelecimento = foto.Estabelecimento,
                        CaminhoFoto = foto.CaminhoFoto
                    };
                    lista.Add(funcionarioFoto);
                }
                    
                return lista;
            }
        }
    }
}
