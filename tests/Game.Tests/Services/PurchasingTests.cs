/*
 * Builds a scene holding a purchase controller and the purchase-failure popup, with fakes for the
 * UI manager and localization. It then drives a payments request and one purchase through the
 * registry. UiManager records Uis requests and clones prefabs into Open, and its other members
 * throw, so using them fails the test. Localization turns every key into the key plus ": %ERROR%",
 * so the popup's text shows both the key and the failure put in place of %ERROR%.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Modules.Purchasing;
using Prividex.Code.Modules.Purchasing.Abstractions;
using Prividex.Code.Modules.Purchasing.PurchaseUIMediator.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Modules.UI.Purchasing;
using Start;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests.Services
{
    public class PurchasingTests : EngineTest
    {
        /// <summary>Opens windows by cloning their prefab; the UI manager is another part's.</summary>
        private class UiManager : IUiManager
        {
            /// <summary>
            /// Uis values asked for through OpenArbitraryUi(Uis); nothing is instantiated for them.
            /// </summary>
            public readonly List<Uis> Opened = new List<Uis>();
            /// <summary>
            /// Live clones of prefabs; CloseUiInstance removes them, so the count is the popups
            /// still shown.
            /// </summary>
            public readonly List<GameObject> Open = new List<GameObject>();
            public GameObject OpenArbitraryUi(Uis uiToOpen) { Opened.Add(uiToOpen); return null; }
            public T OpenArbitraryUi<T>(T uiPrefab) where T : Object, IUi { var ui = Object.Instantiate(uiPrefab); Open.Add(ui.gameObject); return ui; }
            public void CloseUiInstance(GameObject uiInstance) { Open.Remove(uiInstance); Object.Destroy(uiInstance); }
            public T OpenUiByPrefab<T>(T uiPrefab) where T : AbstractUiConfig => throw new NotSupportedException();
            public void CloseUiInstancesByType(Uis ui) => throw new NotSupportedException();
            public void CloseAllNonPersistentUis() => throw new NotSupportedException();
            public bool IsUiInstanceOpen(GameObject uiInstance) => throw new NotSupportedException();
            public bool IsUiTypeOpen(Uis ui) => throw new NotSupportedException();
            public bool IsAnyUiOpen() => throw new NotSupportedException();
            public void CloseCurrentUiInstance() => throw new NotSupportedException();
            public event OnUiOpenHandler OnUiOpen;
            public event OnBeforeUiCloseHandler OnBeforeUiClose;
            public event OnUiCloseHandler OnUiClose;
        }

        private class Localization : IRawLocalizationDataProvider
        {
            public event Action OnReady;
            public bool IsReady { get; private set; }
            public void ReadyUp() { IsReady = true; OnReady?.Invoke(); }
            public XDocument RawLocalizationData => null;
            public string GetLocalizedString(string key) => key + ": %ERROR%";
            public string GetLocalizedStringOrNull(string key) => GetLocalizedString(key);
        }

        [Fact]
        public void PaymentsOpenAndAPurchaseTheStoreLeavesUnpaidShowsItsFailure()
        {
            var ui = new UiManager();
            Boot.RegisterScenes();
            SceneManager.RegisterScene("Purchasing", () =>
            {
                Boot.Registry.Register(ui);
                Boot.Registry.Register(new Localization());
                // The popup stays inactive while its fields are set, since Unity defers Awake and
                // OnEnable of components added to an inactive object until SetActive(true) below.
                var popup = new GameObject("PurchasingIndications");
                popup.SetActive(false);
                var message = new GameObject("Message").AddComponent<TextMeshProUGUI>();
                message.transform.SetParent(popup.transform, false);
                new GameObject("Ok").transform.SetParent(popup.transform, false);
                var view = popup.AddComponent<PurchasingIndicationsInstance>();
                // SceneBuilder.Set fills the component's fields by name.
                SceneBuilder.Set(view, "convergenceScriptableObject", Boot.Registry);
                SceneBuilder.Set(view, "messageField", message);
                SceneBuilder.Set(view, "okButtonRoot", popup.transform.Find("Ok").gameObject);
                popup.SetActive(true);
                // The configured popup serves as the prefab that the controller clones through the
                // UI manager.
                SceneBuilder.Add<PurchasingIndicationsController>("PurchasingIndicationsController",
                    ("convergenceScriptableObject", Boot.Registry), ("registerInConvergence", true), ("uiPrefab", view));
                SceneBuilder.Add<PurchaseController>("PurchaseController",
                    ("convergenceScriptableObject", Boot.Registry), ("registerInConvergence", true), ("productIds", new List<string> { "crystals_100" }));
            });
            // Purchasing is made the only mandatory scene before Preloader loads; six frames run
            // before the registry is asked.
            Boot.MandatoryScenes.Clear();
            Boot.MandatoryScenes.Add("Purchasing");
            SceneManager.LoadScene("Preloader");
            Frames(6);

            Boot.Registry.Ask<IPurchaseUIMediator>().GoToPayments();
            // GoToPayments goes through the Uis overload and asks for Payments exactly once.
            Assert.Equal(new[] { Uis.Payments }, ui.Opened);

            var purchases = Boot.Registry.Ask<IPurchaseController>();
            var initialized = false;
            purchases.Initialize(() => initialized = true);
            // The Initialize callback has already run when the call returns.
            Assert.True(initialized);
            // Initializing shows no popup.
            Assert.Empty(ui.Open);
            // Exactly the one configured product id is offered.
            var product = Assert.Single(purchases.GetProducts());
            Assert.Equal("crystals_100", product.StoreSpecificId);

            purchases.PurchaseProduct(product);
            // The failed purchase clones exactly one popup through the UI manager.
            var shown = Assert.Single(ui.Open);
            // PaymentDeclined stands in place of %ERROR% in the localized
            // Purchasing.PurchaseFailed text.
            Assert.Equal("Purchasing.PurchaseFailed: PaymentDeclined", shown.GetComponentInChildren<TextMeshProUGUI>().text);
            Assert.True(shown.transform.Find("Ok").gameObject.activeSelf);
        }
    }
}
