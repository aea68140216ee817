/*
 * Holds a company, its registration type and number, and the list of its clock-side company
 * records.
 */
using System.Collections.Generic;
using Dalririo.Ponto.Rep.Domain.Core.Enums;


namespace Dalririo.Ponto.Domain.Core.Entities
{
    public class Empresa
    {
        public const string NomeTabela = "EMP001";

        public long Id { get; set; }
        /// <summary>
        /// Not initialised here, so it is null until something assigns it.
        /// </summary>
        public List<EmpresaRelogio> Relogios { get; set; }

        public TipoInscricao TipoInscricao { get; set; }
        public long NumeroInscricao { get; set; }
    }
}
