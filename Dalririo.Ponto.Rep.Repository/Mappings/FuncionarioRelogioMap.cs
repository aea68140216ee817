/*
 * Maps FuncionarioRelogio with the surrogate key ARF_ID. Company, establishment and employee code
 * are plain columns, so one employee may appear in several rows.
 */
using Dalririo.Ponto.Rep.Repository.Entities;

namespace Dalririo.Ponto.Rep.Repository.Mappings
{
    public class FuncionarioRelogioMap : BaseMap<FuncionarioRelogio>
    {
        public FuncionarioRelogioMap() : base(FuncionarioRelogio.NomeTabela)
        {
            Id(x => x.Id, "ARF_ID");
            Map(x => x.Empresa, "ARF_COD_EMP");
            Map(x => x.Estabelecimento, "ARF_COD_EST");
            Map(x => x.Cracha, "ARF_COD_CRA");
            Map(x => x.Matricula, "ARF_COD_FUN");
            Map(x => x.Nome, "ARF_NOME_FUN");
            Map(x => x.Pis, "ARF_PIS");
            Map(x => x.Senha, "ARF_SENHA");
            Map(x => x.Coletores, "ARF_COL_VINC");
            // The sent-date column binds to the _dataEnviado member, not to a property.
            Map(x => x._dataEnviado, "ARF_DT_ENV");
            Map(x => x.Tipo, "ARF_TPO");
        }
    }
}
