/*
 * Employee entity derived from Base<Funcionario>. Keys, identifiers, situation and dates are all
 * held as Decimal.
 */
using System;

namespace Dalririo.Ponto.Rep.Repository.Entities
{
    public class Funcionario : Base<Funcionario>
    {
        public const string NomeTabela = "FOL201";
        public virtual Decimal Empresa { get; set; }
        public virtual Decimal Estabelecimento { get; set; }
        public virtual Decimal Matricula { get; set; }
        public virtual Decimal DataAdmissao { get; set; }
        public virtual Decimal DataDemissao { get; set; }
        public virtual Decimal Pis { get; set; }
        public virtual Decimal Cpf { get; set; }
        public virtual Decimal Situacao { get; set; }
        public virtual Decimal DataNascimento { get; set; }

        /// <summary>
        /// Hashes only the key triple Empresa, Estabelecimento and Matricula, so instances that
        /// share it hash alike whatever their other fields hold.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode(this.Empresa, this.Estabelecimento, this.Matricula);
        }
    }
}
