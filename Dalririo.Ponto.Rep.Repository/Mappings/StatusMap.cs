/*
 * Maps Status keyed by clock code plus status type, so each clock keeps one row per type whose
 * date, result and note are overwritten.
 */
using Dalririo.Ponto.Rep.Repository.Entities;

namespace Dalririo.Ponto.Rep.Repository.Mappings
{
    public class StatusMap : BaseMap<Status>
    {
        public StatusMap() : base(Status.NomeTabela)
        {
            CompositeId()
                .KeyProperty(x => x.CodigoRelogio, "SRE_COD_REP")
                .KeyProperty(y => y.Tipo, "SRE_TPO_SRE");

            Map(x => x.Data, "SRE_DT_SRE");
            Map(x => x.StatusOperacao, "SRE_STA_SRE");
            Map(x => x.Observacao, "SRE_OBS_SRE");
        }
    }
}
