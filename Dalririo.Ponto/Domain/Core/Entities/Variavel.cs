/*
 * Holds a named string value that belongs to a company.
 */
namespace Dalririo.Ponto.Domain.Core.Entities
{
    public class Variavel
    {
        public const string NomeTabela = "APO108";

        public int EmpresaId { get; set; }
        public string Nome { get; set; }
        public string Valor { get; set; }
    }
}
