/*
 * Sets up the bank window's tabs after both Start and the localization-done notice have happened.
 * It hides every bound tab in Awake, then shows only the tabs listed in the bank's initial data,
 * lays them out over one frame and activates the first. It registers itself with the convergence
 * as the bank window model provider and model. It reports the open bank tab by mapping the active
 * Tab back to its name.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common;
using Prividex.Code.Common.EnumsAndConstants.Bank;
using Prividex.Code.Common.Abstractions.UI.Bank;
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Common.UI.Tabs;
using Prividex.Code.Modules.Localization.LocalizationService.Abstractions;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Bank
{
    public class BankWindowCompound : MonoBehaviour, IBankWindowModelProvider, IBankWindowModel,
        ILocalizationDoneResponder
    {
        #region SerializeField

        [SerializeField] private com.rensavik.Unity.Convergence.Abstractions.AbstractConvergence convergence;

        [SerializeField] private MyLayoutGroup tabsLayoutGroup;

        [SerializeField] private TabGroup tabGroup;

        [SerializeField] private List<TabBinding> tabsBindings;

        #endregion

        /// <summary>
        /// Filled in DelayedStart with only the tabs that are shown; GetCurrentlyOpenBankTabName
        /// reads from it.
        /// </summary>
        private Dictionary<Tab, BankTabNames> tabToName;

        private IBankInitialData initialData;

        /// <summary>
        /// Holds each tab's inspector BringToFrontOnActivation value. The flag is off during setup
        /// and is restored from here before the first tab is activated.
        /// </summary>
        private Dictionary<Tab, bool> tabToBringToFront;

        #region Methods

        // ReSharper disable once UnusedMember.Local
        private void Awake()
        {
            // ReSharper disable once PossibleNullReferenceException
            convergence.Register(this);
            tabToBringToFront = new Dictionary<Tab, bool>();
            // The layout group stays off except for the single rebuild in DelayedStart.
            tabsLayoutGroup.enabled = false;
            tabsBindings.ForEach(binding =>
            {
                // It's important that inactive tabs still do their Awake methods, so they get initialized
                binding.tab.gameObject.SetActive(false);
                
                tabToBringToFront.Add(binding.tab, binding.tab.BringToFrontOnActivation);
                binding.tab.BringToFrontOnActivation = false;
            });
        }

        // ReSharper disable once UnusedMember.Local
        private void OnDestroy()
        {
            // ReSharper disable once RedundantNameQualifier
            convergence?.Unregister(this);
        }

        private bool isStarted;

        private bool isLocalizationDone;

        // ReSharper disable once UnusedMember.Local
        private void Start()
        {
            // Start and OnLocalizationDone can arrive in either order. Whichever runs second sees
            // the other's flag and calls Proceed.
            if (isLocalizationDone)
            {
                Proceed();
            }

            isStarted = true;
        }

        public void OnLocalizationDone()
        {
            if (isStarted)
            {
                Proceed();
            }

            isLocalizationDone = true;
        }

        private void Proceed()
        {
            StartCoroutine(DelayedStart());
        }

        private IEnumerator DelayedStart()
        {
            tabToName = new Dictionary<Tab, BankTabNames>();

            initialData = convergence.Ask<IBankInitialDataProvider>().InitialData;
            var tabsToActivate = new List<Tab>();
            foreach (var tabName in initialData.Tabs)
            {
                // ReSharper disable once PossibleNullReferenceException
                var tab = tabsBindings.Find(binding => binding.tabName == tabName).tab;
                tab.gameObject.SetActive(true);
                tabsToActivate.Add(tab);
                tabToName.Add(tab, tabName);
            }

            tabsLayoutGroup.enabled = true;
            // Lays out the now-visible tabs at once, waits one frame, then disables the group so
            // it no longer rearranges them.
            LayoutRebuilder.ForceRebuildLayoutImmediate(tabsLayoutGroup.GetComponent<RectTransform>());
            yield return null;
            tabsLayoutGroup.enabled = false;
            tabsBindings.ForEach(binding => binding.tab.BringToFrontOnActivation = tabToBringToFront[binding.tab]);
            
            // At least one tab must be listed, because First throws on an empty list.
            tabsToActivate.First().Activate(true);
        }

        public BankTabNames GetCurrentlyOpenBankTabName()
        {
            // Valid only after DelayedStart has run and while the active tab is one of those
            // shown. For any other tab the lookup throws.
            return tabToName[tabGroup.CurrentlyActiveTab];
        }

        public IBankWindowModel GetModel()
        {
            return this;
        }

        #endregion

        #region Entities

        /// <summary>
        /// Pairs a bank tab name with its Tab in the inspector.
        /// </summary>
        [System.Serializable]
        private struct TabBinding
        {
            [SerializeField] internal BankTabNames tabName;
            [SerializeField] internal Tab tab;
        }

        #endregion
    }
}
