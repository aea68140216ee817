/*
 * Flat license record that, unlike LicencaWgepVM and LicencaWpeVM, does not derive from
 * BaseLicencaVM and declares its own copies of those fields. Its NumeroSerie and NumeroInscricao
 * are strings, counts are int and module switches are bool. It holds no logic, since every member
 * is an auto-property.
 */
using System;

namespace Dalririo.Licencas.Dto.ViewModels
{
    public class LicencaWacessoVM
    {
        public string LicenciadoPara { get; set; }

        public string NumeroSerie { get; set; }

        public string NumeroInscricao { get; set; }

        public int CopiaRegistrada { get; set; }

        public int QuantidadeServer { get; set; }

        public int QuantidadeEquipamento { get; set; }

        public bool LiberadoModuloAcademia { get; set; }

        public bool LiberadoModuloEscola { get; set; }

        public bool LiberadoModuloRefeitorio { get; set; }

        public bool LiberadoModuloHospital { get; set; }

        public bool LiberadoModuloCondominio { get; set; }

        public bool LiberadoModuloPortaria { get; set; }

        public bool IntegradoWpe { get; set; }

        public bool CopiaDemonstracao { get; set; }

        public bool CopiaCancelada { get; set; }

        public int BancoDeDados { get; set; }

        public string NomeRevendedor { get; set; }

        public int Distribuidor { get; set; }

        public bool PossuiContrato { get; set; }

        public DateTime? DataBloqueio { get; set; }

        /// <summary>
        /// The three date properties are virtual, so a subclass can override them.
        /// </summary>
        public virtual DateTime? DataRegistro { get; set; }

        public virtual DateTime? DataValidade { get; set; }

        /// <summary>
        /// Not nullable, so an unset value reads as DateTime.MinValue.
        /// </summary>
        public virtual DateTime DataLiberacao { get; set; }

        public bool AgendaWeb { get; set; }

        public int QuantidadeUsuariosAgendaWeb { get; set; }

        public bool IntegracaoFuncionario { get; set; }

        public bool IntegracaoPaciente { get; set; }

        public bool ModuloConsentimentoLGPD { get; set; }

        public string ChaveRegistro { get; set; }

        /// <summary>
        /// Plain string, so it skips the digit padding that the BaseLicencaVM Versao setter
        /// applies.
        /// </summary>
        public string Versao { get; set; }
    }
}
