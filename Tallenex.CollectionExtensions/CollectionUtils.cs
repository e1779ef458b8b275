using System;
using System.Collections.Generic;

namespace Tallenex.MELVOTOR.CollectionExtensions
{
    public static class CollectionUtils
    {
        public static bool IsNullOrEmptyIList<T>(this IList<T> list)
        {
            return list == null || list.Count == 0;
        }

        /// <summary>
        /// True only for a list that is there and holds nothing.
        /// </summary>
        public static bool IsEmptyIList<T>(this IList<T> list)
        {
            return list != null && list.Count == 0;
        }

        public static bool IsNullOrEmpty<T>(this ICollection<T> collection)
        {
            return collection == null || collection.Count == 0;
        }

        public static void ForEachExt<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (T item in items)
            {
                action(item);
            }
        }

        /// <summary>
        /// Keeps the first item of each key, in the order given; the comparer, if any, compares
        /// the keys.
        /// </summary>
        public static IEnumerable<T> DistinctByExt<T, TKey>(this IEnumerable<T> items, Func<T, TKey> key, IEqualityComparer<TKey> comparer = null)
        {
            HashSet<TKey> seen = new HashSet<TKey>(comparer ?? EqualityComparer<TKey>.Default);
            foreach (T item in items)
            {
                if (seen.Add(key(item)))
                {
                    yield return item;
                }
            }
        }
    }
}
