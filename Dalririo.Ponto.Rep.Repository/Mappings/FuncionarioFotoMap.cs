/*
 * Maps FuncionarioFoto with a key of company, establishment and employee code, so each employee
 * has at most one stored photo path.
 */
using Dalririo.Ponto.Rep.Repository.Entities;

namespace Dalririo.Ponto.Rep.Repository.Mappings
{
    public class FuncionarioFotoMap : BaseMap<FuncionarioFoto>
    {
        public FuncionarioFotoMap() : base(FuncionarioFoto.NomeTabela)
        {
            CompositeId()
                .KeyProperty(x => x.Empresa, "FFN_COD_EMP")
                .KeyProperty(x => x.Estabelecimento, "FFN_COD_EST")
                .KeyProperty(x => x.Matricula, "FFN_COD_FUN");

            Map(x => x.CaminhoFoto, "FFN_LOC_FOTO");
        }
    }
}
