/*
 * Links a company to a clock and carries that pair's NSR. NomeTabela names the database table.
 */
using System;

namespace Dalririo.Ponto.Rep.Domain.Entities
{
    public class EstabelecimentoRep
    {
        public const string NomeTabela = "APO106";

        public virtual long EmpresaId { get; set; }
        public virtual long CodigoRep { get; set; }
        public virtual long Nsr { get; set; }

        /// <summary>
        /// Identity is the company and clock pair only, so two records that differ only in Nsr
        /// compare equal and hash alike.
        /// </summary>
        public override bool Equals(object obj) => obj is EstabelecimentoRep outro && EmpresaId == outro.EmpresaId && CodigoRep == outro.CodigoRep;

        public override int GetHashCode() => Tuple.Create(EmpresaId, CodigoRep).GetHashCode();
    }
}
