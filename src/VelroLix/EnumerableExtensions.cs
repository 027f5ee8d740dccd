/*
 * Finds the zero-based position of the first matching element by walking the sequence once,
 * returning -1 when nothing matches.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace VelroLix
{
    public static class EnumerableExtensions
    {
        public static int IndexOf(this IEnumerable source, object element)
        {
            var index = 0;
            foreach (var e in source)
            {
                // Null entries are skipped but still counted, so positions stay correct, and a
                // null element never matches here.
                if (e != null && e.Equals(element))
                    return index;
                index++;
            }
            return -1;
        }

        public static int IndexOf<T>(this IEnumerable<T> source, T element) where T : class
        {
            // Returns -1 at once for a null element, since null entries in the source are never
            // compared.
            if (element == null) return -1;

            var index = 0;
            foreach (var e in source)
            {
                if (e != null && e.Equals(element))
                    return index;
                index++;
            }
            return -1;
        }

        public static int IndexOfWhere<T>(this IEnumerable<T> source, Func<T, bool> eval)
        {
            var index = 0;
            foreach (var e in source)
            {
                // Null entries are passed to eval like any other value, so eval must cope with
                // them.
                if (eval(e))
                    return index;
                index++;
            }
            return -1;
        }
    }
}
