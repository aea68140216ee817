using System.Globalization;
using System.Linq;

namespace Dalririo.Ponto.Rep.Domain.Entities
{
    public class ControleVersao
    {
        public string Versao { get; set; }
        public decimal DataVersao { get; set; }   

        /// <summary>
        /// Keeps the first dot and removes the later ones, each part after it taking two digits,
        /// so "1.2.3" becomes 1.0203. Throws when Versao has no dot.
        /// </summary>
        public decimal VersaoFormatada
        {
            get
            {
                var pontoEx = this.Versao.IndexOf('.');
                var versaoFormatada = this.Versao.Remove(pontoEx) + "." + string.Concat(this.Versao.Substring(pontoEx + 1).Split('.').Select(parte => parte.PadLeft(2, '0')));
                return decimal.Parse(versaoFormatada, CultureInfo.InvariantCulture);
            }
        }
    }
}
