/*
 * Formats dates with a default time-then-day.month.year template and left-pads values to a minimum
 * length.
 */
using System;

namespace VelroLix.FlashRewrittenClassStructure.utils
{
    public static class TMStringUtil
    {
        public static string formatDateTime(DateTime? date = null, string template = "HH:mm:ss dd.MM.yyyy") {
            // With no date given it uses the current UTC time, not local time.
            if (!date.HasValue) date = DateTime.UtcNow;

            return date.Value.ToString(template);
        }

        public static string padZero(object s, int n) {
            return padChar(s.ToString(), '0', n);
        }

        /// <summary>
        /// Prepends the pad character until the length reaches n; for example, padZero(7, 3) yields
        /// "007", and a string already n or more characters long is returned unchanged.
        /// </summary>
        public static string padChar(object s, char @char, int n) {
            var ret = s.ToString();
            if (ret.Length >= n) return ret;

            var padded = ret;
            for (int i = 0; i < n - ret.Length; i++) {
                padded = string.Format("{0}{1}", @char, padded);
            }

            return padded;
        }
    }
}
