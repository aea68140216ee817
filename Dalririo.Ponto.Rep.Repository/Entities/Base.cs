using System.Linq;

namespace Dalririo.Ponto.Rep.Repository.Entities
{
    /// <summary>
    /// Equality helper comparing objects by their key values.
    /// </summary>
    public class Base<T>
    {
        private object[] chaves;

        public override bool Equals(object obj)
        {
            if (obj is T)
            {
                T objeto = (T)obj;

                // GetHashCode records each side's keys, which are then compared one by one, so
                // two keys whose hashes collide do not compare equal.
                return ((object)this).GetHashCode() == objeto.GetHashCode()
                    && (chaves ?? new object[0]).SequenceEqual(((object)objeto as Base<T>)?.chaves ?? new object[0]);
            }
            else
            {
                return false;
            }
        }

        public override int GetHashCode() => base.GetHashCode();

        protected int GetHashCode(params object[] chaves)
        {
            this.chaves = chaves;
            int hashCode = 0;

            foreach (object objeto in chaves)
            {
                // XOR of key hashes; swapping equal-typed keys gives the same value, and a null
                // key throws.
                hashCode ^= objeto.GetHashCode();
            }

            return hashCode;
        }
    }
}
