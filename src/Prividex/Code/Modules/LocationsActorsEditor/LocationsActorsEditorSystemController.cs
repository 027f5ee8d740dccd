/*
 * Runs the application start-up sequence through the assigned convergence. It first tells every
 * IApplicationLoadedHandler the application has loaded. Then it subscribes to OnReady on each
 * IMustReadyOnApplicationStart and calls ReadyUp on it. When the last one reports ready, or at
 * once if there are none, every IAllReadyHandler is notified.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Prividex.Code.Abstractions.ApplicationPreloader;
using Prividex.Code.Common.Interfaces;
using UnityEngine;

namespace Prividex.Code.Modules.LocationsActorsEditor {
    internal class LocationsActorsEditorSystemController : MonoBehaviour {
        [SerializeField]
        private com.rensavik.Unity.Convergence.Abstractions.AbstractConvergence mainConvergence;

        private IEnumerator Start() {
            // Defers the sequence by one frame, so it runs after other objects' Start calls in the
            // first frame.
            yield return null;
            mainConvergence.AskAll<IApplicationLoadedHandler>().ForEach(handler => handler.HandleApplicationLoaded());
            ReadyEveryoneUp();
        }

        private void ReadyEveryoneUp() {
            List<Prividex.Code.Common.Interfaces.IMustReadyOnApplicationStart> mustReadyList = mainConvergence.AskAll<Prividex.Code.Common.Interfaces.IMustReadyOnApplicationStart>();
            if (mustReadyList.Count > 0) {
                // Loops over a copy because each ready callback removes its element from
                // mustReadyList, possibly during ReadyUp itself.
                foreach (Prividex.Code.Common.Interfaces.IMustReadyOnApplicationStart element in mustReadyList.ToArray()) {
                    Action onReady = null;
                    onReady = () => {
                        element.OnReady -= onReady;
                        mustReadyList.Remove(element);
                        if (mustReadyList.Count == 0) {
                            LaunchDelayed();
                        }
                    };
                    element.OnReady += onReady;
                    element.ReadyUp();
                }
            } else {
                LaunchDelayed();
            }
        }

        private void LaunchDelayed() {
            List<IAllReadyHandler> handlers = mainConvergence.AskAll<IAllReadyHandler>();
            foreach (IAllReadyHandler handler in handlers) {
                handler.HandleAllReady();
            }
        }
    }
}
