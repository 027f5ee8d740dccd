/*
 * Drives the payment bonus tab. Setting Model rebuilds one checkmark per bonus threshold, spacers
 * between them, a slider position reflecting how many thresholds the MoneyReal count reaches, and
 * one item row per bonus, whose models come from the OnLoadArts handler. Separately, while the tab
 * is enabled, a coroutine polls the numeric stepper. Once the value stays the same for ten
 * 0.1-second ticks, it requests a virtual payment preview for that sum and shows the preview's
 * real money and items. Pooled item views for both parts are returned on rebuild, replacement or
 * destroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZenbeRix.Common.Universal;
using static ZenbeRix.Common.Universal.Shortcuts;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.UI;
using UnityEngine;

namespace ZenbeRix.PaymentBonuses.Scripts
{
    public class PayBonusesTabController : MonoBehaviour
    {
        [SerializeField]
        private PayBonusesTabBindings _bindings;

        /// <summary>
        /// The handler receives a bonus and a callback to invoke with that bonus's item models;
        /// with no handler attached, the bonus rows stay empty.
        /// </summary>
        public Action<Bonus, Action<List<IItemModel>>> OnLoadArts;

        private PaymentsRoot _model;

        private List<PayBonusesTabCheckmark> _checkmarks = new List<PayBonusesTabCheckmark>();
        private List<GameObject> _checkmarkSpacers = new List<GameObject>();
        private List<GameObject> _itemRows = new List<GameObject>();

        private List<IItem> _items = new List<IItem>();
        /// <summary>
        /// Preview items, kept apart from _items so the preview can be replaced without touching
        /// the bonus rows.
        /// </summary>
        private List<IItem> _virtualItems = new List<IItem>();

        private Coroutine _checkNumericStepperCoroutine;

        public PaymentsRoot Model
        {
            get => _model;
            set
            {
                _model = value;
                UpdateView();
            }
        }

        private void Start()
        {
            _bindings.ShowBonusesRealMoneyGroup.SetActive(false);
            _bindings.ShowBonusesCoinsGroup.SetActive(false);
            
            _bindings.ShowBonusesNumericStepper.SetValues(0, int.MaxValue, 0, 1);
        }

        private void OnEnable()
        {
            // The handle is kept so OnDisable stops exactly this polling coroutine.
            _checkNumericStepperCoroutine = StartCoroutine(CheckNumericStepper());
        }

        private void OnDisable()
        {
            if (_checkNumericStepperCoroutine != null)
                StopCoroutine(_checkNumericStepperCoroutine);
        }

        private void OnDestroy()
        {
            _items.ForEach(i => ItemsFactory.ReturnItemToPool(i));
            _virtualItems.ForEach(i => ItemsFactory.ReturnItemToPool(i));
        }

        private void FixedUpdate()
        {
            // The content's rect height is copied every physics tick, so the scroll group's
            // minimum height follows the item rows as they fill in.
            if (_bindings.ItemsScrollGroupLayout.minHeight != _bindings.ItemsRowContent.rect.height)
                _bindings.ItemsScrollGroupLayout.minHeight = _bindings.ItemsRowContent.rect.height;
        }

        private void UpdateView()
        {
            // Both counts fall back to zero when the collection or its parent is missing.
            int moneyReal = Model.MoneyReal?.Count ?? 0;
            int length = Model.Bonuses?.List?.Count ?? 0;
            float itemLength = 1f / (length - 1);

            float sliderValue = 0f;

            _checkmarks.ForEach(i => Destroy(i.gameObject));
            _checkmarks.Clear();

            _checkmarkSpacers.ForEach(go => Destroy(go));
            _checkmarkSpacers.Clear();

            _items.ForEach(i => ItemsFactory.ReturnItemToPool(i));
            _items.Clear();

            _itemRows.ForEach(go => Destroy(go));
            _itemRows.Clear();

            _bindings.SliderHint.Text = moneyReal.ToString();


            for (int i = 0; i < length; i++)
            {
                var checkmark = Instantiate(_bindings.CheckmarkItemPrototype, _bindings.CheckmarkContent);

                _checkmarks.Add(checkmark);

                // A threshold is checked when moneyReal is at least its Value, and each checked
                // one adds itemLength to the slider.
                bool isChecked = moneyReal >= Model.Bonuses.List[i].Value;
                if (isChecked)
                    sliderValue += itemLength;

                checkmark.IsChecked = isChecked;
                checkmark.Value = Model.Bonuses.List[i].Value;

                if (i < length - 1)
                {
                    var spacer = Instantiate(_bindings.CheckmarkSpacerPrototype, _bindings.CheckmarkContent);
                    _checkmarkSpacers.Add(spacer);
                }

                // A row is created for every bonus, including one without arts, and LoadArts fills
                // it later.
                var itemsRow = Instantiate(_bindings.ItemsRowPrototype, _bindings.ItemsRowContent);
                _itemRows.Add(itemsRow);

                LoadArts(Model.Bonuses.List[i], itemsRow.transform);
            }

            // Half a step is subtracted so the handle sits between checkmarks. For example, with
            // four bonuses itemLength is 1/3; reaching two of them gives 2/3 - 1/6 = 0.5.
            sliderValue -= itemLength / 2;
            _bindings.Slider.value = sliderValue;
            _bindings.ShowBonusesLabel.text = Localization.GetLocalizedString("formManager.bonuses");
        }

        /// <summary>
        /// Bonuses without arts get no request. Otherwise the items may arrive later through the
        /// callback; they are parented to the given row and tracked in _items for pooling.
        /// </summary>
        private void LoadArts(Bonus bonus, Transform parent)
        {
            if (bonus.Arts == null)
                return;

            OnLoadArts?.Invoke(bonus, models =>
            {
                models.ForEach(model => _items.Add(ItemsFactory.ProduceRegularItemFromPool(model, parent)));
            });
        }

        /// <summary>
        /// Debounces the stepper by sampling it every 0.1 s. On the tenth unchanged tick, about one
        /// second, the preview is requested, and any change resets the count. For example, moving
        /// from 0 to 5 and stopping calls LoadVirtualBonuses(5) ten ticks later. The starting value
        /// also fires once after a second.
        /// </summary>
        private IEnumerator CheckNumericStepper()
        {
            int lastValue = _bindings.ShowBonusesNumericStepper.GetCurrentValue();
            int ticksWithoutChanges = 0;
            WaitForSeconds tick = new WaitForSeconds(0.1f);
            while (true)
            {
                yield return tick;

                if (_bindings.ShowBonusesNumericStepper.GetCurrentValue() == lastValue)
                {
                    ticksWithoutChanges++;
                    // Using == rather than >= makes the request fire only once per settled value.
                    if (ticksWithoutChanges == 10)
                        LoadVirtualBonuses(lastValue);
                }
                else
                {
                    lastValue = _bindings.ShowBonusesNumericStepper.GetCurrentValue();
                    ticksWithoutChanges = 0;
                }
            }
        }

        /// <summary>
        /// Requests the preview for the given sum, then applies the response only while that sum is
        /// still the stepper's value.
        /// </summary>
        private void LoadVirtualBonuses(int value)
        {
            LoadingUtils.Get<VirtualPaymentsRoot>("xml/infoxml.php?mode=virt_pay&summ=" + value,
                data =>
                {
                    // The response can arrive after this component was destroyed, and Unity's
                    // overloaded == reports a destroyed object as null.
                    if (this == null || this.gameObject == null)
                        return;

                    // Stale responses are dropped when the stepper has moved since the request was
                    // sent.
                    if (value != _bindings.ShowBonusesNumericStepper.GetCurrentValue())
                        return;

                    if (data.MoneyReal > 0)
                    {
                        _bindings.ShowBonusesRealMoneyLabel.text = $"x {data.MoneyReal}";
                        _bindings.ShowBonusesRealMoneyGroup.SetActive(true);
                    }
                    else
                    {
                        _bindings.ShowBonusesRealMoneyGroup.SetActive(false);
                    }

                    // With no arts, the items group is hidden and any previous preview items go
                    // back to the pool.
                    if (data.Arts == null || data.Arts.List.Count == 0)
                    {
                        _bindings.ShowBonusesCoinsGroup.SetActive(false);

                        _virtualItems.ForEach(i => ItemsFactory.ReturnItemToPool(i));
                        _virtualItems.Clear();
                    }
                    else
                    {
                        List<long> ids = new List<long>();
                        data.Arts.List.ForEach(art => ids.TryAdd(art.Id));
                        ItemsInfoProvider.FetchItemModelsForItemArticuleIds(ids.ToArray(),
                            models =>
                            {
                                // The check runs again because fetching the item models is a
                                // second asynchronous step, during which the stepper may have
                                // changed.
                                if (value != _bindings.ShowBonusesNumericStepper.GetCurrentValue())
                                    return;

                                _virtualItems.ForEach(i => ItemsFactory.ReturnItemToPool(i));
                                _virtualItems.Clear();
                                _bindings.ShowBonusesCoinsGroup.SetActive(true);
                                
                                // Six or nine items use three columns, giving full rows; other
                                // counts use up to four columns. For example, five items give 4
                                // columns and two items give 2.
                                if (models.Count == 6 ||
                                    models.Count == 9)
                                    _bindings.ShowBonusesItemsGroup.constraintCount = 3;
                                else
                                    _bindings.ShowBonusesItemsGroup.constraintCount = Math.Min(models.Count, 4);

                                foreach (var model in models)
                                {
                                    // The amount comes from the art with the same id; a model with
                                    // no matching art keeps its own amount.
                                    Art art = data.Arts.List.Find(a => model.ArticuleId == a.Id);
                                    if (art != null)
                                        model.Amount = art.Amount;
                                    _virtualItems.Add(ItemsFactory.ProduceRegularItemFromPool(model, _bindings.ShowBonusesItemsGroup.transform));
                                }
                            });
                    }
                });
        }
    }
}
