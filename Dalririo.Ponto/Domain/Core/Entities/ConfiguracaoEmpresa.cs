/*
 * Holds a company's settings row, keyed by company, with a responsible person's CPF.
 */
namespace Dalririo.Ponto.Domain.Core.Entities
{
    public class ConfiguracaoEmpresa
    {
        public const string NomeTabela = "EMP002";

        public long EmpresaId { get; set; }
        public long CpfResponsavel { get; set; }
    }
}
