/*
 * Describes a registered clock device: its network address, last NSR, serial number, firmware and
 * layout type. IEquipamentoRepository reads and updates these records.
 */
namespace Dalririo.Ponto.Rep.Domain.Entities
{
    public class Equipamento
    {
        public int Codigo { get; set; }
        public string Descricao { get; set; }
        public string Fabricante { get; set; }
        public string Modelo { get; set; }
        public string IP { get; set; }
        public long Nsr { get; set; }
        public string NumeroSerie { get; set; }
        public string Firmware { get; set; }
        public string Local { get; set; }
        public char TipoLayout { get; set; }
    }
}
