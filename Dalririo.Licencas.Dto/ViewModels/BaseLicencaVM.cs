using System;

namespace Dalririo.Licencas.Dto.ViewModels
{
    /// <summary>
    /// Fields shared by the WPE and WGEP licence shapes. The version setter normalises short
    /// version strings.
    /// </summary>
    public abstract class BaseLicencaVM
    {
        public string LicencadoPara { get; set; }

        private string _versao { get; set; }

        public string Versao
        {
            get => _versao;

            set
            {
                // A null value is stored as null. Dots are stripped only to count digits; any value
                // of four or more digits is stored exactly as given, dots included.
                var valor = value?.Replace(".", string.Empty);

                if (valor?.Length < 4)
                {
                    // Short values are right-padded to four digits and shown as two digit pairs,
                    // e.g. "8.1" -> "81" -> "8100" -> "81.00". A value that is not numeric throws
                    // FormatException.
                    _versao = Convert.ToInt32(valor.PadRight(4, '0')).ToString("##\\.##");
                }
                else
                {
                    _versao = value;
                }
            }
        }

        public DateTime? DataLiberacao { get; set; }

        public DateTime? DataRegistro { get; set; }

        public DateTime? DataValidade { get; set; }

        public DateTime? DataBloqueio { get; set; }

        public bool ContratoManutencao { get; set; }

        public bool Cancelado { get; set; }
    }
}
