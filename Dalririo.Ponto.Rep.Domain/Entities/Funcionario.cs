/*
 * Employee as sent to a clock. It derives the clock's user code and password, and its send status
 * stamps the send time itself.
 */
using Dalririo.Ponto.Rep.Domain.Enum;
using System;
using System.Collections.Generic;

namespace Dalririo.Ponto.Rep.Domain.Entities
{
    public class Funcionario
    {
        private StatusEnvioRep _statusEnvio;

        public long Id { get; set; }
        public long Empresa { get; set; }
        public long Filial { get; set; }
        public string Nome { get; set; }
        public long Matricula { get; set; }
        public long Pis { get; set; }
        public long Cpf { get; set; }
        public long Cracha { get; set; }
        public long Senha { get; set; }
        public long CodigoRelogio
        {
            get
            {
                // A zero badge number means none was issued, so the registration number is used
                // instead; for example, Cracha 0 and Matricula 42 give 42.
                return Cracha == 0? Matricula : Cracha;
            }
        }

        public string SenhaRelogio
        {
            get
            {
                // A nonzero Senha is used as is. Otherwise the birth date becomes day*100 + month,
                // so day 7 of month 3 gives 703 and then "0703"; with no birth date the result is
                // "0000". Padding makes short values four digits, and Substring keeps only the
                // first four, so 123456 becomes "1234".
                return (Senha != 0 ? Senha : DataNascimento.HasValue ? DataNascimento.Value.Month + DataNascimento.Value.Day * 100 : 0)
                        .ToString()
                        .PadLeft(4, '0')
                        .Substring(0, 4);
            }
        }
        // ddmm
        public DateTime? DataNascimento { get; set; }
        public DateTime DataAdmissao { get; set; }
        public DateTime? DataDemissao { get; set; }
        public DateTime? DataEnviado { get; set; }
        public IList<long> Coletores { get; set; }
        public string LocalFoto { get; set; }
        public string FotoImage64 { get; set; }
        public virtual char Tipo { get; set; }
        public StatusEnvioRep StatusEnvio { get => _statusEnvio; set
            {
                // Setting Enviado records the current local time every time, even if the status
                // was already Enviado. Any other status leaves the previous DataEnviado in place.
                if (value == StatusEnvioRep.Enviado)
                {
                    DataEnviado = DateTime.Now;
                }
                _statusEnvio = value;

            } }
        public bool Enviado { get => StatusEnvio == StatusEnvioRep.Enviado; }
    }
}
