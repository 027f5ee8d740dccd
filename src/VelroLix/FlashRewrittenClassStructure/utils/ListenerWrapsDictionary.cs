/*
 * Process-wide map from an original function to its wrapper. There is one map per pair of type
 * arguments, because the dictionary is a static field of the generic class.
 */
using System.Collections.Generic;

namespace VelroLix.FlashRewrittenClassStructure.utils
{
    public static class ListenerWrapsDictionary<T1, T2>
    {
        static Dictionary<T1, T2> _dictionary = new Dictionary<T1, T2>();

        public static void Put(T1 sourceFunc, T2 wrap)
        {
            // On a duplicate key it logs an error and still calls Add, which then throws
            // ArgumentException.
            if (_dictionary.ContainsKey(sourceFunc)) TMLogger.instance.error("ListenerWrapsDictionary.put: already exist");
            _dictionary.Add(sourceFunc, wrap);
        }

        public static T2 Take(T1 sourceFunc)
        {
            // Returns default(T2), which is null for reference types, when the key is missing.
            if (_dictionary.ContainsKey(sourceFunc)) return _dictionary[sourceFunc];
            return default(T2);
        }

        public static void Remove(T1 sourceFunc)
        {
            if (_dictionary.ContainsKey(sourceFunc)) _dictionary.Remove(sourceFunc);
        }
    }
}
