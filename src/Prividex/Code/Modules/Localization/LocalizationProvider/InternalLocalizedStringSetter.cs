/*
 * Resolves one localization key and passes the text to a UnityEvent, either when Run is called or
 * automatically from Start. Start is a coroutine so that SkipFrameAndRun can wait one frame before
 * resolving. The provider is found through the convergence on every Run.
 */
using System;
using System.Collections;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Modules.Localization.LocalizationProvider.LocalizationProviderAbstractions;
using UnityEngine;
using UnityEngine.Events;

namespace Prividex.Code.Modules.Localization.LocalizationProvider
{
    internal class InternalLocalizedStringSetter : MonoBehaviour
    {
        [SerializeField] private AbstractConvergence mainConvergence;
        [SerializeField] private string localizationKey;
        [SerializeField] private UnityEvent<string> onLocalizedString;
        [SerializeField] private Modes onStart;
    
        private enum Modes { DoNothing, Run, SkipFrameAndRun }
    
        private IEnumerator Start()
        {
            switch (onStart)
            {
                case Modes.Run:
                    Run();
                    // C# does not allow falling through to another case, so goto reuses
                    // DoNothing's yield break to end the coroutine.
                    goto case Modes.DoNothing;
                case Modes.SkipFrameAndRun:
                    yield return null;
                    Run();
                    goto case Modes.DoNothing;
                case Modes.DoNothing:
                    yield break;
                default:
                    // Reached only when onStart holds a value outside the three named members.
                    throw new ArgumentOutOfRangeException();
            }
        }

        // ReSharper disable once MemberCanBePrivate.Global
        public void Run()
        {
        
            // This asks for the IInternalLocalizationProvider interface, while the connector asks
            // for the concrete InternalLocalizationProvider type.
            onLocalizedString.Invoke(mainConvergence.Ask<IInternalLocalizationProvider>()
                .GetLocalizedString(localizationKey));
        }
    }
}
