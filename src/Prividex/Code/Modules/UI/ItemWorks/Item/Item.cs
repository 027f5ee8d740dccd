/*
 * A pooled UI view for one item model. Setting Model moves its change subscriptions from the old
 * model to the new one, starts the image download and redraws. Awake wires the buttons once,
 * turning clicks into this item's events or into calls to the custom-actions and trashing
 * services. When the pool takes the item back, ResetByPool drops every event listener and the
 * model, so the next taker starts clean.
 */
using System;
using System.Linq;
using com.rensavik.Unity.Pool.Abstractions;
using Prividex.Code.Abstractions.TexturesFactory;
using Prividex.Code.Common.Abstractions.UI.ItemTrashingSystem;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.EnumsAndConstants.Item;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.UI.Management.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.ItemWorks.Item
{
    /// <summary>
    /// The item every list shows (inventory, paperdoll, hints, forms), taken from the pool by the
    /// items factory: it draws its model (title, amount, image, new and context marks) and tells of
    /// clicks on itself and on its context button. Its actions and trash buttons open the actions popup
    /// and the trashing window for its model.
    /// </summary>
    public class Item : AbstractItem, IItem, IItemView, IItemToggling, IItemContextButtonClickNotifier, IPoolResettable,
        IPointerDownHandler
    {
        [SerializeField] private TextMeshProUGUI titleField;
        [SerializeField] private TextMeshProUGUI amountField;
        [SerializeField] private RawImage image;
        [SerializeField] private GameObject newMark;
        [SerializeField] private GameObject contextInteractionIndicator;
        [SerializeField] private Button button;
        [SerializeField] private Button customActionsButton;
        [SerializeField] private Button trashButton;
        [SerializeField] private Button contextButton;
        [SerializeField] private Toggle toggle;

        /// <summary>
        /// The model currently shown; null while the item sits in the pool.
        /// </summary>
        private IItemModel model;

        public event Action OnModelSet;
        public event Action OnClick;
        public event Action<PointerEventData> OnLongPressPreprocess;
        public event Action OnValueChange;
        public event Action<IItem> OnItemContextButtonClick;

        public override GameObject GameObject => gameObject;
        public override RectTransform RectTransform => (RectTransform)transform;
        public override Transform Transform => transform;
        public override IItemView View => this;
        public override IItemToggling Toggling => this;
        public override IItemContextButtonClickNotifier ContextButtonClickNotifier => this;

        /// <summary>
        /// The old model is unsubscribed first, so a reused item no longer redraws for the model it
        /// showed before. Redraw and OnModelSet run even for null, which clears the view.
        /// </summary>
        public override IItemModel Model
        {
            get => model;
            set
            {
                if (model != null)
                {
                    model.OnAmountChange -= Redraw;
                    model.OnVisualsChange -= Redraw;
                    model.OnNewMarkChange -= Redraw;
                    model.OnFullDataSet -= Redraw;
                    model.OnPathToForegroundFileChange -= LoadImage;
                }
                model = value;
                if (model != null)
                {
                    model.OnAmountChange += Redraw;
                    model.OnVisualsChange += Redraw;
                    model.OnNewMarkChange += Redraw;
                    model.OnFullDataSet += Redraw;
                    model.OnPathToForegroundFileChange += LoadImage;
                    // Runs after subscribing, so an image path that changes later loads too.
                    LoadImage();
                }
                Redraw();
                OnModelSet?.Invoke();
            }
        }

        public ToggleGroup ToggleGroup
        {
            get => toggle.group;
            set => toggle.group = value;
        }

        public Toggle Toggle => toggle;

        public bool ToggleSelected
        {
            get => toggle.isOn;
            set => toggle.isOn = value;
        }

        private void Awake()
        {
            // These UnityEvent listeners are added once and survive pooling; only the C# events
            // they raise are cleared in ResetByPool.
            button.onClick.AddListener(() => OnClick?.Invoke());
            toggle.onValueChanged.AddListener(_ => OnValueChange?.Invoke());
            contextButton.onClick.AddListener(() => OnItemContextButtonClick?.Invoke(this));
            // Reads model at click time, so the popup opens for whatever model the item shows at
            // that moment.
            customActionsButton.onClick.AddListener(() => MainConvergence.Ask<IItemCustomActions>().ShowCustomActionsForItem(model));
            // Items that can drop a gift open the trashing window in DropGift mode; all others
            // open in TrashItem mode.
            trashButton.onClick.AddListener(() => MainConvergence.Ask<IItemTrashingSystem>()
                .Show(model, model.CanDropGift ? ItemTrashingModes.DropGift : ItemTrashingModes.TrashItem));
        }

        public void OnPointerDown(PointerEventData eventData) => OnLongPressPreprocess?.Invoke(eventData);

        public IItemModel GetItemModel() => model;

        private void Redraw()
        {
            // Model events can still arrive after the item is destroyed; this check stops the
            // redraw from touching its fields.
            if (!this) return;
            titleField.text = model?.Title;
            // HideAmount blanks the amount, and otherwise a non-empty OverrideAmountText wins.
            // After that, only amounts above one are shown: Amount 5 shows "5", and Amount 1 shows
            // nothing.
            amountField.text = model == null || model.HideAmount ? null
                : !string.IsNullOrEmpty(model.OverrideAmountText) ? model.OverrideAmountText
                : model.Amount > 1 ? model.Amount.ToString() : null;
            image.texture = model?.ImageTexture;
            // The image is hidden while no texture has arrived.
            image.enabled = image.texture != null;
            newMark.SetActive(model != null && model.IsMarkedAsNew);
            contextInteractionIndicator.SetActive(model != null && model.CheckTag(ItemTags.ContextButton));
        }

        /// <summary>
        /// The image comes from the items' images directory; the model keeps the texture, so every
        /// item showing the model draws it.
        /// </summary>
        private void LoadImage()
        {
            // The model is captured in a local so the texture goes to the model that asked for it,
            // even if the item has been given another model before the download ends.
            var loading = model;
            // Skipped when the model already holds a texture or has no path. Only the first view
            // of a model starts a download.
            if (loading.ImageTexture != null || string.IsNullOrWhiteSpace(loading.PathToForegroundFile)) return;
            MainConvergence.Ask<ITexturesFactory>().GetRemoteTextureAsync(
                MainConvergence.Ask<IItemPathsProvider>().GetPathToImagesDirectory() + loading.PathToForegroundFile,
                texture => loading.ImageTexture = texture);
        }

        public bool IsChildOrGrandChildOfUi(Uis ui) => GetComponentsInParent<AbstractUiConfig>().Any(config => config.Ui == ui);

        public void ReleaseToPool() => MainConvergence.Ask<IItemsFactory>().ReturnItemToPool(this);

        /// <summary>
        /// Back in the pool the item forgets its model and its listeners, as the next taker adds its own.
        /// </summary>
        public void ResetByPool()
        {
            // OnModelSet is cleared before Model is set to null, so the setter's OnModelSet call
            // reaches none of the previous taker's handlers.
            OnClick = null;
            OnLongPressPreprocess = null;
            OnItemContextButtonClick = null;
            OnValueChange = null;
            OnModelSet = null;
            // Detaches the toggle from the previous list's group before the item is reused.
            toggle.group = null;
            // Runs through the setter, so the old model's subscriptions are removed and the view
            // is cleared.
            Model = null;
        }
    }
}
