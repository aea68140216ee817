/*
 * Maps an employee row identified by company, establishment and registration number, with dates,
 * status, PIS and CPF. Hashing goes through the inherited Base helper.
 */
using System;

namespace Dalririo.Ponto.Domain.Core.Entities
{
    public class Funcionario
        : Base<Funcionario>
    {
        public const string NomeTabela = "FOL201";

        public Funcionario()
        {
        }

        public long Empresa { get; set; }
        public long Estabelecimento { get; set; }
        public long Matricula { get; set; }

        public String Nome { get; set; }
        public DateTime DataAdmissao { get; set; }
        /// <summary>
        /// Null while the employee has no dismissal date.
        /// </summary>
        public DateTime? DataDemissao { get; set; }
        public int Situacao { get; set; }
        public DateTime? DataNascimento { get; set; }
        public long Pis { get; set; }

        public long Cpf { get; set; }

        /// <summary>
        /// Passes the three key fields to the inherited GetHashCode overload; this type does not
        /// override Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return GetHashCode(Empresa, Estabelecimento, Matricula);
        }
    }
}
