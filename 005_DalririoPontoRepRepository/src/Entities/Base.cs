namespace Dalririo.Ponto.Rep.Repository.Entities
{
    /// <summary>
    /// Equality helper comparing objects by hash code.
    /// </summary>
    public class Base<T>
    {
        public override bool Equals(object obj)
        {
            if (obj is T)
            {
                T objeto = (T)obj;

                // Equal hash codes count as equal, so two keys that collide compare equal.
                return ((object)this).GetHashCode() == objeto.GetHashCode();
            }
            else
            {
                return false;
            }
        }

        public override int GetHashCode() => base.GetHashCode();

        protected int GetHashCode(params object[] chaves)
        {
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
