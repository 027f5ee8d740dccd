using System;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Modules.ChatCommands.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;
using UnityEngine.Serialization;

namespace Prividex.Code.Modules.UI.Management
{
    /// <summary>
    /// Keeps every open panel in a list ordered by opening time, so the last entry is the topmost
    /// panel, and pairs each panel with the backdrop created for it. Only panels in this list count
    /// as open for the query and close methods.
    /// </summary>
    public class UiManager : ConvergedMonoBehaviour,
        IUiManager,
        IGameStateChangeResponder,
        IGameStateAfterClientEventReloadResponder,
        IReloadFrameChatCommandResponder,
        IChatContainerProvider,
        IUiLayerGetter
    {
        [SerializeField] private UiPrefabsList uiPrefabsList;
        [SerializeField] private GameObject regularContainer;
        [SerializeField] private GameObject regularContainerForMobiles;
        [SerializeField] private GameObject chatContainer;
        [SerializeField] private GameObject chatContainerForMobiles;
        [SerializeField] private GameObject overlayContainer;
        [SerializeField] private GameObject aboveBlockerContainer;
        [SerializeField] private GameObject itemsDraggingContainer;
        [SerializeField] private UiShade shadePrefab;
        /// <summary>
        /// Ordered oldest to newest; the methods that act on the current panel read the last entry,
        /// and they throw on an empty list because Last() is used.
        /// </summary>
        private List<GameObject> stackOfUis;
        /// <summary>
        /// Every panel in the stack has exactly one entry here, added when it opens and read when
        /// it closes to remove its backdrop.
        /// </summary>
        private Dictionary<GameObject, UiShade> uiToShade;
        /// <summary>
        /// Only the regular, overlay and above-blocker layers are mapped, so a config that names
        /// any other layer throws KeyNotFoundException when opened.
        /// </summary>
        private Dictionary<UiLayers,GameObject> layerToContainer;
        
        public GameObject GetRegularLayer() => regularContainer;

        public GameObject GetChatLayer() => chatContainer;

        public GameObject GetOverlayLayer() => overlayContainer;

        public GameObject GetItemsDraggingLayer() => itemsDraggingContainer;

        public event OnUiOpenHandler OnUiOpen;
        public event OnUiCloseHandler OnUiClose;
        public event OnBeforeUiCloseHandler OnBeforeUiClose;
        protected override void Awake()
        {
            base.Awake();

            stackOfUis = new List<GameObject>();
            uiToShade = new Dictionary<GameObject, UiShade>();
            layerToContainer = new Dictionary<UiLayers, GameObject>();
            layerToContainer.Add(UiLayers.Regular, regularContainer);
            layerToContainer.Add(UiLayers.Overlay, overlayContainer);
            layerToContainer.Add(UiLayers.AboveBlocker, aboveBlockerContainer);
        }

        internal void HandleUiButtonClick(UiButton uiButton)
        {
            // First condition is so that this doesn't shoot when there are currently no UIs. Shouldn't happen, but might have happened once or twice.
            bool LETS_OPEN = !stackOfUis.Any() || !(stackOfUis.Last().GetComponent<AbstractUiConfig>().Ui == uiButton.Ui); // (I mean "let's", not "lettuce")
        
            // Persistent panels survive this close, so a persistent top panel of the same type is
            // left open and is not opened a second time.
            CloseAllNonPersistentUis();

            //Open UI by enum
            if (LETS_OPEN)
            {
                OpenUi(uiButton.Ui);
            }
        }
        
        public GameObject OpenArbitraryUi(Uis uiToOpen)
        {
            return OpenUi(uiToOpen);
        }

        public void CloseUiInstance(GameObject uiInstance)
        {
            CloseUi(uiInstance);
        }

        public void CloseUiInstancesByType(Uis ui)
        {
            // The matches are collected into a new list first, because each close removes an entry
            // from the stack being searched.
            var uisToClose = stackOfUis.FindAll(go => go.GetComponent<AbstractUiConfig>()?.Ui == ui);

            uisToClose.ForEach(CloseUiInstance); ;
        }

        private GameObject OpenUi(Uis uiToOpen)
        {
            // Takes the first prefab whose config matches the type, so when two prefabs share a
            // type only the earlier one in the list can be opened this way.
            GameObject uis = uiPrefabsList.List.Find(go => go.GetComponent<AbstractUiConfig>()?.Ui == uiToOpen); //gameobject UI prefab by type
            
            if (uis != null)
            {
                Debug.Log($"Opening UI: {uiToOpen}.");

                AbstractUiConfig uiConfig = uis.GetComponent<AbstractUiConfig>();

                if (uiConfig.CloseOtherNonPersistentUIs)
                {
                    // This close happens before the new panel is created, so the panel being
                    // opened is never among the ones closed.
                    InnerCloseAllNonPersistentUIs();
                }

                UiLayers layer = uiConfig.Layer;
                GameObject layerContainer = layerToContainer[layer];

                // The backdrop is created before the panel under the same parent, so it sits below
                // the panel in draw order and covers whatever is behind it.
                UiShade shade = Instantiate(shadePrefab, layerContainer.transform);
                shade.Setup(uiConfig);

                GameObject uiInstance = Instantiate(uis, layerContainer.transform).gameObject;

                // The panel is registered only after both objects exist; the open event and the
                // responders then see it already counted as open.
                stackOfUis.Add(uiInstance);
                uiToShade.Add(uiInstance, shade);
                OnUiOpen?.Invoke(uiToOpen);
                Convergence.AskAll<IUiOpenResponder>().ForEach(responder => responder.RespondToUiOpen(uiToOpen));

                return uiInstance;
            }

            Debug.LogError($"Cannot find UI marked as {uiToOpen}, sorry.");
            return null;
        }

        /// <summary>
        /// Does the same work as opening by type but takes the prefab directly, so it needs no
        /// entry in the prefab list.
        /// </summary>
        public T OpenUiByPrefab<T>(T uiPrefab) where T : AbstractUiConfig 
        {
            if (uiPrefab.CloseOtherNonPersistentUIs)
            {
                InnerCloseAllNonPersistentUIs();
            }
            
            UiLayers layer = uiPrefab.Layer;
            GameObject layerContainer = layerToContainer[layer];
            
            UiShade shade = Instantiate(shadePrefab, layerContainer.transform);
            shade.Setup(uiPrefab);

            T uiInstance = Instantiate(
                uiPrefab, //gameobject UI prefab by type
                layerContainer.transform
            );

            stackOfUis.Add(uiInstance.gameObject);
            uiToShade.Add(uiInstance.gameObject, shade);
            OnUiOpen?.Invoke(uiInstance.Ui);
            Convergence.AskAll<IUiOpenResponder>().ForEach(responder => responder.RespondToUiOpen(uiInstance.Ui));
            return uiInstance;
        }
        
        public T OpenArbitraryUi<T>(T uiPrefab) where T : UnityEngine.Object, IUi
        {
            var uiConfig = uiPrefab.UiConfig;

            if (uiConfig.CloseOtherNonPersistentUIs)
            {
                InnerCloseAllNonPersistentUIs();
            }
            
            UiLayers layer = uiConfig.Layer;
            GameObject layerContainer = layerToContainer[layer];
            
            UiShade shade = Instantiate(shadePrefab, layerContainer.transform);
            shade.Setup(uiConfig);
            
            // Passing false keeps the prefab's local layout under the container instead of
            // preserving its world position.
            T uiInstance = Instantiate(
                uiPrefab, //gameobject UI prefab by type
                layerContainer.transform,
                false
            );
        
            stackOfUis.Add(uiInstance.gameObject);
            uiToShade.Add(uiInstance.gameObject, shade);
            OnUiOpen?.Invoke(uiConfig.Ui);
            Convergence.AskAll<IUiOpenResponder>().ForEach(responder => responder.RespondToUiOpen(uiConfig.Ui));
            return uiInstance;
        }

        public void CloseAllNonPersistentUis()
        {
            InnerCloseAllNonPersistentUIs();
        }
        
        private void InnerCloseAllNonPersistentUIs(bool isAfterStateChange = false)
        {
            // Iterates over a copy because CloseUi removes entries from the stack. After a state
            // change, only panels that are both non-persistent and marked to close on state change
            // are closed.
            foreach (GameObject uiGameObject in stackOfUis.ToList().Where(
                         uiGameObject => !uiGameObject.GetComponent<AbstractUiConfig>().Persistent
                                         && (!isAfterStateChange || uiGameObject.GetComponent<AbstractUiConfig>().CloseOnGameStateChange)))
            {
                CloseUi(uiGameObject);
            }
        }
        
        public void CloseUiInstanceWithCloseButton(GameObject instance)
        {
            if (instance != null)
            {   if ( instance.GetComponent<AbstractUiConfig>().CustomCloseLogic)
                {
                    foreach (ICloseCallUiResponder responder in instance.GetComponentsInChildren<ICloseCallUiResponder>())
                    {
                        // Each Ui can for example have a close button, wich can be pressed, which really calls this function. 
                        // But the close logic can be and often is different, than just destroying the UI. So that's why this is here.
                        // But this stands also for a case, when Ui is closed by escape, for example.
                        responder.RespondToCloseCall(); 
                    }
                }
                else
                {
                    CloseUi(instance);
                }
            }
        }
        
        public void CloseCurrentUiWithShade()
        {
            // The shade click always targets the topmost panel, which matches the backdrop drawn
            // directly under it, because each new panel and backdrop are added last.
            GameObject uiToClose = stackOfUis.Last();
            if (uiToClose != null)
            {
                AbstractUiConfig config = uiToClose.GetComponent<AbstractUiConfig>();
                // A panel can opt out of backdrop closing, in which case a click on its shade does
                // nothing.
                if (config.ShadeClosesThisUi)
                {
                    if (config.CustomCloseLogic)
                    {
                        foreach (ICloseCallUiResponder responder in uiToClose.GetComponentsInChildren<ICloseCallUiResponder>())
                        {
                            // Each Ui can for example have a close button, wich can be pressed, which really calls this function. 
                            // But the close logic can be and often is different, than just destroying the UI. So that's why this is here.
                            // But this stands also for a case, when Ui is closed by escape, for example.
                            responder.RespondToCloseCall();
                        }
                    }
                    else
                    {
                        CloseUi(uiToClose);
                    }
                }
            }
        }

        public void CloseCurrentUiInstance()
        {
            GameObject uiToClose = stackOfUis.Last();
            if (uiToClose != null)
            {
                AbstractUiConfig config = uiToClose.GetComponent<AbstractUiConfig>();
                if (config.CustomCloseLogic)
                {
                    foreach (ICloseCallUiResponder responder in uiToClose.GetComponentsInChildren<ICloseCallUiResponder>())
                    {
                        // Each Ui can for example have a close button, wich can be pressed, which really calls this function. 
                        // But the close logic can be and often is different, than just destroying the UI. So that's why this is here.
                        // But this stands also for a case, when Ui is closed by escape, for example.
                        responder.RespondToCloseCall();
                    }
                }
                else
                {
                    CloseUi(uiToClose);
                }
            }
        }

        public void RespondToGameStateChange(GameStates oldGameState, GameStates newGameState)
        {
            // Leaving the Character state closes nothing here. Unlike the reload path, this closes
            // persistent panels too when they are marked to close on state change.
            if (oldGameState != GameStates.Character)
            {
                stackOfUis.Where(o => o.GetComponent<AbstractUiConfig>().CloseOnGameStateChange).ToList().ForEach(CloseUi);
            }
        }

        public void RespondToGameStateAfterClientEventReload(GameStates stateWas, GameStates stateNow)
        {
            InnerCloseAllNonPersistentUIs(true);
        }
        
        private void CloseUi(GameObject uiInstance)
        {
            if (uiInstance == null)
            {
                Debug.LogWarning(
                    "This is UiManager, got null in CloseUi call. It's nothing, I'll just do nothing, but you probably should go and find out, what's causing this.");
                return;
            }
            
            // Close handlers run even when the instance is not in the stack, so they may be called
            // for a panel that is already gone.
            IUiCloseHandler[] closeHandlers = uiInstance.GetComponentsInChildren<IUiCloseHandler>();
            foreach (IUiCloseHandler closeHandler in closeHandlers)
            {
                closeHandler.HandleUiClose();
            }

            int index = stackOfUis.IndexOf(uiInstance);

            if (index >= 0)
            {
                AbstractUiConfig config = uiInstance.GetComponent<AbstractUiConfig>();
                Uis currentUi = config.Ui;

                // The entry is removed before events and destroy callbacks run, so code triggered
                // by them already sees the panel as closed and cannot close it twice.
                stackOfUis.RemoveAt(index);

                UiShade shade = uiToShade[uiInstance];
                shade.Remove();

                Debug.Log($"Closing UI: {currentUi}.");
                OnBeforeUiClose?.Invoke(currentUi);

                // With custom destroy logic, the GameObject is left alive for the responders to
                // dispose of; the manager only drops its bookkeeping.
                if (config.CustomDestroyLogic)
                {
                    foreach (IDestroyUiCallResponder responder in uiInstance.GetComponentsInChildren<IDestroyUiCallResponder>())
                    {
                        // Each Ui can for example have a close button, wich can be pressed, which really calls this function. 
                        // But the close logic can be and often is different, than just destroying the UI. So that's why this is here.
                        // But this stands also for a case, when Ui is closed by escape, for example.
                        responder.RespondToDestroyCall();
                    }
                }
                else
                {
                    Destroy(uiInstance);
                }
                // This event fires after Destroy has been requested, but Unity removes the object
                // only at the end of the frame, so listeners can still reach it this frame.
                OnUiClose?.Invoke(currentUi);
                Convergence.AskAll<IUiCloseResponder>().ForEach(responder => responder.RespondToUiClose(currentUi));
            }
            else
            {
                // Reaching this branch means the panel was closed earlier, for example from inside
                // a close handler; a missing config is treated as a programming error and throws.
                AbstractUiConfig config = uiInstance.GetComponent<AbstractUiConfig>();
                //if config is not null, that basically means, that the target UI definitely has a config. So it's single target UI, but because way too
                //many functions are called in HandleUiClose, the UI for which the program tries to close this UI instance (nothing closes actually)
                //has already been destroyed. Which is obviously, bad, but still much better to show than fatal error.
                if (config != null)
                {
                    Debug.LogWarning(
                        $"Cannot find target UI '{config.Ui}' in the stack, sorry. It's nothing, I'll just do nothing.");
                }
                else //only if target UI is an Ui without a config. This like, doesn't happen.
                {
                    throw new Exception(
                        "Cannot find target UI in the stack, sorry. It doesn't have a UiConfig. This really shouldn't happen.");
                }
                
            }
        }

        public bool IsUiInstanceOpen(GameObject uiInstance)
        {
            return stackOfUis.Contains(uiInstance);
        }

        public bool IsUiTypeOpen(Uis uiType)
        {
            return stackOfUis.Exists(o => o.GetComponent<AbstractUiConfig>()?.Ui == uiType);
        }

        public bool IsAnyUiOpen() => stackOfUis.Any();

        public GameObject GetChatContainer()
        {
            return chatContainer;
        }

        public void RespondToReloadFrameChatCommand()
        {
            CloseAllNonPersistentUis();
        }
    }
}
