using System.Globalization;

namespace Dalririo.Ponto.Rep.Domain.Entities
{
    public class ControleVersao
    {
        public string Versao { get; set; }
        public decimal DataVersao { get; set; }   

        /// <summary>
        /// Keeps the first dot and removes the later ones, so "1.2.3" becomes 1.23. Throws when
        /// Versao has no dot.
        /// </summary>
        public decimal VersaoFormatada
        {
            get
            {
                var pontoEx = this.Versao.IndexOf('.');
                var versaoFormatada = this.Versao.Remove(pontoEx) + "." + this.Versao.Substring(pontoEx + 1).Replace(".", "");
                return decimal.Parse(versaoFormatada, CultureInfo.InvariantCulture);
            }
        }
    }
}
