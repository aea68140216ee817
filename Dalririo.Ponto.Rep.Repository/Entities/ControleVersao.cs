using System;
using System.Globalization;
using System.Linq;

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

                // Each later part takes two digits so the version compares as one decimal, e.g.
                // "2.10.3" becomes 2.1003 and "2.9.3" 2.0903; invariant culture keeps the dot as
                // separator.
                return Decimal.Parse(Versao.Remove(index) + "." + String.Concat(Versao.Substring(index + 1).Split('.').Select(parte => parte.PadLeft(2, '0'))), CultureInfo.InvariantCulture);
            }
        }
    }
}
