/*
 * Runs the UnityEvents whose configured language matches the language reported by the internal
 * localization provider, first on Start and optionally again when the internal language changes.
 * Registering with MainConvergence in Awake and unregistering in OnDestroy is what lets the
 * component receive change notifications.
 */
using Prividex.Code.Modules.Localization.LocalizationProvider.LocalizationProviderAbstractions;
using Prividex.Code.Modules.MainConvergenceShortcut;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Prividex.Code.Modules.DesignerModules.DesignerLogicBranchers
{
    internal class DesignerInternalLanguageLogicBrancher : MonoBehaviour, IInternalLanguageChangeResponder
    {
        [Serializable]
        private class LanguageActionPair
        {
            [SerializeField]
            internal Languages Language;
            [SerializeField]
            internal UnityEvent Action;
        }

        [SerializeField]
        private bool redoOnInternalLanguageChange;
        [SerializeField]
        private List<LanguageActionPair> actions;

        private void Awake()
        {
            MainConvergence.Register(this);
        }

        private void OnDestroy()
        {
            MainConvergence.Unregister(this);
        }

        private void Start()
        {
            Do();
        }

        public void Do()
        {
            var internalLocalization = MainConvergence
                .Ask<IInternalLocalizationProvider>();

            if (internalLocalization.IsReady)
            {
                PerformInner();
            }
            else
            {
                // When the provider is not ready yet, the matching actions run later from its
                // OnReady event instead of now.
                internalLocalization.OnReady += PerformInner;
            }

            void PerformInner()
            {
                var chosenLanguage = internalLocalization
                .GetLanguage();

                // Every pair whose language matches fires, in list order; several pairs for one
                // language all run, and no match runs nothing.
                foreach (var raceActionPair in actions.Where(raceActionPair =>
                                                             raceActionPair.Language == chosenLanguage))
                {
                    raceActionPair.Action?.Invoke();
                }
            }
        }

        public void RespondToInternalLanguageChange()
        {
            // When this flag is off, a language change leaves the earlier actions as they were.
            if (redoOnInternalLanguageChange)
            {
                Do();
            }
        }
    }
}
