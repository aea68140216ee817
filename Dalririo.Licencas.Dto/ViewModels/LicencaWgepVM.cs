/*
 * License record that inherits name, dates, contract flags and the normalizing Versao setter from
 * BaseLicencaVM, and adds counts, module switches and links. Here NumeroSerie is int, while the
 * registration commands send it as long.
 */
namespace Dalririo.Licencas.Dto.ViewModels
{
    public class LicencaWgepVM : BaseLicencaVM
    {
        public string NumeroInscricao { get; set; }

        public int NumeroSerie { get; set; }

        public int TipoCopia { get; set; }

        public int QuantidadeLicencas { get; set; }

        public int QuantidadeFuncionarios { get; set; }

        public int QuantidadeDiasDemonstracao { get; set; }

        public bool Locacao { get; set; }

        public bool IntegradoWpe { get; set; }

        public bool LiberadoModuloFolha { get; set; }

        public bool LiberadoModuloCompetenciaTreinamento { get; set; }

        public bool LiberadoModuloCargoSalario { get; set; }

        public bool LiberadoModuloEpi { get; set; }

        public bool LiberadoModuloRpa { get; set; }

        public bool LiberadoModuloExameMedico { get; set; }

        public bool LiberadoModuloPpp { get; set; }

        public bool LiberadoModuloControleEmpresa { get; set; }

        /// <summary>
        /// Nullable, so an absent value stays distinguishable from false; LiberadoModuloSst works
        /// the same way.
        /// </summary>
        public bool? LiberadoModuloPaj { get; set; }

        public bool? LiberadoModuloSst { get; set; }

        /// <summary>
        /// Single string here, whereas LicencaWpeVM carries a typed InscricaoAdicionalVM sequence.
        /// </summary>
        public string InscricoesAdicionais { get; set; }

        public string Chave { get; set; }

        public int DistribuidorId { get; set; }

        public int Cliente { get; set; }

        public int Pedido { get; set; }
    }
}
