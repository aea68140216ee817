/*
 * Binds ConfiguracaoRelogio to APO001 with REL_COD_REL as identifier. EquipamentoMap maps the same
 * table too, so a column rename must be made in both maps.
 */
using Dalririo.Ponto.Rep.Repository.Entities;

namespace Dalririo.Ponto.Rep.Repository.Mappings
{
    public class ConfiguracaoRelogioMap : BaseMap<ConfiguracaoRelogio>
    {
        public ConfiguracaoRelogioMap() : base(ConfiguracaoRelogio.NomeTabela)
        {
            Id(x => x.Codigo, "REL_COD_REL");
            Map(x => x.Fabricante, "REL_FAB_REL");
            Map(x => x.Modelo, "REL_MOD_REL");
            Map(x => x.Ip, "REL_NUM_IP");
            Map(x => x.Porta, "REL_NUM_PORTA");
            Map(x => x.NumeroSerie, "REL_NUM_FAB_REP");
            Map(x => x.Local, "REL_LOC_INS");
            Map(x => x.Nsr, "REL_NUM_NSR");
            Map(x => x.Empresa, "REL_COD_EMP_REP");
            Map(x => x.Usuario, "REL_USUARIO_REL");
            Map(x => x.Senha, "REL_SENHA_REL");
            // TipoRep and GravarLog are single-character columns mapped to char properties.
            Map(x => x.TipoRep, "REL_TPO_REP");
            Map(x => x.GravarLog, "REL_SIT_LEITOR2");
        }
    }
}
