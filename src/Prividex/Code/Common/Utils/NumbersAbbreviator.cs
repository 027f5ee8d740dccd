/*
 * Shortens numbers with k, M, G and T suffixes to at most one decimal place, with overloads for
 * double, decimal, int and long. Each overload walks the scales from largest to smallest and uses
 * the first one the absolute value reaches. Below 1000 the plain number is returned, formatted in
 * the invariant culture.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Prividex.Code.Common.Utils {
    public static class NumbersAbbreviator {
        /// <summary>
        /// The keys are sorted in ascending order, so index Count - 1 holds the largest scale.
        /// </summary>
        private static readonly SortedDictionary<long, string> NumberAbbreviations;

        static NumbersAbbreviator () {
            NumberAbbreviations = new SortedDictionary<long, string> {
                { 1000, "k" },
                { 1000000, "M" },
                { 1000000000, "G" },
                { 1000000000000, "T" },
            };
        }

        public static string Abbreviate (double value, bool dropFractions) {
            // Values past the top scale stay in T, so 5e15 gives 5000T.
            for (int i = NumberAbbreviations.Count - 1; i >= 0; i--) {
                var pair = NumberAbbreviations.ElementAt(i);
                long key = pair.Key;
                string valueScale = pair.Value;
                if (System.Math.Abs(value) >= key) {
                    // Dividing by a tenth of the scale and flooring keeps one decimal place. For
                    // example, 1234567 / 100000 = 12.34567, floored to 12, then divided by 10
                    // gives 1.2M, or 1M with dropFractions.
                    var valueScaled = System.Math.Floor(value / (key / 10f));
                    if (dropFractions) {
                        return System.Math.Floor(valueScaled / 10) + valueScale;
                    }

                    // Flooring rounds negative values down, so -1550 gives -15.5, floored to -16,
                    // which prints as -1.6k.
                    return (valueScaled / 10) + valueScale;
                }
            }

            return value.ToString(CultureInfo.InvariantCulture);
        }

        public static string Abbreviate(decimal value, bool dropFractions) {
            for (int i = NumberAbbreviations.Count - 1; i >= 0; i--) {
                var pair = NumberAbbreviations.ElementAt(i);
                long key = pair.Key;
                string valueScale = pair.Value;
                if (System.Math.Abs(value) >= key) {
                    var valueScaled = System.Math.Floor(value / (key / 10m));
                    if (dropFractions) {
                        return System.Math.Floor(valueScaled / 10) + valueScale;
                    }
                    return (valueScaled / 10) + valueScale;
                }
            }

            return value.ToString(CultureInfo.InvariantCulture);
        }

        public static string Abbreviate (int value, bool dropFractions) {
            // The int is widened to long, so int values take the long path.
            return Abbreviate((long)value, dropFractions);
        }

        public static string Abbreviate (long value, bool dropFractions) {
            for (int i = NumberAbbreviations.Count - 1; i >= 0; i--) {
                var pair = NumberAbbreviations.ElementAt(i);
                long key = pair.Key;
                string valueScale = pair.Value;
                if (System.Math.Abs(value) >= key) {
                    var valueScaled = System.Math.Floor((double)(value / (key / 10f)));
                    if (dropFractions) {
                        return System.Math.Floor(valueScaled / 10) + valueScale;
                    }

                    return (valueScaled / 10) + valueScale;
                }
            }

            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
