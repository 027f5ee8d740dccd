/*
 * Component that, when SetLanguage is called, asks the convergence for the
 * InternalLocalizationProvider and switches it to the language set in the inspector.
 */
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Modules.Localization.LocalizationProvider.LocalizationProviderAbstractions;
using UnityEngine;

namespace Prividex.Code.Modules.Localization.LocalizationProvider
{
    internal class InternalLocalizationServiceConnector : MonoBehaviour
    {
        [SerializeField] private AbstractConvergence convergence;
        [SerializeField] private Languages setLanguageTo;
        
        public void SetLanguage()
        {
            // The provider is looked up on each call, not cached, so it only has to be registered
            // by the time this runs.
            convergence.Ask<InternalLocalizationProvider>()
                .SetLanguage(setLanguageTo);
        }
    }
}
