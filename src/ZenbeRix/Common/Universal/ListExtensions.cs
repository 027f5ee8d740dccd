using System.Collections.Generic;

namespace ZenbeRix.Common.Universal
{
    /// <summary>
    /// A list used as a set of distinct entries (ids to load, active filters, the register queue).
    /// </summary>
    public static class ListExtensions
    {
        /// <summary>
        /// Adds the item unless the list holds it already; returns whether it was added.
        /// </summary>
        public static bool TryAdd<T>(this List<T> list, T item)
        {
            if (list.Contains(item)) return false;
            list.Add(item);
            return true;
        }

        /// <summary>
        /// Removes the item where the list holds it; returns whether it was removed.
        /// </summary>
        public static bool TryRemove<T>(this List<T> list, T item) => list.Remove(item);
    }
}
