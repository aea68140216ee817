/*
 * License record built on BaseLicencaVM, so its Versao is normalized by the base setter. It nests
 * a DistribuidorVM and a sequence of InscricaoAdicionalVM objects, and stores NumeroSerie as a
 * string. Most flags and counts are plain bool and int.
 */
namespace Dalririo.Licencas.Dto.ViewModels
{
    using System.Collections.Generic;

    public class LicencaWpeVM : BaseLicencaVM
    {
        public string NumeroSerie { get; set; }

        public int QuantidadeFuncionarios { get; set; }

        public int QuantidadeUsuarios { get; set; }

        public int QuantidadeSupervisores { get; set; }

        public int QuantidadeColetorVirtual { get; set; }

        /// <summary>
        /// Char codes; TipoCopia is also char here but int in LicencaWgepVM, and both default to
        /// '\0'.
        /// </summary>
        public char TipoBancoDeDados { get; set; }

        public char TipoCopia { get; set; }

        public bool Portaria1510 { get; set; }

        public bool Portaria671 { get; set; }

        public bool WpeRep { get; set; }

        public bool SupervisorWeb { get; set; }

        public bool QuiosqueWeb { get; set; }

        public bool RegistroWeb { get; set; }

        public bool QuiosqueMobile { get; set; }

        public int QuantidadeQuiosqueMobile { get; set; }

        public bool Epi { get; set; }

        public bool IntegracaoWgep { get; set; }

        public bool IntegracaoWacesso { get; set; }

        public string NumeroInscricao { get; set; }

        public bool Bloqueado { get; set; }

        public int TipoPlano { get; set; }

        public bool Saas { get; set; }

        public DistribuidorVM Distribuidor { get; set; }

        /// <summary>
        /// When unset this is null rather than empty, so enumerate it only after a null check.
        /// </summary>
        public IEnumerable<InscricaoAdicionalVM> InscricoesAdicionais { get; set; }
    }
}
