/*
 * Adds a ToHashSet extension that copies any sequence into a HashSet, dropping duplicates; a null
 * comparer means default equality.
 */
using System.Collections.Generic;

namespace QuadaLor.Core
{
    public static class Extensions
    {
        public static HashSet<T> ToHashSet<T>(this IEnumerable<T> source, IEqualityComparer<T> comparer = null)
        {
            return new HashSet<T>(source, comparer);
        }
    }
}
