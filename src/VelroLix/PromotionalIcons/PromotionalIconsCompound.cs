/*
 * Hosts the promotional icons window and keeps its data current. When everything is ready, it
 * creates a loader for the promotional feed and loads at once, and does the same after each
 * authentication. Update reloads every _refreshTime seconds unless the window blocks the loop.
 * Each load hands the raw root to the window, shows the window only when there are items, and
 * takes the feed's ReloadPeriod as the new interval when it is nonzero. Start also moves the view
 * off-screen during the location preloader, fits this panel below the top-right panel once the
 * preloader hides, and hides the object during battles.
 */
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.Battle;
using SolroNex;
using VelroLix.Common;
using ZenbeRix.PromoIcons.Scripts;
using UniRx;
using UnityEngine;

namespace VelroLix.PromotionalIcons
{
    public class PromotionalIconsCompound : com.rensavik.Unity.Converged.ConvergedMonoBehaviour, IAllReadyHandler, IPromotionalIcons
    {
        [SerializeField]
        private PromoIconsWindowController _window;
        /// <summary>
        /// Seconds between reloads. This is replaced by any nonzero ReloadPeriod from the feed.
        /// </summary>
        [SerializeField]
        private float _refreshTime = 900;
        [SerializeField]
        private RectTransform _view;
        [SerializeField]
        private RectTransform _topRightPanel;

        [SerializeField]
        private BoolReactiveStatefulValue _locationPreloaderIsShowing;
        [SerializeField]
        private GameStateReactiveStatefulValue _gameStates;

        /// <summary>
        /// Seconds since the last reload; ForseUpdate resets it to 0.
        /// </summary>
        private float _counter;
        private PromotionalIconsModelLoaderController _loader;
        /// <summary>
        /// Set the first time the preloader hides; the object is only shown again after a battle if
        /// this is set.
        /// </summary>
        private bool isLoaded = false;
        private bool isFightNow = false;
        private void Start()
        {
            // The window's items ask for a reload when their time runs out or their pack is bought.
            _window.OnAskForReload += ForseUpdate;
            // The flag is true only while the preloader shows and the game state is neither
            // DUNGEONLOADING nor CHANGELOCATION. In those two states the view stays in place even
            // though the preloader is up.
            _locationPreloaderIsShowing.ReactiveValue
                    .CombineLatest(_gameStates.ReactiveValue, (preloaderShowing, gameState) => preloaderShowing && gameState != Prividex.Code.Common.EnumsAndConstants.GameStates.DUNGEONLOADING && gameState != Prividex.Code.Common.EnumsAndConstants.GameStates.CHANGELOCATION)
                .Subscribe(value =>
                {
                    // Setting both horizontal offsets to -10000 moves the view far left without
                    // changing its width; 0 puts it back.
                    _view.offsetMin = new Vector2(value ? -10000 : 0, _view.offsetMin.y);
                    _view.offsetMax = new Vector2(value ? -10000 : 0, _view.offsetMax.y);
                    if (!value)
                    {
                        isLoaded = true;
                        // The panel height is scaled by its parent's Y scale. For example, 80 at
                        // scale 1.5 gives 120, so this rect's top sits 120 below its anchor, while
                        // its bottom is fixed 125 above.
                        float topRightPanelHeight = _topRightPanel.rect.height * _topRightPanel.parent.localScale.y;

                        RectTransform rt = GetComponent<RectTransform>();
                        rt.offsetMin = new Vector2(rt.offsetMin.x, 125);
                        rt.offsetMax = new Vector2(rt.offsetMax.x, -topRightPanelHeight);
                        // If a battle began while the preloader was up, the object is hidden again
                        // here.
                        if (isFightNow)
                        {
                            gameObject.SetActive(false);
                        }
                    }
                });
            // Hiding the object also stops its Update, so no timed reloads run during a battle.
            Convergence.Ask<INewBattlefieldNotifier>().OnNewBattlefield += go =>
            {
                isFightNow = true;
                gameObject.SetActive(false);
            };
            Convergence.Ask<IBattlefieldDestroyNotifier>().OnBattlefieldDestroy += () =>
            {
                isFightNow = false;
                if (isLoaded)
                {
                    gameObject.SetActive(true);
                }
            };
        }
        public void ForseUpdate()
        {
            // Resetting _counter makes the next timed reload come a full interval after this one.
            _counter = 0;
            load();
        }
        public void HandleAllReady()
        {
            Run();
            // start runs now and again on each authentication, each time making a new loader and
            // loading.
            Convergence.Ask<IAuthentication>().OnAuthenticated += start;
            start();
        }

        private void Update()
        {
            // An icon's open window holds the reload off.
            if (_window.IsLoopBlocked)
                return;
            _counter += Time.deltaTime;
            // For a positive interval this means _counter >= _refreshTime. The modulo keeps the
            // overshoot, so 900.4 with an interval of 900 leaves 0.4.
            if (_counter / _refreshTime >= 1)
            {
                _counter %= _refreshTime;
                load();
            }
        }

        private void load()
        {
            // Nothing loads until start has created the loader. The items are shown by the newer
            // promo icons window (188), which reads the same XML.
            _loader?.LoadRawModel(root =>
            {
                PromotionalIconsModel model = new PromotionalIconsModel(root);
                // A feed with no item list hides the window and leaves the interval unchanged.
                if (model.Items == null)
                {
                    _window.SetActive(false);
                    return;
                }
                if (model.ReloadPeriod != 0)
                {
                    _refreshTime = model.ReloadPeriod;
                }
                _window.UpdateModel(root);
                // The window is shown only when there is at least one item.
                _window.SetActive(model.Items.Length > 0);
            }, () => Debug.LogWarning("PromotionalIconsModel: deserialization error. Probably just logging out."), string.Empty, true);
        }

        private void start()
        {
            _loader = new PromotionalIconsModelLoaderController(Convergence, gameObject);
            load();
        }

        
    }
}
