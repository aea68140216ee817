/*
 * Tracks an NSR value for each company and clock pair, and compares entries by that pair.
 */
using System;

namespace Dalririo.Ponto.Domain.Core.Entities
{
    public class EstabelecimentoRep
    {
        public const string NomeTabela = "APO106";

        public virtual long EmpresaId { get; set; }
        public virtual long CodigoRep { get; set; }
        public virtual long Nsr { get; set; }

        /// <summary>
        /// Nsr is left out of the comparison, so two entries with different Nsr values still count
        /// as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var item = obj as EstabelecimentoRep;

            if (item == null)
                return false;

            return this.EmpresaId == item.EmpresaId
                && this.CodigoRep == item.CodigoRep;
        }

        /// <summary>
        /// Hashes the same two fields that Equals compares, so equal entries share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return Tuple.Create(
                this.EmpresaId,
                this.CodigoRep).GetHashCode();
        }

    }
}
