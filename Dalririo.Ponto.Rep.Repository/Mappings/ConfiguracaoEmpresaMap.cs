/*
 * Binds ConfiguracaoEmpresa to EMP002, using the company code column as identifier and mapping the
 * CPF column.
 */
using Dalririo.Ponto.Rep.Repository.Entities;

namespace Dalririo.Ponto.Rep.Repository.Mappings
{
    public class ConfiguracaoEmpresaMap : BaseMap<ConfiguracaoEmpresa>
    {
        public ConfiguracaoEmpresaMap() : base(ConfiguracaoEmpresa.NomeTabela)
        {
            Id(x => x.Empresa, "CPE_COD_EMPR");
            Map(x => x.CpfResponsavel, "CPE_CPF_REP");
        }
    }
}
