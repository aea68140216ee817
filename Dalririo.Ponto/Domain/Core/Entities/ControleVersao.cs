using System;
using System.Globalization;
using System.Linq;

namespace Dalririo.Ponto.Domain.Core.Entities
{
    public class ControleVersao
    {
        public const string NomeTabela = "APO900";

        public string Versao { get; set; }
        public decimal DataVersao { get; set; }

        /// <summary>
        /// Treats everything after the first dot as fractional digits, two for each part, e.g.
        /// "1.2.3" becomes 1.0203, so versions compare as decimals.
        /// </summary>
        public decimal VersaoFormatada
        {
            get
            {
                // Throws when Versao is null or has no dot, because Remove(-1) is invalid.
                int indexOfPrimeiroPonto = this.Versao.IndexOf('.');

                return decimal.Parse(this.Versao.Remove(indexOfPrimeiroPonto) + "." +
                                     string.Concat(this.Versao.Substring(indexOfPrimeiroPonto + 1).Split('.').Select(parte => parte.PadLeft(2, '0'))),
                                     CultureInfo.InvariantCulture);
            }
        }
    }
}
