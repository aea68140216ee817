/*
 * Binds Empresa to EMP001, keyed by company code, and converts the inscription type column to and
 * from the TipoInscricao enum.
 */
using Dalririo.Ponto.Rep.Domain.Enum;
using Dalririo.Ponto.Rep.Repository.Entities;

namespace Dalririo.Ponto.Rep.Repository.Mappings
{
    public class EmpresaMap : BaseMap<Empresa>
    {
        public EmpresaMap() : base(Empresa.NomeTabela)
        {
            Id(x => x.Codigo, "CGE_COD_EMPR");
            Map(x => x.TipoInscricao, "CGE_TIPO_INSCR").CustomType<TipoInscricao>();
            Map(x => x.NumeroInscricao, "CGE_NUM_INSCR");
        }
    }
}
