/*
 * Shows a collapsible on-screen list of temporary effects: the bindings component holds references
 * set in the inspector, and the controller drives them. On Start the controller creates the item
 * pool, hooks up the open and close buttons, sizes its rect around the name plate and hides the
 * view. UpdateModel turns incoming effect data into models sorted by expiry, fills pooled items
 * with them and updates the counter label. It then hands the same list to the notifications
 * controller and the info manager. Focus loss, pause and imminent quit reach the notifications
 * controller as pause signals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZenbeRix.Common.Universal;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.UI;
using Prividex.Code.Common.UI.MyUnityUI;
using TMPro;
using VelroLix.TempEffects;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.TempEffects.Scripts
{
    /// <summary>
    /// Only read-only getters over serialized references, so the controller cannot reassign them.
    /// </summary>
    public class TempEffectsWindowBindings : MonoBehaviour
    {
        [SerializeField] private RectTransform _parentRectTransform;
        [SerializeField] private RectTransform _namePlateRectTransform;
        [SerializeField] private UIScalerPlatformDependent _namePlateScaler;
        [SerializeField] private RectTransform _rectTransform;
        [SerializeField] private Transform _viewTransform;
        [SerializeField] private TextMeshProUGUI _effectsCounterLabel;
        [SerializeField] private Button _openListButton;
        [SerializeField] private Button _closeListButton;
        [SerializeField] private RectTransform _listGroupTransform;
        [SerializeField] private CanvasGroup _listGroupCanvasGroup;
        [SerializeField] private RectTransform _listContent;
        [SerializeField] private MyVerticalLayoutGroup _listContentLayout;
        /// <summary>
        /// Passed to the pool together with ListContent, which receives the pooled items.
        /// </summary>
        [SerializeField] private TempEffectItemController _itemPrototype;

        public RectTransform ParentRectTransform => _parentRectTransform;
        public RectTransform NamePlateRectTransform => _namePlateRectTransform;
        public UIScalerPlatformDependent NamePlateScaler => _namePlateScaler;
        public RectTransform RectTransform => _rectTransform;
        public Transform ViewTransform => _viewTransform;
        public TextMeshProUGUI EffectsCounterLabel => _effectsCounterLabel;
        public Button OpenListButton => _openListButton;
        public Button CloseListButton => _closeListButton;
        public RectTransform ListGroupTransform => _listGroupTransform;
        public CanvasGroup ListGroupCanvasGroup => _listGroupCanvasGroup;
        public RectTransform ListContent => _listContent;
        public MyVerticalLayoutGroup ListContentLayout => _listContentLayout;
        public TempEffectItemController ItemPrototype => _itemPrototype;
    }

    public class TempEffectsWindowController : MonoBehaviour, IApplicationQuitImminentResponder
    {
        [SerializeField] private TempEffectsWindowBindings _bindings;

        private LocalPool<TempEffectItemController> _pool;
        private List<IItemModel> _actualModels;
        private TempEffectsNotificationsController _tempEffectsNotificationsController;
        /// <summary>
        /// Handle of the running slide or fade, kept so the next click can stop it before starting
        /// its own.
        /// </summary>
        private Coroutine _listAnimation;
        private ItemModelExpireCacheWrapper _wrapper;

        /// <summary>
        /// Each item gets this delegate's value at the time UpdateModel runs, so handlers added
        /// after that call are not reached by those items until the next update.
        /// </summary>
        public event Action OnAskForReload;

        private void Awake()
        {
            Shortcuts.Register(this);
        }

        private void Start()
        {
            // UpdateModel relies on the pool, wrapper and notifications controller created here,
            // so it must not be called before Start.
            _pool = new LocalPool<TempEffectItemController>(_bindings.ItemPrototype, _bindings.ListContent);
            _tempEffectsNotificationsController = new TempEffectsNotificationsController();
            _wrapper = new ItemModelExpireCacheWrapper();
            _bindings.OpenListButton.onClick.AddListener(OnOpenListClicked);
            _bindings.CloseListButton.onClick.AddListener(OnCloseListClicked);
            UpdateTransform();
            // Sizing is repeated whenever the name plate scaler finishes, because offsetTop
            // depends on its scale.
            _bindings.NamePlateScaler.OnDone += UpdateTransform;
            SetActive(false);
        }

        private void OnApplicationFocus(bool focus)
        {
            // Losing focus counts as a pause. The null check covers callbacks that arrive before
            // Start has run.
            _tempEffectsNotificationsController?.OnApplicationPause(!focus);
        }

        private void OnApplicationPause(bool pause)
        {
            _tempEffectsNotificationsController?.OnApplicationPause(pause);
        }

        public void RespondToImminentApplicationQuit()
        {
            _tempEffectsNotificationsController?.OnApplicationPause(true);
        }

        private void UpdateTransform()
        {
            // Example: a name plate 100 high at scale y 0.8 gives offsetTop 80. With a parent 1000
            // high and a scale x of 1, the height is (1000 - 160) / 1 * 0.95 = 798.
            float offsetTop = _bindings.NamePlateRectTransform.rect.height * _bindings.NamePlateScaler.transform.localScale.y;
            float actualHeight = (_bindings.ParentRectTransform.rect.height - 2f * offsetTop) / 
                                 _bindings.RectTransform.localScale.x * 0.95f;
            // Moves the top edge down by offsetTop, and the height set next is kept with the
            // current anchors.
            _bindings.RectTransform.offsetMax = new Vector2(_bindings.RectTransform.offsetMax.x, -offsetTop);
            _bindings.RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, actualHeight);
        }

        private void OnOpenListClicked()
        {
            if (_listAnimation != null)
            {
                StopCoroutine(_listAnimation);
            }
            // Opening slides the list to anchored position zero and fades it in. Closing moves it
            // up by its own height and fades it out.
            _listAnimation = StartCoroutine(AnimateList(Vector2.zero, 1f));
            _bindings.OpenListButton.gameObject.SetActive(false);
            _bindings.CloseListButton.gameObject.SetActive(true);
        }

        private void OnCloseListClicked()
        {
            if (_listAnimation != null)
            {
                StopCoroutine(_listAnimation);
            }
            _listAnimation = StartCoroutine(AnimateList(new Vector2(0f, _bindings.ListGroupTransform.rect.height), 0f));
            _bindings.CloseListButton.gameObject.SetActive(false);
            _bindings.OpenListButton.gameObject.SetActive(true);
        }

        private IEnumerator AnimateList(Vector2 endPosition, float endAlpha)
        {
            // Each frame lerps from the current value, not the start, so every step covers a share
            // of what is left and the motion eases out. Lerp clamps part at 1, so the last frame
            // lands exactly on the target. Example: 0.05 s in, part is 0.2 and the list covers 20%
            // of the remaining distance.
            float time = 0.25f;
            float counter = 0f;
            float part = 0f;
            while (counter < time)
            {
                yield return null;
                counter += Time.deltaTime;
                part = counter / time;
                _bindings.ListGroupTransform.anchoredPosition = 
                    Vector2.Lerp(_bindings.ListGroupTransform.anchoredPosition, endPosition, part);
                _bindings.ListGroupCanvasGroup.alpha = 
                    Mathf.Lerp(_bindings.ListGroupCanvasGroup.alpha, endAlpha, part);
            }
            // Cleared so a later click does not try to stop a coroutine that has already finished.
            _listAnimation = null;
        }

        public void SetActive(bool value)
        {
            _bindings.ViewTransform.gameObject.SetActive(value);
        }

        public void UpdateModel(TempEffectsRoot data)
        {
            _wrapper.Wrap(Shortcuts.ItemModelsFactory.ProduceModelsByItemsDatas(data.Items));
            // Sorted before Expand so the expanded list, and the order of the pooled items, follow
            // expiry.
            _wrapper.WrappedModels.Sort(SortModelsByExpiryTime);
            _actualModels = _wrapper.Expand();
            // The label is left empty rather than showing 0 when there are no effects.
            _bindings.EffectsCounterLabel.text = _actualModels.Count > 0 ? _actualModels.Count.ToString() : "";
            int actualCount = _actualModels.Count;
            // Makes BusyList hold at least actualCount entries, which the loop below indexes from
            // 0.
            _pool.SetShowingAmount(actualCount);
            for (int x = 0; x < actualCount; x++)
            {
                _pool.BusyList[x].SetModel(_actualModels[x]);
                _pool.BusyList[x].OnItemExpired = OnAskForReload;
                _pool.BusyList[x].gameObject.SetActive(true);
            }
            // The padding check waits one frame so that the rect heights reflect the new content.
            StartCoroutine(UpdateListView());
            _tempEffectsNotificationsController.ItemModels = _actualModels;
            Shortcuts.TempEffectItemInfoManager.CheckAvailable(_actualModels);
        }

        private IEnumerator UpdateListView()
        {
            yield return null;
            // Wider left padding (24) when the content is taller than the visible list, otherwise
            // 14.
            _bindings.ListContentLayout.padding.left = _bindings.ListContent.rect.height > _bindings.ListGroupTransform.rect.height ? 24 : 14;
        }

        /// <summary>
        /// Positive expiry times sort ascending and come before zero or negative ones, which all
        /// count as equal. Example: 30, 0, 10 sorts to 10, 30, 0. List.Sort is not stable, so equal
        /// entries may change places between updates.
        /// </summary>
        private int SortModelsByExpiryTime(ExpiryCacheWrappedModel m1, ExpiryCacheWrappedModel m2)
        {
            if (m1.ExpirySeconds == m2.ExpirySeconds)
            {
                return 0;
            }
            if (m1.ExpirySeconds > 0L && m2.ExpirySeconds > 0L)
            {
                return m1.ExpirySeconds > m2.ExpirySeconds ? 1 : -1;
            }
            if (m1.ExpirySeconds > 0L)
            {
                return -1;
            }
            if (m2.ExpirySeconds > 0L)
            {
                return 1;
            }
            return 0;
        }
    }
}
