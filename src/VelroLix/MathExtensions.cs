/*
 * Orders two floats into a (smaller, larger) pair; equal values come back in their given order.
 */
using System.Diagnostics.CodeAnalysis;

namespace VelroLix
{
    public static class MathExtensions
    {
        [SuppressMessage("ReSharper", "CompareOfFloatsByEqualityOperator")]
        public static (float, float) MinMax(this float value1, float value) => value1 > value
            ? (value, value1)
            : (value1, value);
    }
}
