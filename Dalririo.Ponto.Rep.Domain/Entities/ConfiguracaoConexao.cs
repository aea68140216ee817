/*
 * Holds what is needed to talk to one time clock: its serial, the last collected NSR, network
 * access, model details, which sends are enabled, and current statuses. The constructor creates
 * every nested part, so callers can set nested fields without null checks. MarcacaoService reads
 * and advances Nsr, then persists the whole object through the configuration repository.
 */
using Dalririo.Ponto.Rep.Domain.Enum;
using Dalririo.Ponto.Rep.Infra;
using System;

namespace Dalririo.Ponto.Rep.Domain.Entities
{
    public class ConfiguracaoConexao
    {
        public long Codigo { get; set; }
        public long NumeroSerie { get; set; }
        /// <summary>
        /// Last NSR collected. MarcacaoService starts the next collection from it, raising it to 1
        /// when below 1, and writes the advanced value back.
        /// </summary>
        public long Nsr { get; set; }
        public Comunicacao Conexao { get; set; }
        public ConfiguracaoRelogio Relogio { get; set; }
        public EnviosRelogio Envios { get; set; }
        public StatusRep Status { get; set; }


        public ConfiguracaoConexao()
        {
            Conexao = new Comunicacao();
            Relogio = new ConfiguracaoRelogio();
            Envios = new EnviosRelogio();
            Status = new StatusRep();
        }

        public class EnviosRelogio
        {
            public bool EnviaHorarioVerao { get; set; }
            public bool EnviaDataHora { get; set; }
            public bool EnviaEmpresa { get; set; }
            public bool EnviaFuncionario { get; set; }
            public bool ExcluiFuncionario { get; set; }
            public bool ForcaEnviaEmpresa { get; set; }
            public DateTime? DataInicioHorarioDeVerao { get; set; }
            public DateTime? DataFimHorarioDeVerao { get; set; }
        }
        public class ConfiguracaoRelogio
        {
            public string Fabricante { get; set; }
            public string Modelo { get; set; }
            public long Empresa { get; set; }
            public string Local { get; set; }
            public char GravarLog { get; set; }
            public FabricanteRelogio? FabricanteRelogio
            {
                get
                {
                    // Fabricante must be non-null, because ToLower runs on it first. Trimming lets
                    // padded text match, and the parse ignores case, so "controlid " yields
                    // ControlId. A name outside the enum gives null.
                    if (System.Enum.TryParse<FabricanteRelogio>(Fabricante.ToLower().Trim(),true, out var fabricante))
                    {
                        return fabricante;
                    }

                    return null;
                }
            }
        }

        public class Comunicacao
        {
            private string _usuario;
            public string Ip { get;set; }
            public int Porta { get; set; }
            public string Usuario {
                get
                {
                    return _usuario;
                }
                set {
                    // Trimming on set means padding around the stored user and password never
                    // reaches the device; null stays null because of ?.Trim.
                    _usuario = value?.Trim();
                }
            }

            private string _senha;

            public string Senha {
                get
                {
                    return _senha;
                }
                set
                {
                    _senha = value?.Trim();
                }
            }

            public long Cpf { get; set; }
            public override string ToString()
            {
                // Produces ip:port text, which appears in the collection failure message in
                // MarcacaoService. The IP goes through Utils.FormatarIp with false as its second
                // argument.
                return $"{Utils.FormatarIp(Ip, false)}:{Porta}";
            }
        }

        public class StatusRep
        {
            public StatusPapelBobina StatusPapelBobina { get; set; }
            public StatusEnvioRep StatusEnvioHorario { get; set; }
            public StatusEnvioRep StatusEnvioHorarioDeVerao { get; set; }
            public StatusColetaRep StatusColetaRep { get; set; }
            public StatusColetorRep StatusColetorRep { get; set; }
            /// <summary>
            /// StatusColetorRep is not set, so it starts at Conectado, the enum's zero member. The
            /// other statuses start as not sent, no paper status and not collected.
            /// </summary>
            public StatusRep()
            {
                StatusEnvioHorario = StatusEnvioRep.NaoEnviado;
                StatusEnvioHorarioDeVerao = StatusEnvioRep.NaoEnviado;
                StatusPapelBobina = StatusPapelBobina.SemStatus;
                StatusColetaRep = StatusColetaRep.NaoColetado;
            }

        }
    }

}
