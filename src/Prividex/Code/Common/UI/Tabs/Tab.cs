/*
 * Implements a clickable tab that shows one of three child roots (active, inactive or highlighted)
 * and works with a shared TabGroup so that only one tab in the group stays active. A pointer press
 * activates the tab. Activation sets the flag, swaps the roots and clears any hover state. It then
 * reports to the group, which deactivates the other tabs, optionally moves the tab to the last
 * sibling, enables the linked objects and fires onActivate. Deactivation mirrors these steps but
 * does not report to the group. Awake registers with the serialized group before applying the
 * serialized isActive state, and a quit flag stops OnDisable and OnDestroy from calling into the
 * group during shutdown.
 */
using Prividex.Code.Common.Utils;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Prividex.Code.Common.UI.Tabs
{
    public class Tab : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private string debugId;
        [SerializeField] private GameObject activeStateRoot;
        [SerializeField] private GameObject inactiveStateRoot;
        /// <summary>
        /// Optional; when it is unassigned, hovering changes nothing and isHighlighted stays false.
        /// </summary>
        [SerializeField] private GameObject hightlightedStateRoot;
        [SerializeField] private TabGroup tabGroup;
        [SerializeField] private bool bringToFrontOnActivation;
        /// <summary>
        /// Serialized starting state that Awake applies; after that it tracks the runtime state.
        /// </summary>
        [SerializeField] private bool isActive;
        /// <summary>
        /// Objects enabled and disabled together with this tab; LinkActivity adds to it and skips
        /// duplicates.
        /// </summary>
        [SerializeField] private List<GameObject> linkActivityWithThese;
        [SerializeField] private UnityEvent onActivate;
        [SerializeField] private UnityEvent onDeactivate;
        [SerializeField] private UnityEvent<string> onSetText;
        
        /// <summary>
        /// Set by OnApplicationQuit so that teardown callbacks leave the group alone.
        /// </summary>
        private bool isApplicationQuitPending;
        private bool isHighlighted;

        public void SetText(string text) => onSetText.Invoke(text);

        public bool BringToFrontOnActivation
        {
            get => bringToFrontOnActivation;
            set
            {
                bringToFrontOnActivation = value;
                // Only an active tab is moved to the front right away; turning the option off
                // leaves sibling order as it is.
                if (bringToFrontOnActivation && isActive)
                {
                    gameObject.transform.SetAsLastSibling();
                }
            }
        }

        public TabGroup TabGroup
        {
            get => tabGroup;
            set
            {
                // Changing groups unregisters from the old group before registering with the new
                // one, and null just unregisters. Registering can deactivate this tab if the new
                // group already has a current tab.
                if (tabGroup != value)
                {
                    if (value != null)
                    {
                        if (tabGroup != null)
                        {
                            tabGroup.UnregisterTab(this);
                        }
                        tabGroup = value;
                        tabGroup.RegisterTab(this);
                    }
                    else if (tabGroup != null)
                    {
                        tabGroup.UnregisterTab(this);
                        tabGroup = null;
                    }
                }
            }
        }

        public bool IsActive => isActive;

        private void Awake()
        {
            // Registration runs first, so a tab serialized as active that joins a group with a
            // current tab is deactivated inside RegisterTab, and the isActive check below then
            // takes the Deactivate branch.
            if (tabGroup != null)
            {
                tabGroup.RegisterTab(this);
            }
            if (isActive)
            {
                Activate();
            }
            else
            {
                Deactivate();
            }
        }

        private void OnEnable()
        {
            if (tabGroup != null)
            {
                tabGroup.HandleTabEnable(this);
            }
        }

        private void OnDisable()
        {
            if (isApplicationQuitPending)
                return;
            if (tabGroup != null)
            {
                tabGroup.HandleTabDisable(this);
            }
        }

        private void Start()
        {

        }

        public void LinkActivity(params GameObject[] list)
        {
            foreach (GameObject item in list)
            {
                if (!linkActivityWithThese.Contains(item))
                {
                    linkActivityWithThese.Add(item);
                }
            }
        }

        /// <summary>
        /// notify=false suppresses only the group's OnTabActivation event; onActivate and the
        /// linked objects still run.
        /// </summary>
        public void Activate(bool notify = true)
        {
            if (!string.IsNullOrEmpty(debugId))
            {
                this.Trace($"#### Activate {debugId}.");
            }
            isActive = true;
            activeStateRoot.SetActive(isActive);
            inactiveStateRoot.SetActive(!isActive);
            if (isHighlighted)
            {
                hightlightedStateRoot.SetActive(false);
                isHighlighted = false;
            }
            if (tabGroup != null)
            {
                // The group deactivates every other registered tab, but does nothing, not even
                // notify, if this tab is already its current tab.
                tabGroup.HandleTabActivation(this, notify);
            }
            if (BringToFrontOnActivation)
                gameObject.transform.SetAsLastSibling();
            linkActivityWithThese.ForEach(delegate(GameObject targetGameObject)
            {
                targetGameObject.SetActive(value: true);
            });
            onActivate?.Invoke();
        }

        public void ActivateWithoutNotify()
        {
            Activate(false);
        }

        /// <summary>
        /// The group is not told, so its CurrentlyActiveTab is left unchanged.
        /// </summary>
        public void Deactivate()
        {
            if (!string.IsNullOrEmpty(debugId))
            {
                this.Trace($"#### Deactivate {debugId}.");
            }
            isActive = false;
            activeStateRoot.SetActive(isActive);
            inactiveStateRoot.SetActive(!isActive);
            if (isHighlighted)
            {
                hightlightedStateRoot.SetActive(false);
                isHighlighted = false;
            }
            linkActivityWithThese.ForEach(delegate(GameObject targetGameObject)
            {
                targetGameObject.SetActive(value: false);
            });
            onDeactivate?.Invoke();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Pressing a tab that is already active runs Activate again, so onActivate fires
            // again.
            if (enabled)
            {
                Activate();
            }
        }

        private void OnApplicationQuit()
        {
            isApplicationQuitPending = true;
        }

        private void OnDestroy()
        {
            // During quit the group may already be torn down, so it is not touched.
            if (isApplicationQuitPending)
                return;
            if (tabGroup != null)
            {
                tabGroup.HandleTabDestroy(this);
                tabGroup = null;
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Hides both state roots so that only the highlight shows.
            if (hightlightedStateRoot != null)
            {
                activeStateRoot.SetActive(false);
                inactiveStateRoot.SetActive(false);
                hightlightedStateRoot.SetActive(true);
                isHighlighted = true;
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // Restores whichever state root matches isActive.
            if (isHighlighted)
            {
                hightlightedStateRoot.SetActive(false);
                activeStateRoot.SetActive(isActive);
                inactiveStateRoot.SetActive(!isActive);
                isHighlighted = false;
            }
        }
    }
}
