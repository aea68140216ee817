/*
 * Maps EstabelecimentoRep with a key of company plus clock code, storing one Nsr for each such
 * pair.
 */
using Dalririo.Ponto.Rep.Domain.Entities;

namespace Dalririo.Ponto.Rep.Repository.Mappings
{
    public class EstabelecimentoRepMap : BaseMap<EstabelecimentoRep>
    {
        public EstabelecimentoRepMap() : base(EstabelecimentoRep.NomeTabela)
        {
            CompositeId().KeyProperty(x => x.EmpresaId, "ERE_COD_EMP")
                .KeyProperty(x => x.CodigoRep, "ERE_COD_REL");

            Map(x => x.Nsr, "ERE_NUM_NSR");
        }
    }
}
