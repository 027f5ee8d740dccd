/*
 * Fetches the temp-effects model from the server and shows or hides the window for it. Loading
 * needs both HandleAllReady and a login, in either order. After that it reloads on login, on
 * leaving a hiding game state, when the inventory UI closes, on either reload chat command and
 * when the window asks. The countdown-before-map and loading-computer-label states hide the
 * window, and the flag set there keeps a response arriving meanwhile from showing it again.
 */
using ZenbeRix.Common.Universal;
using Prividex.Code.Common;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Modules.ChatCommands.Abstractions;
using UnityEngine;

namespace ZenbeRix.TempEffects.Scripts
{
    public class TempEffectsLoaderController : MonoBehaviour, IAllReadyHandler, ILogInResponder, ILogoutResponder,
        IReloadTempEffectsCommandResponder, IReloadFrameChatCommandResponder
    {
        [SerializeField] private TempEffectsWindowController _windowController;

        private bool _isLogined;
        private bool _isAllReady;
        /// <summary>
        /// Set while a hiding game state is active or after logout, and checked when a response
        /// arrives.
        /// </summary>
        private bool _shouldBeHide;

        private void Awake()
        {
            Shortcuts.Register(this);
            // Subscribed in Awake, before the readiness flags are set. TryLoadModel ignores
            // requests until both flags are true.
            _windowController.OnAskForReload += TryLoadModel;
        }

        public void HandleAllReady()
        {
            _isAllReady = true;
            Shortcuts.GameStateChangeNotifier.AddStateComeListener(GameStates.CountdownBeforeMap, Hide);
            Shortcuts.GameStateChangeNotifier.AddStateGoneListener(GameStates.CountdownBeforeMap, Show);

            Shortcuts.GameStateChangeNotifier.AddStateComeListener(GameStates.LoadingComputerLabelUiOpen, Hide);
            Shortcuts.GameStateChangeNotifier.AddStateGoneListener(GameStates.LoadingComputerLabelUiOpen, Show);

            // Covers the case where login came first. Otherwise RespondAfterLogIn starts the load.
            TryLoadModel();

            Shortcuts.UIManager.OnUiClose += OnUiClosed;
        }

        private void OnDestroy()
        {
            Shortcuts.UnRegister(this);
            Shortcuts.GameStateChangeNotifier.RemoveStateComeListener(GameStates.CountdownBeforeMap, Hide);
            Shortcuts.GameStateChangeNotifier.RemoveStateGoneListener(GameStates.CountdownBeforeMap, Show);

            Shortcuts.GameStateChangeNotifier.RemoveStateComeListener(GameStates.LoadingComputerLabelUiOpen, Hide);
            Shortcuts.GameStateChangeNotifier.RemoveStateGoneListener(GameStates.LoadingComputerLabelUiOpen, Show);

            Shortcuts.UIManager.OnUiClose -= OnUiClosed;
        }

        public void RespondAfterLogIn()
        {
            _isLogined = true;
            Show();
        }

        public void RespondAfterLogout()
        {
            _isLogined = false;
            Hide();
        }

        public void RespondToReloadTempEffectsChatCommand() => TryLoadModel();
        public void RespondToReloadFrameChatCommand() => TryLoadModel();

        private void OnUiClosed(Uis ui)
        {
            if (ui == Uis.InventoryAndPaperdoll)
            {
                TryLoadModel();
            }
        }

        /// <summary>
        /// Hides at once. The window shows again only after a fresh response arrives.
        /// </summary>
        private void Hide()
        {
            _shouldBeHide = true;
            _windowController.SetActive(false);
        }

        private void Show()
        {
            _shouldBeHide = false;
            TryLoadModel();
        }

        private void TryLoadModel()
        {
            if (!_isAllReady || !_isLogined)
            {
                return;
            }

            // Each call starts a new request whose result goes to OnModelLoaded. Nothing here
            // cancels an earlier request.
            LoadingUtils.Get<VelroLix.TempEffects.TempEffectsRoot>(@"srv/user/bpxml?mode=timeitems", OnModelLoaded, null, false);
        }

        private void OnModelLoaded(VelroLix.TempEffects.TempEffectsRoot data)
        {
            // The response can arrive after this object was destroyed or deactivated, in which
            // case it is dropped.
            if (this == null || gameObject == null || !gameObject.activeSelf)
            {
                return;
            }

            // On error the model is not updated and the window keeps its current visibility.
            if (data.HasError)
            {
                //We don't Show. 
                return;
            }

            _windowController.UpdateModel(data);

            // The model is updated even when the window is hidden, but the window shows only when
            // there are items and no hiding state is active.
            if (_shouldBeHide || data.Items.Count == 0)
            {
                _windowController.SetActive(false);
            }
            else
            {
                _windowController.SetActive(true);
            }
        }
    }
}
