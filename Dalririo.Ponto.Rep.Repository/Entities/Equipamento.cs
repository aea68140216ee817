/*
 * Data-only entity for a device: description, maker and model, IP and port, serial number,
 * firmware, location, an Nsr value and two single-character type codes. It has no logic.
 */
using System;

namespace Dalririo.Ponto.Rep.Repository.Entities
{
    public class Equipamento
    {
        public const string NomeTabela = "APO001";

        public virtual Int32 Codigo { get; set; }
        public virtual String Descricao { get; set; }
        public virtual String Fabricante { get; set; }
        public virtual String Modelo { get; set; }
        public virtual String IP { get; set; }
        public virtual Int64 Porta { get; set; }
        public virtual Int64 Nsr { get; set; }
        public virtual String NumeroSerie { get; set; }
        public virtual String Firmware { get; set; }
        public virtual String Local { get; set; }
        public virtual Char TipoLayout { get; set; }
        public virtual Char TipoRep { get; set; }
    }
}
