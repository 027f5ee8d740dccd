/*
 * Declares localization of text, time spans and counted numerals, with a readiness flag and event
 * that let callers know when localizing can be used.
 */
using System;

namespace Prividex.Code.Modules.Localization.LocalizationService.Abstractions {
    public interface ILocalizationService
    {
        string LocalizeText(string text);
        string InternalLocalizeText(string text);
        string LocalizeTimeSpanAbbreviated(TimeSpan timeSpan);
        /// <summary>
        /// These overloads take the duration as a plain count of seconds instead of a TimeSpan.
        /// </summary>
        string LocalizeTimeSpanAbbreviated(long seconds);
        string LocalizeTimeSpanNonAbbreviated(TimeSpan timeSpan);
        string LocalizeTimeSpanNonAbbreviated(long seconds);
        string LocalizeTimeSpanToTwoComponentsAbbreviated(TimeSpan timeSpan);
        string LocalizeNumeralsDeclension(int numeral, string numeralLocalizationKey);
        
        event Action OnReady;
        bool IsReady { get; }
    }
}
