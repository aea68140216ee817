using System.Linq;

namespace Dalririo.Ponto.Domain.Core.Entities
{
    public class Base<T>
    {
        public override bool Equals(object obj)
        {
            // Equality compares hash codes only, so two objects whose key hashes collide are
            // treated as equal.
            if (obj is T)
            {
                var param = (T)obj;
                return ((object)this).GetHashCode() == param.GetHashCode();
            }
            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// XOR-folds the key hashes starting from 17; swapping two keys with the same value leaves
        /// the hash unchanged.
        /// </summary>
        protected int GetHashCode(params object[] chaves)
        {
            int hash = 17;
            return chaves.Aggregate(hash, (h, i) =>
             h ^ i.GetHashCode()
            );
        }

    }
}
