/*
 * Licence entity. GetHashCode uses NumeroSerie only, so NumeroInscricao does not affect the hash.
 */
using System;

namespace Dalririo.Ponto.Rep.Repository.Entities
{
    public class Licenca : Base<Licenca>
    {
        public const string NomeTabela = "APO902";

        public virtual Decimal NumeroSerie { get; set; }
        public virtual Decimal NumeroInscricao { get; set; }

        public override int GetHashCode()
        {
            return base.GetHashCode(this.NumeroSerie);
        }
    }
}
