/*
 * Binds EmpresaRelogio with the surrogate key ARE_ID. Company code is a plain column, so rows may
 * repeat a company, each carrying its linked collectors and a sent status.
 */
using Dalririo.Ponto.Rep.Repository.Entities;

namespace Dalririo.Ponto.Rep.Repository.Mappings
{
    public class EmpresaRelogioMap : BaseMap<EmpresaRelogio>
    {
        public EmpresaRelogioMap() : base(EmpresaRelogio.NomeTabela)
        {
            Id(x => x.Id, "ARE_ID");
            Map(x => x.Empresa, "ARE_COD_EMP");
            Map(x => x.ColetoresVinculados, "ARE_COL_VINC");
            Map(x => x.RazaoSocial, "ARE_RAZ_SOC");
            Map(x => x.NumeroInscricao, "ARE_NUM_INSCR");
            Map(x => x.Endereco, "ARE_END");
            Map(x => x.EmpresaEnviada, "ARE_STATUS_ENV");
        }
    }
}
