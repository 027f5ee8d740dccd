/*
 * Drives application startup. It loads a fixed list of scenes additively, lets every registered
 * IApplicationLoadedHandler react, then asks each IMustReadyOnApplicationStart component to ready
 * up and waits for all of their OnReady events. When the last one reports, it calls every
 * IAllReadyHandler, sets IsReady and raises OnAllReady. Components take part by registering with
 * the shared convergence container, as the ones in this document do in their Awake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Abstractions.ApplicationPreloader;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Utils;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

namespace Prividex.Code.Modules.MainModule
{
    using Analytics = UnityEngine.Analytics.Analytics;
// ReSharper disable once ClassNeverInstantiated.Global
// ReSharper disable once UnusedType.Global
// ReSharper disable once InconsistentNaming
    internal class SystemController : MonoBehaviour, IOnAllReadyNotifier
    {
        #region -- Fields

        [SerializeField] private AbstractConvergence convergence;

        /// <summary>
        /// Scene names loaded additively in Start, in list order. "StandaloneTargetAdditions" is
        /// always appended after them.
        /// </summary>
        [SerializeField] private List<string> mandatoryScenesToLoad;

        [SerializeField] private List<string> debugScenesToLoad;

        private List<IMustReadyOnApplicationStart> mustReadyList;

        public bool IsReady { get; private set; }

        public event Action OnAllReady;

        #endregion

        #region -- Unity events

        private void Awake() {
            // Never dim the screen.
            Screen.sleepTimeout = -1;

            Analytics.enabled = false;
            PerformanceReporting.enabled = false;
            Analytics.deviceStatsEnabled = false;


            convergence.Register(this);
        }


        private void OnDestroy()
        {
            convergence?.Unregister(this);
        }


        private IEnumerator Start()
        {
            this.Trace(LogType.Log, "This is SystemController. Starting.");

            // ToList copies the serialized list, so appending a scene name does not change the
            // inspector data.
            var scenesNamesToLoad = mandatoryScenesToLoad.ToList();

            scenesNamesToLoad.Add("StandaloneTargetAdditions");

            foreach (string sceneName in scenesNamesToLoad) {
                this.Trace(LogType.Log, "This is SystemController. Loading scene " + sceneName + "...");

                SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);

                this.Trace(LogType.Log, "This is SystemController. Scene " + sceneName + " loaded.");
            }
            
            // SceneManager.LoadScene completes loading on the next frame. This one-frame wait lets
            // objects in the added scenes run Awake and register before the container is queried
            // below.
            yield return null;
            
            
            this.Trace(LogType.Log, "This is SystemController. All scenes processed. HandleAllLoaded().");

            convergence.AskAll<IApplicationLoadedHandler>().ForEach(handler => handler.HandleApplicationLoaded());


            ReadyUpAll();
        }
        
        #endregion

        
        #region -- Private methods

        private void ReadyUpAll()
        {
            this.Trace(LogType.Log, "This is SystemController. Readying everyone up.");

            // Stored in a field because the ready callbacks remove entries from it and check when
            // it becomes empty.
            mustReadyList = convergence.AskAll<IMustReadyOnApplicationStart>();

            this.Trace(LogType.Log, $"This is SystemController. mustReadyList.Count: {mustReadyList.Count}.");

            if (mustReadyList.Count > 0) {
                // Iterating a copy keeps the loop valid when a component raises OnReady
                // synchronously inside ReadyUp, which removes it from mustReadyList mid-loop.
                var mustReadyArray = mustReadyList.ToArray();

                foreach (var element in mustReadyArray) {
                    this.Trace(LogType.Log, $"This is SystemController. Readying {element}.");

                    // Declared before it is assigned so the lambda can refer to itself and
                    // unsubscribe after the first signal.
                    Action readyHandler = null;
                    readyHandler = () => {
                        this.Trace(LogType.Log, $"This is SystemController. Got 'Ready' from {element}.");

                        element.OnReady -= readyHandler;
                        mustReadyList.Remove(element);

                        // With three components, the third OnReady drops the count to 0 and
                        // triggers the launch once. A component signalling early cannot trigger it
                        // while others remain listed.
                        if (mustReadyList.Count == 0) {
                            LaunchDelayed();
                        }
                    };

                    // Subscribing before ReadyUp ensures that a component which signals
                    // synchronously is not missed.
                    element.OnReady += readyHandler;

                    element.ReadyUp();
                }
            } else {
                // With no must-ready components, the launch happens in the same frame as the load
                // handlers.
                LaunchDelayed();
            }
        }


        private void LaunchDelayed()
        {
            this.Trace(LogType.Log, "This is SystemController. Launching delayed.");

            var handlers = convergence.AskAll<IAllReadyHandler>();

            foreach (var handler in handlers)
            {
                handler.HandleAllReady();
            }

            IsReady = true;
            OnAllReady?.Invoke();
        }
        
        #endregion
    }
}
