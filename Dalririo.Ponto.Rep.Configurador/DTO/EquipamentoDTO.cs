/*
 * Data record describing one device: code, description, maker, model, IP address, NSR counter,
 * serial number, firmware and location, all freely settable.
 */
using System.ComponentModel;

namespace Dalririo.Ponto.Rep.Configurador.DTO
{
    public class EquipamentoDTO
    {
        /// <summary>
        /// Description attributes carry an accented display label for a property, and only four
        /// properties have one.
        /// </summary>
        [Description("Código")]
        public int Codigo { get; set; }

        [Description("Descrição")]
        public string Descricao { get; set; }
        public string Fabricante { get; set; }
        public string Modelo { get; set; }
        public string IP { get; set; }

        [Description("NSR")]
        public long Nsr { get; set; }

        [Description("Número Série")]
        public string NumeroSerie { get; set; }
        public string Firmware { get; set; }
        public string Local { get; set; }
    }
}
