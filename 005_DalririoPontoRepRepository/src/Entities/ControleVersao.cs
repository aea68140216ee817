using System;
using System.Globalization;

namespace Dalririo.Ponto.Rep.Repository.Entities
{
    public class ControleVersao
    {
        /// <summary>
        /// Nome referente a tabela no banco.
        /// </summary>
        public const string NomeTabela = "APO900";

        /// <summary>
        /// Linha de código referente a versão atual do sistema.
        /// </summary>
        public virtual string Versao { get; set; }

        /// <summary>
        /// Linha de código referente a data da atualizaçăo.
        /// </summary>
        public virtual decimal DataVersao { get; set; }

        /// <summary>
        /// Linha de código referente a versão atual do software formatada para evitar erros de comparação e ordenação.
        /// </summary>
        public virtual decimal VersaoFormatada
        {
            get
            {
                // The first dot divides whole and fractional parts; a version with no dot gives -1
                // and Remove throws.
                int index = Versao.IndexOf('.');

                // Later dots are removed so the version compares as one decimal, e.g. "2.10.3"
                // becomes 2.103; invariant culture keeps the dot as separator.
                return Decimal.Parse(Versao.Remove(index) + "." + Versao.Substring(index + 1).Replace(".", ""), CultureInfo.InvariantCulture);
            }
        }
    }
}
