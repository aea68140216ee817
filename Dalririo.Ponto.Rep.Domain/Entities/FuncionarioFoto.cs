/*
 * Maps an employee, identified by company, establishment and registration, to the path of their
 * photo file.
 */
namespace Dalririo.Ponto.Rep.Domain.Entities
{
    public class FuncionarioFoto
    {
        public virtual decimal Empresa { get; set; }
        public virtual decimal Estabelecimento { get; set; }
        public virtual decimal Matricula { get; set; }
        public virtual string CaminhoFoto { get; set; }
    }
}
