/*
 * Links an employee, identified by company, establishment and registration number, to a photo
 * location.
 */
namespace Dalririo.Ponto.Domain.Core.Entities
{
    public class FuncionarioFoto : Base<FuncionarioFoto>
    {
        public const string NomeTabela = "FOL261";

        public FuncionarioFoto()
        {
        }

        public long Empresa { get; set; }
        public long Estabelecimento { get; set; }
        public long Matricula { get; set; }

        public string LocalFoto { get; set; }

        /// <summary>
        /// Same key fields as Funcionario; they are passed to the inherited hash helper.
        /// </summary>
        public override int GetHashCode()
        {
            return GetHashCode(Empresa, Estabelecimento, Matricula);
        }
    }
}
