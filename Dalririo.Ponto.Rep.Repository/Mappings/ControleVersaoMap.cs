/*
 * Maps the version table with the version date as identifier and the version number beside it.
 */
using Dalririo.Ponto.Rep.Repository.Entities;

namespace Dalririo.Ponto.Rep.Repository.Mappings
{
    public class ControleVersaoMap : BaseMap<ControleVersao>
    {
        public ControleVersaoMap() : base(ControleVersao.NomeTabela)
        {
            Id(v => v.DataVersao, "VER_DT_VERSAO");
            Map(v => v.Versao, "VER_NUM_VERSAO");
        }
    }
}
