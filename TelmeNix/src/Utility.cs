using System.Collections.Generic;

namespace TelmeNix
{
    public static class Utility
    {
        /// <summary>
        /// Returns an empty list whose element type is taken from the example, so a list of an
        /// anonymous type can be declared.
        /// </summary>
        public static List<T> CreateEmptyListByExample<T>(this IEnumerable<T> example)
        {
            return new List<T>();
        }
    }
}
