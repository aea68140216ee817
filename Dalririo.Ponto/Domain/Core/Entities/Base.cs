using System.Linq;

namespace Dalririo.Ponto.Domain.Core.Entities
{
    public class Base<T>
    {
        private object[] chaves;

        public override bool Equals(object obj)
        {
            // GetHashCode records each side's keys, which are then compared one by one, so two
            // objects whose key hashes collide are not taken as equal.
            if (obj is T param)
            {
                return ((object)this).GetHashCode() == param.GetHashCode()
                    && (chaves ?? new object[0]).SequenceEqual((obj as Base<T>)?.chaves ?? new object[0]);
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
            this.chaves = chaves;
            return chaves.Aggregate(17, (h, i) =>
             h ^ i.GetHashCode()
            );
        }

    }
}
