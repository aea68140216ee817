/*
 * Holds company data as it is sent to clocks: legal name, registration number, address and the
 * target collectors. It links back to its Empresa.
 */
using Dalririo.Ponto.Rep.Domain.Core.Enums;

namespace Dalririo.Ponto.Domain.Core.Entities
{
    public class EmpresaRelogio
    {
        public const string NomeTabela = "APOREE";

        public int Id { get; set; }
        public Empresa Empresa { get; set; }

        public string Coletores { get; set; }

        public string RazaoSocial { get; set; }
        public long NumeroInscricao { get; set; }
        public string Endereco { get; set; }
        /// <summary>
        /// Starts false on every new instance until code marks the record as sent.
        /// </summary>
        public bool EmpresaEnviada { get; set; } = false;
    }
}
