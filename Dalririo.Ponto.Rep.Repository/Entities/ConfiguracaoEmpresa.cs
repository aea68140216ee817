/*
 * Entity for table EMP002, keyed by company code, holding the responsible CPF.
 */
namespace Dalririo.Ponto.Rep.Repository.Entities
{
    public class ConfiguracaoEmpresa
    {
        public const string NomeTabela = "EMP002";

        public virtual decimal Empresa { get; set; }
        public virtual string CpfResponsavel { get; set; }
    }
}
