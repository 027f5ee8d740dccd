/*
 * Looks up a localized string for a configured key and passes it to a UnityEvent, at Awake, at
 * Start, or both, as chosen for each phase in the inspector. The Throw modes call
 * GetLocalizedString and the Null modes call GetLocalizedStringOrNull, on a provider fetched from
 * MainConvergence at each call. The SkipFrame modes wait one frame first. RunOrThrow and RunOrNull
 * are public, so they can also be called directly or wired to other events.
 */
using System;
using System.Collections;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Modules.MainConvergenceShortcut;
using UnityEngine;
using UnityEngine.Events;

namespace Prividex.Code.Common.Utils {
    internal class LocalizedStringSetter : MonoBehaviour {

        [SerializeField] private string localizationKey;
        [SerializeField] private UnityEvent<string> onLocalizedString;

        [SerializeField] private Modes onAwake;
        [SerializeField] private Modes onStart;

        private enum Modes {
            DoNothing,
            RunOrThrow,
            RunOrNull,
            SkipFrameAndRunOrThrow,
            SkipFrameAndRunOrNull,
        }

        /// <summary>
        /// Awake cannot itself yield, so it starts separate coroutines for the delayed modes; Start
        /// is a coroutine and yields inline.
        /// </summary>
        private void Awake() {
            switch (onAwake) {
                case Modes.DoNothing:
                    break;
                case Modes.RunOrThrow:
                    RunOrThrow();
                    break;
                case Modes.RunOrNull:
                    RunOrNull();
                    break;
                case Modes.SkipFrameAndRunOrThrow:
                    StartCoroutine(SkipFrameAndRunOrThrow());
                    break;
                case Modes.SkipFrameAndRunOrNull:
                    StartCoroutine(SkipFrameAndRunOrNull());
                    break;
                default:
                    // An enum value outside the declared modes, such as an old serialized number,
                    // throws here.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private IEnumerator Start() {
	        // Choosing a run mode for both phases invokes the event twice.
	        switch (onStart) {
		        case Modes.RunOrThrow:
			        RunOrThrow();
			        break;
		        case Modes.RunOrNull:
			        RunOrNull();
			        break;
		        case Modes.SkipFrameAndRunOrThrow:
			        yield return null;
			        RunOrThrow();
			        break;
		        case Modes.SkipFrameAndRunOrNull:
			        yield return null;
			        RunOrNull();
			        break;
		        default:
			        throw new ArgumentOutOfRangeException();
		        case Modes.DoNothing:
			        break;
	        }
        }

        public void RunOrThrow() {
            onLocalizedString.Invoke(MainConvergence.Ask<IRawLocalizationDataProvider>().GetLocalizedString(localizationKey));
        }

        public void RunOrNull() {
            onLocalizedString.Invoke(MainConvergence.Ask<IRawLocalizationDataProvider>().GetLocalizedStringOrNull(localizationKey));
        }

        private IEnumerator SkipFrameAndRunOrThrow() {
            yield return null;
            RunOrThrow();
        }

        private IEnumerator SkipFrameAndRunOrNull() {
            yield return null;
            RunOrNull();
        }
    }
}
