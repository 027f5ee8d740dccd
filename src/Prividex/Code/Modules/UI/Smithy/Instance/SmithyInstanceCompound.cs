/*
 * Sets up the Smithy instance tabs and handles leaving the screen. At Start it reads the "Tabs"
 * parameter under left_frame/fv in the game model's raw XML, treats it as a comma-separated list
 * of technical names, and activates only the bound tabs whose SmithyInstanceTabExtensions name is
 * in that list. It then re-lays out the tab row and assigns the shared tab group to every tab. The
 * re-layout runs again when localization reports it is done. On a close call it fetches the exit
 * URL from SmithyInstancePathsProvider, shows the response's error attribute if that is not "0",
 * and then asks for a game state check.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.MessageDisplay;
using Prividex.Code.Modules.Localization.LocalizationService.Abstractions;
using System;
using System.Collections;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Smithy.Instance
{
    internal class SmithyInstanceCompound : ConvergedMonoBehaviour, ICloseCallUiResponder, ILocalizationDoneResponder
    {
        [SerializeField] private SmithyInstanceBindings bindings;

        private void Start()
        {
            var gameModel = Convergence.Ask<IGameModelProvider>().GetGameModel();

            var visibleTabParamPaths = gameModel.RawData?.Root?
                .Element("left_frame")?
                .Element("fv")?.Elements("param").ToList();

            var visibleTabParam = visibleTabParamPaths?.Find(element => element?.Element("name")?.Value == "Tabs");

            string visibleTabParamValue = visibleTabParam?.Element("value")?.Value;

            // If any element on the path is missing, the list is empty and every tab is hidden.
            // Split does not trim spaces: "a,b" gives "a" and "b", but "a, b" gives " b", which
            // matches no tab.
            string[] visibleTabs = visibleTabParamValue?.Split(',') ?? Array.Empty<string>();

            foreach (var tab in bindings.Tabs)
            {
                // Every bound tab must carry a SmithyInstanceTabExtensions component, or
                // GetComponent returns null here.
                var isTabVisible = visibleTabs.Contains(tab.GetComponent<SmithyInstanceTabExtensions>().TechnicalName);
                tab.gameObject.SetActive(isTabVisible);
            }

            ReLayoutTabs();

            foreach (var tab in bindings.Tabs)
            {
                tab.TabGroup = bindings.TabGroup;
            }
        }

        private void ReLayoutTabs()
        {
            StartCoroutine(ReLayoutTabsCoroutine());
        }

        /// <summary>
        /// Keeps the layout object inactive for one frame and then reactivates it. The layout
        /// component is enabled only during the forced immediate rebuild and is left disabled
        /// afterwards.
        /// </summary>
        private IEnumerator ReLayoutTabsCoroutine()
        {
            bindings.TabsLayout.gameObject.SetActive(false);

            yield return null;

            bindings.TabsLayout.gameObject.SetActive(true);

            bindings.TabsLayout.enabled = true;
            LayoutRebuilder.ForceRebuildLayoutImmediate(
                    bindings.TabsLayout.GetComponent<RectTransform>());
            bindings.TabsLayout.enabled = false;
        }

        public void OnLocalizationDone()
        {
            ReLayoutTabs();
        }

        public void RespondToCloseCall()
        {
            SmithyInstancePathsProvider paths = Convergence.Ask<SmithyInstancePathsProvider>();
            IXmlLoader xmlLoader = Convergence.Ask<IXmlLoader>();
            xmlLoader.FetchAsync(
                    paths.ExitUrl,
                    xDocument =>
                    {
                        string error = xDocument?.Root?.Attribute("error")?.Value;
                        // A missing attribute or a null document gives null, which is also not
                        // "0", so ShowMessage receives null in that case.
                        if (error != "0")
                        {
                            Convergence.Ask<IMessageDisplay>().ShowMessage(error);
                        }

                        // This check runs whether or not an error message was shown.
                        Convergence.Ask<IGameStateChangeChecker>().CheckGameStateChange();
                    },
                    error =>
                    {
                        throw new Exception($"Could not exit Smithy, sorry. Request URL was: {paths.ExitUrl}. Error: {error}");
                    });
        }
    }
}
