/*
 * Formats durations as text in three styles: compact Russian with abbreviated units, spelled-out
 * Russian with a word form chosen per count, and colon-separated digits. The abbreviation fields
 * start with Russian defaults and are overwritten once in Start from the localization provider, so
 * ToRussian output depends on whether that has happened yet. Both Russian formatters share one
 * rule: leading zero units are skipped, every smaller unit after the first non-zero one is kept,
 * and seconds appear only when non-zero or when nothing else was written. The long overloads
 * convert seconds to a TimeSpan and delegate.
 */
using System;

using System.Collections.Generic;

using Prividex.Code.Common.Utils;
using Prividex.Code.Common.Interfaces;

using com.rensavik.Unity.Converged;

namespace Prividex.Code.Modules.TimespanToHumanReadable
{
    class TimespanToHumanReadable : ConvergedMonoBehaviour
    {
        /// <summary>
        /// Used until Start replaces them with localized strings; ToRussian appends them straight
        /// after the number with no space.
        /// </summary>
        string RussianDays = "д.";
        string RussianHours = "ч.";
        string RussianMinutes = "м.";
        string RussianSeconds = "с.";

        /// <summary>
        /// Each unit's three forms go to SpellCountable.InRussian with the count; only the
        /// abbreviated fields are localized, so these words always stay Russian.
        /// </summary>
        string RussianDaysNoAbbreviations_1 = ("день");
        string RussianHoursNoAbbreviations_1 = ("час");    // "1 час"

        string RussianDaysNoAbbreviations_2 = "дня";

        string RussianDaysNoAbbreviations_3 = "дней";

        string RussianHoursNoAbbreviations_2 = "часа";

        string RussianHoursNoAbbreviations_3 = "часов";

        string RussianMinutesNoAbbreviations_1 = "минута";  // "1 минута"

        // для 2-4 минуты
        string RussianMinutesNoAbbreviations_2 = "минуты";

        // для 5-20 минут
        string RussianMinutesNoAbbreviations_3 = "минут";

        string RussianSecondsNoAbbreviations_1 = "секунда";
        string RussianSecondsNoAbbreviations_2 = "секунды";
        string RussianSecondsNoAbbreviations_3 = "секунд";

        void Start()
        {
            var localization = Convergence.Ask<IRawLocalizationDataProvider>();
            // Declared as null first so the lambda can refer to itself and unsubscribe, which
            // keeps the fields from being reassigned on later OnReady events.
            Action Handler = null;
            Handler = () =>
            {
                localization.OnReady -= Handler;

                RussianDays = localization.GetLocalizedString("timeEndings.d");
                RussianHours = localization.GetLocalizedString("timeEndings.h");
                RussianMinutes = localization.GetLocalizedString("timeEndings.m");
                RussianSeconds = localization.GetLocalizedString("timeEndings.s");
            };

            // If the provider is already ready, the handler runs immediately rather than waiting
            // on OnReady.
            if (localization.IsReady)
            {
                Handler();
            }
            else
            {
                localization.OnReady += Handler;
            }
        }

        public string ToRussian(TimeSpan timeSpan)

        {
            var retList = new List<string>();

            bool run = false;

            if (timeSpan.Days != 0)
            {
                run = true;

                retList.Add(timeSpan.Days + RussianDays);
            }

            // Once a larger unit was written, run forces smaller units out even when zero: 3600
            // seconds gives "1ч. 0м.", with seconds left out because they are zero and run is set.
            if ((timeSpan.Hours != 0) | run)
            {
                run = true;

                retList.Add(timeSpan.Hours + RussianHours);
            }

            if ((timeSpan.Minutes != 0) | run)
            {
                run = true;

                retList.Add(timeSpan.Minutes + RussianMinutes);
            }

            // The !run branch makes a zero span give "0с." instead of an empty string.
            if ((timeSpan.Seconds != 0) || !run)
            {
                retList.Add(timeSpan.Seconds + RussianSeconds);
            }

            return String.Join(" ", retList);
        }

        public string ToRussian(long seconds)
        {
            return ToRussian(TimeSpan.FromSeconds(seconds));
        }

