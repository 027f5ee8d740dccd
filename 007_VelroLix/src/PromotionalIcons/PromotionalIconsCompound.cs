using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.Battle;
using System.Collections.Generic;
using SolroNex;
using VelroLix.Common;
using UniRx;
using UnityEngine;

namespace VelroLix.PromotionalIcons
{
    /// <summary>
    /// Screen overlay that holds the promo rows. It reloads them every _refreshTime seconds and
    /// hides during battles and location loading.
    /// </summary>
    public class PromotionalIconsCompound : com.rensavik.Unity.Converged.ConvergedMonoBehaviour, IAllReadyHandler, IPromotionalIcons
    {
        [SerializeField]
        private GameObject _rowPrefab;
        [SerializeField]
        private RectTransform _rowsParent;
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

        private List<GameObject> _showedRows = new List<GameObject>();
        private float _counter;
        private PromotionalIconsModelLoaderController _loader;
        private bool isLoaded = false;
        private bool isFightNow = false;
        private void Start()
        {
            // The view is offscreen while the preloader shows, except during dungeon loading or a
            // location change.
            _locationPreloaderIsShowing.ReactiveValue
                    .CombineLatest(_gameStates.ReactiveValue, (preloaderShowing, gameState) => preloaderShowing && gameState != Prividex.Code.Common.EnumsAndConstants.GameStates.DUNGEONLOADING && gameState != Prividex.Code.Common.EnumsAndConstants.GameStates.CHANGELOCATION)
                .Subscribe(value =>
                {
                    // The view is hidden by pushing it 10000 units to the left rather than
                    // deactivating it, so the object stays active.
                    _view.offsetMin = new Vector2(value ? -10000 : 0, _view.offsetMin.y);
                    _view.offsetMax = new Vector2(value ? -10000 : 0, _view.offsetMax.y);
                    if (!value)
                    {
                        // isLoaded is set once the preloader first hides. After that, the end of a
                        // battle may show the overlay again.
                        isLoaded = true;
                        float topRightPanelHeight = _topRightPanel.rect.height * _topRightPanel.parent.localScale.y;

                        RectTransform rt = GetComponent<RectTransform>();
                        rt.offsetMin = new Vector2(rt.offsetMin.x, 125);
                        // The overlay is fitted below the top-right panel, using that panel's
                        // scaled height, and 125 units above the bottom.
                        rt.offsetMax = new Vector2(rt.offsetMax.x, -topRightPanelHeight);
                        // If a battle began while loading was still going on, the overlay stays
                        // hidden after loading ends.
                        if (isFightNow)
                        {
                            gameObject.SetActive(false);
                        }
                    }
                });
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
            _counter = 0;
            load();
        }
        public void HandleAllReady()
        {
            Run();
            // The list reloads with a new loader on every authentication and also right away.
            Convergence.Ask<IAuthenticationNotifier>().OnAuthenticated += start;
            start();
        }

        private void Update()
        {
            _counter += Time.deltaTime;
            // Once the counter reaches the period, the remainder carries over and a reload starts.
            if (_counter / _refreshTime >= 1)
            {
                _counter %= _refreshTime;
                load();
            }
        }

        private void load()
        {
            // Nothing loads until start has created the loader.
            _loader?.LoadModel(model =>
            {
                // Handlers are removed before old rows are destroyed so that destroyed rows do not
                // trigger a reload.
                for (int i = 0; i < _showedRows.Count; i++)
                {
                    _showedRows[i].GetComponent<PromotionalIconsRowCompound>().NeedToRefresh -= load;
                    Destroy(_showedRows[i]);
                }
                _showedRows.Clear();
                if (model.Items == null)
                {
                    return;
                }
                // A ReloadPeriod of zero keeps the current period. Any other value replaces it, in
                // seconds.
                if (model.ReloadPeriod != 0)
                {
                    _refreshTime = model.ReloadPeriod;
                }
                // All items that are not "ontop" share the first row. Each "ontop" item gets its
                // own row after it, and the first row is dropped if it ends up empty.
                List<List<Item>> rows = new List<List<Item>>();
                List<Item> curRow = new List<Item>();
                rows.Add(curRow);
                for (int i = 0; i < model.Items.Length; i++)
                {
                    Item item = model.Items[i];
                    if (item.Visible == "ontop")
                    {
                        rows.Add(new List<Item> { item });
                    }
                    else
                    {
                        curRow.Add(item);
                    }
                }
                if (curRow.Count == 0)
                {
                    rows.Remove(curRow);
                }
                for (int i = 0; i < rows.Count; i++)
                {
                    PromotionalIconsRowCompound row = TransformExtensions.InstantiateUnder<PromotionalIconsRowCompound>(_rowPrefab, _rowsParent, true);
                    row.SetModel(rows[i]);
                    row.NeedToRefresh += load;
                    _showedRows.Add(row.gameObject);
                }
            }, () => Debug.LogWarning("PromotionalIconsModel: deserialization error. Probably just logging out."), true);
        }

        private void start()
        {
            _loader = new PromotionalIconsModelLoaderController(Convergence, gameObject);
            load();
        }

        
    }
}
