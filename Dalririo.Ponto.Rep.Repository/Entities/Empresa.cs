using Dalririo.Ponto.Rep.Domain.Enum;

namespace Dalririo.Ponto.Rep.Repository.Entities
{
    /// <summary>
    /// Company with its registration type and number.
    /// </summary>
    public class Empresa
    {
        /// <summary>
        /// Nome referente a tabela no banco.
        /// </summary>
        public const string NomeTabela = "EMP001";

        /// <summary>
        /// Linha de código que contém o código da empresa.
        /// </summary>
        public virtual decimal Codigo { get; set; }

        /// <summary>
        /// Linha de código que contém o tipo de inscrição da empresa.
        /// </summary>
        public virtual TipoInscricao TipoInscricao { get; set; }

        /// <summary>
        /// Linha de código que contém a inscrição da empresa.
        /// </summary>
        public virtual decimal NumeroInscricao { get; set; }
    }
}
