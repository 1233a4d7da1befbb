// Stand-in for Jalmenex.General, the IDE maker's shared library: base classes of domain models
// (entities equal by their identity, value objects equal by their attributes).
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.General
{
    public abstract class Entity<TKey>
    {
        protected abstract TKey GetUniqueAttribute();

        public override bool Equals(object obj)
        {
            return obj is Entity<TKey> other && GetType() == other.GetType() &&
                   EqualityComparer<TKey>.Default.Equals(GetUniqueAttribute(), other.GetUniqueAttribute());
        }

        public override int GetHashCode()
        {
            return EqualityComparer<TKey>.Default.GetHashCode(GetUniqueAttribute());
        }
    }

    public abstract class ValueObject<T> where T : ValueObject<T>
    {
        protected abstract IEnumerable<object> GetEqualityAttributes();

        public override bool Equals(object obj)
        {
            return obj is T other && GetEqualityAttributes().SequenceEqual(other.GetEqualityAttributes());
        }

        public override int GetHashCode()
        {
            return GetEqualityAttributes().Aggregate(17, (hash, item) => hash * 31 + (item?.GetHashCode() ?? 0));
        }

        public static bool operator ==(ValueObject<T> left, ValueObject<T> right)
        {
            return left is null ? right is null : left.Equals(right);
        }

        public static bool operator !=(ValueObject<T> left, ValueObject<T> right)
        {
            return !(left == right);
        }
    }

    public interface IDeepCloneable<T>
    {
        T DeepClone();
    }
}
