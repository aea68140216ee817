/*
 * Holds the current version number together with its display text.
 */
using System.Globalization;

namespace Dalririo.Ponto.Rep.Domain.Entities
{
    public class Versao
    {
        private decimal _versaoAtual;

        public bool ValidaVersao { get; set; }
        public decimal VersaoAtual
        {
            get
            {
                return _versaoAtual;
            }
            set
            {
                // Setting the number rewrites VersaoTexto using an invariant dot, so 1.5 gives
                // "v1.5". Any text set directly is overwritten on the next number change.
                _versaoAtual = value;
                VersaoTexto = $"v{value.ToString(CultureInfo.InvariantCulture)}";
            }
        }

        public string VersaoTexto { get; set; }
    }
}
