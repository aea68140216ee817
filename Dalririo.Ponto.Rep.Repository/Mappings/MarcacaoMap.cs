/*
 * Maps Marcacao with a seven-column key: company, establishment, employee, DataBatida, HoraBatida,
 * FuncaoRelogio and SequenciaMovimento. Rows that match in everything but the sequence stay
 * distinct records.
 */
using Dalririo.Ponto.Rep.Repository.Entities;

namespace Dalririo.Ponto.Rep.Repository.Mappings
{
    public class MarcacaoMap : BaseMap<Marcacao>
    {
        public MarcacaoMap() : base(Marcacao.NomeTabela)
        {
            CompositeId()
                .KeyProperty(x => x.Empresa, "MCO_COD_EMP")
                .KeyProperty(x => x.Estabelecimento, "MCO_COD_EST")
                .KeyProperty(x => x.Funcionario, "MCO_COD_FUN")
                .KeyProperty(x => x.DataBatida, "MCO_DT_BAT")
                .KeyProperty(x => x.HoraBatida, "MCO_HOR_BAT")
                .KeyProperty(x => x.FuncaoRelogio, "MCO_FUN_REL")
                .KeyProperty(x => x.SequenciaMovimento, "MCO_SEQ_MTO");

            // The origin column binds to the _origemBatida member, not to a property.
            Map(x => x._origemBatida, "MCO_ORI_BAT");
            Map(x => x.Nsr, "MCO_NUM_NSR");
            // EnumCharType stores StatusColeta in MCO_JA_COL as a one-character code taken from
            // the enum value.
            Map(x => x.StatusColeta, "MCO_JA_COL").CustomType<NHibernate.Type.EnumCharType<Repository.Enum.StatusColeta>>();
            Map(x => x.BatidaAlocada, "MCO_BAT_ALOC");
            Map(x => x.Cracha, "MCO_COD_CRA");
            Map(x => x.NumeroFabricacaoRelogio, "MCO_NUM_FAB_REP");
            Map(x => x.ColetorId, "MCO_COD_REL");
            Map(x => x.DataRegistro, "MCO_DT_REG");
            Map(x => x.HoraRegistro, "MCO_HOR_REG");
        }
    }
}
