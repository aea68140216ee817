/*
 * Maps Funcionario to the table named by its NomeTabela constant, with a three-part composite key
 * plus date, PIS, CPF and situation columns.
 */
using Dalririo.Ponto.Rep.Repository.Entities;

namespace Dalririo.Ponto.Rep.Repository.Mappings
{
    public class FuncionarioMap : BaseMap<Funcionario>
    {
        public FuncionarioMap() : base(Funcionario.NomeTabela)
        {
            // Employees are identified by company, establishment and registration number together;
            // none alone is unique.
            CompositeId()
                .KeyProperty(a => a.Empresa, "FUN_COD_EMP")
                .KeyProperty(b => b.Estabelecimento, "FUN_COD_EST")
                .KeyProperty(c => c.Matricula, "FUN_COD_FUN");

            // Each Map binds one entity property to the column named in its second argument; all
            // these columns share the FUN_ prefix.
            Map(x => x.DataAdmissao, "FUN_DT_ADM");
            Map(x => x.DataDemissao, "FUN_DT_DEM");
            Map(x => x.DataNascimento, "FUN_DT_NAS");
            Map(x => x.Pis, "FUN_NUM_PIS");
            Map(x => x.Cpf, "FUN_NUM_CPF");
            Map(x => x.Situacao, "FUN_SIT_FUN");
        }
    }
}
