using System;
using System.Collections.Generic;

namespace TelmeNix.Collections.Generic
{
    /// <summary>
    /// Compares items with a delegate. The delegate says nothing about hashing, so every item gets
    /// the same hash code and equal items are never separated.
    /// </summary>
    public sealed class DelegateEqualityComparer<T> : IEqualityComparer<T>
    {
        private readonly Func<T, T, bool> _equals;

        private DelegateEqualityComparer(Func<T, T, bool> equals)
        {
            _equals = equals;
        }

        public static DelegateEqualityComparer<T> Create(Func<T, T, bool> equals)
        {
            return new DelegateEqualityComparer<T>(equals);
        }

        public bool Equals(T x, T y)
        {
            return _equals(x, y);
        }

        public int GetHashCode(T obj)
        {
            return 0;
        }
    }
}
