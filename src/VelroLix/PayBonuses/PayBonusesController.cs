/*
 * Drives the pay bonuses window. On Start it fetches the game, player, UI and localization
 * services from Convergence. If no load is pending, it starts a PayBonusesModelLoaderController
 * whose callback passes the loaded model to both the common-info and bonuses-tab compounds. Start
 * also wires the external link button: it opens an in-game crystal payment window when the game
 * model names a Socnetshop, and otherwise opens the shop URL with a _blank target on WebGL or
 * through Application.OpenURL elsewhere. HandleUiClose tells a still-pending loader to drop its
 * result.
 */
using System;
using ZenbeRix.Common.Scripts;
using com.rensavik.Unity.Converged;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.OpenUrlWorkaround;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Xml;
using VelroLix.PayBonusesTab;
using VelroLix.XmlModels.PayBonuses;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VelroLix.PayBonuses {
    public class PayBonusesController : ConvergedMonoBehaviour, IUiCloseHandler {
        /// <summary>
        /// These references are assigned in the Unity inspector and must be set before Start runs.
        /// </summary>
        [SerializeField] private CommonInfoCompound _commonInfoController;
        [SerializeField] private PayBonusesTabCompound _payBonusesTabController;
        [SerializeField] private UnityEngine.UI.Button _externalLinkButton;

        private IGameModelProvider gameModelProvider;
        private ICurrentPlayerModelProvider playerModel;
        private IUiManager uiManager;
        private IRawLocalizationDataProvider localization;

        /// <summary>
        /// Holds the loader from its creation until its callback delivers a model; while it is set,
        /// Start does not begin another load.
        /// </summary>
        private PayBonusesModelLoaderController _loader;

        private void Start() {
            gameModelProvider = Convergence.Ask<IGameModelProvider>();
            playerModel = Convergence.Ask<ICurrentPlayerModelProvider>();
            uiManager = Convergence.Ask<IUiManager>();
            localization = Convergence.Ask<IRawLocalizationDataProvider>();

            if (_loader == null) {
                Run();
                _loader = new PayBonusesModelLoaderController(Convergence, gameObject);
                // The callback clears _loader before handing the same model to both compounds, so
                // a later HandleUiClose finds nothing to cancel.
                _loader.LoadModel(model => {
                    _loader = null;
                    _commonInfoController.SetModel(model);
                    _payBonusesTabController.SetModel(model);
                });

                var socnetshop = gameModelProvider.GetGameModel().Socnetshop;
                var playerId = playerModel.GetPlayerModel().PlayerId.ToString();
                // A non-empty Socnetshop keeps payment inside the game; a null or empty one falls
                // back to the external shop link.
                if (!String.IsNullOrEmpty(socnetshop)) {
                    // Clearing the listeners first ensures one click opens exactly one payment
                    // window.
                    _externalLinkButton.onClick.RemoveAllListeners();
                    _externalLinkButton.onClick.AddListener(HandleExternalButtonClick);
                }
                else {
                    if (Application.platform == RuntimePlatform.WebGLPlayer) {
                        // On WebGL the button must carry a component implementing
                        // IOpenUrlButtonWorkaround, which is given the URL and "_blank" target in
                        // place of a click listener.
                        var openUrlWorkaround = _externalLinkButton.GetComponent<IOpenUrlButtonWorkaround>();
                        openUrlWorkaround.SetUrl("http://shop.game-shop.example/", "_blank");
                    }
                    else {
                        _externalLinkButton.onClick.AddListener(() => Application.OpenURL("http://shop.game-shop.example/"));
                    }
                }
            }
        }

        /// <summary>
        /// Opens the crystal payment window through the UI manager and shows its
        /// StepperFormCompound with the localized title and text for the crystal payment keys.
        /// </summary>
        private void HandleExternalButtonClick() {
            GameObject window = uiManager.OpenArbitraryUi(Uis.WindowCrystalPayment);
            window.GetComponent<StepperFormCompound>().Show(
                localization.GetLocalizedString("common.window_payment_title"), localization.GetLocalizedString("common.window_payment_crystal"),
                value => { 

                });
        }

        /// <summary>
        /// Asks Convergence for the UI manager afresh rather than using the uiManager field, so
        /// closing does not depend on Start having filled that field.
        /// </summary>
        public void CloseButtonClicked() => Convergence.Ask<IUiManager>().CloseUiInstance(gameObject);

        /// <summary>
        /// After a completed load _loader is null and nothing happens; otherwise the loader is
        /// unsubscribed so its pending response is ignored.
        /// </summary>
        public void HandleUiClose() {
            _loader?.OnUiClose();
        }
    }
}
