/*
 * Shows the time-bonus promo list each time the object is enabled. It starts by showing the
 * preloader and asking a new PromoModelLoaderController for the model. When the model arrives, it
 * swaps to the loaded view and clears the rows built earlier. It then stacks one row per time
 * bonus from the top down, puts a separator between neighbouring rows, and sets the parent's
 * height to the total. Closing the UI is forwarded to the current loader.
 */
using UnityEngine;

namespace VelroLix.Promo
{
    using com.rensavik.Unity.Converged;
    using Prividex.Code.Common.Gamedata;
    using Prividex.Code.Common.Gamedata.Data;
    using Prividex.Code.Common.Gamedata.GameData;
    using Prividex.Code.Common.Interfaces;
    using Prividex.Code.Common.Interfaces.PersistentStorage;
    using Prividex.Code.Common.Interfaces.UI;
    using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
    using Prividex.Code.GeneratedXmlModels.BgProps;
    using Prividex.SourceCode.Interfaces.UI.ToggleHarbor;
    using SolroNex;

    public class PromoCompound : ConvergedMonoBehaviour, IUiCloseHandler
    {
        [SerializeField]
        private GameObject _promoRowPrefab;
        [SerializeField]
        private GameObject _separatore;
        [SerializeField]
        private RectTransform _rowsParent;
        [SerializeField]
        private GameObject _preloaderGo;
        [SerializeField]
        private GameObject _loadedViewGo;

        private PromoModelLoaderController _loader;

        public void HandleUiClose()
        {
            // _loader stays null until the first OnEnable, so a close before that does nothing.
            _loader?.OnUiClose();
        }

        private void OnEnable()
        {
            _preloaderGo.SetActive(true);
            _loadedViewGo.SetActive(false);
            Run();
            // Each enable makes a new loader and replaces the reference to the previous one.
            _loader = new PromoModelLoaderController(Convergence, gameObject);
            _loader.LoadModel(model =>
            {
                Debug.LogWarning("Promo 2");
                    _preloaderGo.SetActive(false);
                    _loadedViewGo.SetActive(true);
                    // Unity's Destroy takes effect at the end of the frame, so childCount and
                    // GetChild indices stay stable during this loop. The prefab and separator
                    // templates are skipped in case they sit under _rowsParent.
                    for (int i = 0; i < _rowsParent.childCount; i++)
                    {
                        if (_rowsParent.GetChild(i).gameObject != _promoRowPrefab && _rowsParent.GetChild(i).gameObject != _separatore)
                        {
                            Destroy(_rowsParent.GetChild(i).gameObject);
                        }
                    }
                    // curY is the running height from the top. For example, rows of height 50 and
                    // 40 put row 0 at 0, the separator at -50 and row 1 at -52, for a total of 92.
                    float curY = 0;
                    for (int i = 0; model.TimeBonuses != null && i < model.TimeBonuses.Length; i++)
                    {
                        PromoRowCompound newRow = TransformExtensions.InstantiateUnder<PromoRowCompound>(_promoRowPrefab, _rowsParent, true);
                        // SetModel returns the row's height, which decides where the next element
                        // starts.
                        float height = newRow.SetModel(model.TimeBonuses[i]);
                        newRow.Rect().SetYOffset(-curY, 0, 0);
                        curY += height;
                        if (i < model.TimeBonuses.Length - 1)
                        {
                            RectTransform sep = TransformExtensions.InstantiateUnder<RectTransform>(_separatore, _rowsParent, true);
                            sep.Rect().SetYOffset(-curY);
                            // Each separator adds a fixed 2 units to the height, whatever its real
                            // size.
                            curY += 2;
                        }

                    }
                    // The parent is sized to the summed height so the whole stack fits; with no
                    // bonuses it becomes 0.
                    _rowsParent.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, curY);
                }, () => Debug.LogWarning("PromoModel: deserialization error. Probably just logging out."));
            Debug.LogWarning("Promo 1");
        }
    }
}
