/*
 * Holds a decimal Versao, a Release string and a non-nullable DataLiberacao.
 */
using System;

namespace Dalririo.Licencas.Dto.ViewModels
{
    public class VersaoSistemaVM
    {
        public decimal Versao { get; set; }

        public string Release { get; set; }

        public DateTime DataLiberacao { get; set; }
    }
}
