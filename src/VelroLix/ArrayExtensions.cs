/*
 * Array helpers. MergeWith builds a new array holding the first array's items followed by the
 * second's. ToStringArray joins elements with ", " through one static StringBuilder that every
 * call and element type shares, and clears it after each call.
 */
using System;
using System.Text;

namespace VelroLix
{
    public static class ArrayExtensions
    {
        public static T[] MergeWith<T>(this T[] first, T[] second)
        {
            // Both arrays must be non-null. For example, lengths 2 and 3 give a 5-slot result, and
            // the second array's items start at index 2.
            var result = new T[first.Length + second.Length];
            
            Array.Copy(first, result, first.Length);
            Array.Copy(second, 0, result, first.Length, second.Length);
            
            return result;
        }

        static StringBuilder _sb = new StringBuilder();
        public static string ToStringArray<T>(this T[] array)
        {
            if (array == null || array.Length == 0)
                return string.Empty;
            
            for (int i = 0; i < array.Length; i++)
            {
                _sb.Append(array[i]);
                
                if (i < array.Length - 1)
                    _sb.Append(", ");
            }
            
            var result = _sb.ToString();
            
            // The builder is cleared here so that the next call starts empty; the result string
            // was already taken.
            _sb.Clear();
            
            return result;
        }
    }
}
