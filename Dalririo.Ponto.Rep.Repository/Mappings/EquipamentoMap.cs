/*
 * Maps Equipamento onto APO001, the table ConfiguracaoRelogio also uses. It shares that map's key
 * and most of its columns and adds description and layout type. Saves through either map touch the
 * same rows.
 */
using System;

using Dalririo.Ponto.Rep.Repository.Entities;

namespace Dalririo.Ponto.Rep.Repository.Mappings
{
    public class EquipamentoMap : BaseMap<Equipamento>
    {
        public EquipamentoMap() : base(ConfiguracaoRelogio.NomeTabela)
        {
            Id(e => e.Codigo, "REL_COD_REL");
            Map(e => e.Descricao, "REL_DES_REL");
            Map(e => e.Fabricante, "REL_FAB_REL");
            Map(e => e.Modelo, "REL_MOD_REL");
            Map(e => e.IP, "REL_NUM_IP");
            Map(e => e.Porta, "REL_NUM_PORTA");
            Map(e => e.Nsr, "REL_NUM_NSR");
            Map(e => e.NumeroSerie, "REL_NUM_FAB_REP");
            // TipoLayout is read and written as a single character.
            Map(e => e.TipoLayout, "REL_TPO_LAY").CustomType<Char>();
            Map(e => e.Local, "REL_LOC_INS");
            Map(e => e.TipoRep, "REL_TPO_REP");
        }
    }
}