        public string ToRussianNoAbbreviations(TimeSpan timeSpan)

        {
            var retList = new List<string>();

            bool run = false;

            if (timeSpan.Days != 0)
            {
                run = true;

                // Unlike ToRussian, a space separates number and word: 90 seconds gives "1 " plus
                // a minute form, then "30 " plus a second form.
                retList.Add("" + timeSpan.Days + " " + SpellCountable.InRussian(timeSpan.Days, RussianDaysNoAbbreviations_1, RussianDaysNoAbbreviations_2, RussianDaysNoAbbreviations_3));
            }

            if ((timeSpan.Hours != 0) | run)
            {
                run = true;

                retList.Add("" + timeSpan.Hours + " " + SpellCountable.InRussian(timeSpan.Hours, RussianHoursNoAbbreviations_1, RussianHoursNoAbbreviations_2, RussianHoursNoAbbreviations_3));

            }

            if ((timeSpan.Minutes != 0) | run)
            {
                run = true;

                retList.Add("" + timeSpan.Minutes + " " + SpellCountable.InRussian(timeSpan.Minutes, RussianMinutesNoAbbreviations_1, RussianMinutesNoAbbreviations_2, RussianMinutesNoAbbreviations_3));

            }

            if ((timeSpan.Seconds != 0) || !run)
            {
                retList.Add("" + timeSpan.Seconds + " " + SpellCountable.InRussian(timeSpan.Seconds, RussianSecondsNoAbbreviations_1, RussianSecondsNoAbbreviations_2, RussianSecondsNoAbbreviations_3));

            }

            return String.Join(" ", retList);
        }

        public string ToRussianNoAbbreviations(long seconds)
        {
            return ToRussianNoAbbreviations(TimeSpan.FromSeconds(seconds));
        }

        /// <summary>
        /// The ordering drives the &gt;= tests below: ToHours or NoShortening forces the hours
        /// field, ToMinutes forces minutes, and run then forces every smaller field; ToSeconds
        /// forces nothing.
        /// </summary>
        public enum ColonDelimitedShortening
        {
            ToSeconds = 0,
            ToMinutes = 1,
            ToHours = 2,
            NoShortening = 3,
        }

        public static string ToColonDelimited(TimeSpan timeSpan, ColonDelimitedShortening shortening)
        {
            var hours = timeSpan.Days * 24 + timeSpan.Hours;
            var minutes = timeSpan.Minutes;
            var seconds = timeSpan.Seconds;

            var retList = new List<string>();

            bool run = false;

            // Whole days are folded into the hours field, so 90000 seconds (25 h)
            // gives "25:00:00".
            if (hours != 0 || shortening >= ColonDelimitedShortening.ToHours)
            {
                run = true;

                // D2 pads to at least two digits; hour totals above 99 keep all their digits.
                retList.Add(hours.ToString("D2"));
            }

            // 75 seconds gives "01:15" with ToSeconds and "00:01:15" with ToHours; 5 seconds gives
            // "05" with ToSeconds and "00:05" with ToMinutes.
            if ((minutes != 0) | run || shortening >= ColonDelimitedShortening.ToMinutes)
            {
                run = true;

                retList.Add(minutes.ToString("D2"));
            }

            // No level forces seconds, so a zero span with ToSeconds returns an empty string.
            if ((seconds != 0) | run)
            {
                retList.Add(seconds.ToString("D2"));
            }

            return String.Join(":", retList);
        }

        public static string ToColonDelimited(long seconds, ColonDelimitedShortening shortening)
        {
            return ToColonDelimited(TimeSpan.FromSeconds(seconds), shortening);
        }

        /// <summary>
        /// Seconds are ignored too: 90061 seconds (1 day, 1 h, 1 min, 1 s) gives "01:01".
        /// </summary>
        public static string ToColonDelimitedHoursMinutes(TimeSpan timeSpan)
        {
            // Days are dropped here, so hours stay within 0–23.
            return string.Format("{0:D2}:{1:D2}", timeSpan.Hours, timeSpan.Minutes);
        }
    }
}
