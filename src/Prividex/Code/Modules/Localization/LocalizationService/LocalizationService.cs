using System;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.Localization.LocalizationProvider.LocalizationProviderAbstractions;
using Prividex.Code.Modules.Localization.LocalizationService.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.Localization.LocalizationService
{
    /// <summary>
    /// Localizes the views' texts: a text that is a key of the game's localization file becomes its
    /// string (any other text is kept), time spans take the "timeEndings" strings, and a numeral's
    /// word is picked from the three forms "one,few,many" under its key. Ready with the localization
    /// file.
    /// </summary>
    internal class LocalizationService : MonoBehaviour, ILocalizationService
    {
        [SerializeField] private AbstractConvergence convergence;

        private IRawLocalizationDataProvider Raw => convergence.Ask<IRawLocalizationDataProvider>();

        private void Awake()
        {
            convergence.Register(this);
        }

        private void OnDestroy()
        {
            convergence?.Unregister(this);
        }

        public event Action OnReady
        {
            add => Raw.OnReady += value;
            remove => Raw.OnReady -= value;
        }

        public bool IsReady => Raw.IsReady;

        public string LocalizeText(string text) => Raw.GetLocalizedString(text);

        public string InternalLocalizeText(string text) => convergence.Ask<IInternalLocalizationProvider>().GetLocalizedString(text);

        public string LocalizeTimeSpanAbbreviated(TimeSpan timeSpan) => string.Join(" ", Abbreviated(timeSpan));

        public string LocalizeTimeSpanAbbreviated(long seconds) => LocalizeTimeSpanAbbreviated(TimeSpan.FromSeconds(seconds));

        public string LocalizeTimeSpanNonAbbreviated(TimeSpan timeSpan) => string.Join(" ",
            Components(timeSpan).Select(c => c.value + " " + LocalizeNumeralsDeclension(c.value, "timeEndings." + c.unit + "Declension")));

        public string LocalizeTimeSpanNonAbbreviated(long seconds) => LocalizeTimeSpanNonAbbreviated(TimeSpan.FromSeconds(seconds));

        public string LocalizeTimeSpanToTwoComponentsAbbreviated(TimeSpan timeSpan) => string.Join(" ", Abbreviated(timeSpan).Take(2));

        public string LocalizeNumeralsDeclension(int numeral, string numeralLocalizationKey)
        {
            var forms = Raw.GetLocalizedString(numeralLocalizationKey).Split(',');
            return SpellCountable.InRussian(numeral, forms[0], forms[Math.Min(1, forms.Length - 1)], forms[forms.Length - 1]);
        }

        private IEnumerable<string> Abbreviated(TimeSpan timeSpan) =>
            Components(timeSpan).Select(c => c.value + Raw.GetLocalizedString("timeEndings." + char.ToLowerInvariant(c.unit[0])));

        /// <summary>
        /// Days, hours, minutes and seconds from the first that isn't zero (seconds alone for a zero span).
        /// </summary>
        private static IEnumerable<(int value, string unit)> Components(TimeSpan timeSpan)
        {
            var all = new[] { (timeSpan.Days, "Days"), (timeSpan.Hours, "Hours"), (timeSpan.Minutes, "Minutes"), (timeSpan.Seconds, "Seconds") };
            return all.SkipWhile((c, i) => c.Item1 == 0 && i < all.Length - 1);
        }
    }
}
