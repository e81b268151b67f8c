using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ValbeLia.ObdeVo.Util
{
    /// <summary>
    /// Compares objects by reference, whatever their Equals says.
    /// </summary>
    public class ReferenceComparer<T> : IEqualityComparer<T>
        where T : class
    {
        public bool Equals(T x, T y)
        {
            return ReferenceEquals(x, y);
        }

        public int GetHashCode(T obj)
        {
            return RuntimeHelpers.GetHashCode(obj);
        }
    }
}
