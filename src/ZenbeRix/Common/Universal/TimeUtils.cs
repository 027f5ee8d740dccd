using System;
using System.Collections.Generic;
using Prividex.Code.Common.Utils;

namespace ZenbeRix.Common.Universal
{
    /// <summary>
    /// Countdown texts from a number of seconds.
    /// </summary>
    public static class TimeUtils
    {
        /// <summary>
        /// Colon-delimited, minutes and seconds at least: 330 gives "05:30".
        /// </summary>
        public static string Format(long seconds) =>
            TimeSpanToHumanReadable.ToColonDelimited(Math.Max(0, seconds), TimeSpanToHumanReadable.ColonDelimitedShortening.ToMinutes);

        /// <summary>
        /// DoubleDot gives the colon-delimited text; the other formats name the units ("1d 2h"), from the largest
        /// that is not zero, at most elementsCount of them.
        /// </summary>
        public static string Format(ref long count, ref TimeLocalizationFormat format, ref int elementsCount)
        {
            if (format == TimeLocalizationFormat.DoubleDot) return Format(count);

            var time = TimeSpan.FromSeconds(Math.Max(0, count));
            var units = new (long value, string key)[]
            {
                ((long)time.TotalDays, "common.days"), (time.Hours, "common.hours"),
                (time.Minutes, "common.minutes"), (time.Seconds, "common.seconds")
            };
            var parts = new List<string>();
            foreach (var (value, key) in units)
            {
                if (parts.Count == 0 && value == 0 && key != "common.seconds") continue;
                if (parts.Count == elementsCount) break;
                parts.Add(value + Shortcuts.Localization.GetLocalizedString(key));
            }
            return string.Join(" ", parts);
        }
    }
}
