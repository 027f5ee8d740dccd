/*
 * Shows one resource entry for the island builder. SetModels stores a resource and its item model,
 * spawns a pooled item view as the first child, and sets up a quantity stepper from the item's
 * amount. The put button gets its label from localization in Start, and a click raises
 * OnPutButtonClicked with both models and the stepper's current value.
 */
using System;
using ZenbeRix.Common.Universal;
using ZenbeRix.IslandBuilder.Scripts.Common;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.IslandBuilder.Scripts.ResourcesTab
{
    public class IslandBuilderResourceItem : MonoBehaviour
    {
        [SerializeField]
        private NumericStepper _numericStepper;
        [SerializeField]
        private Button _putButton;
        [SerializeField]
        private CanvasGroup _putButtonCanvasGroup;
        [SerializeField]
        private TextMeshProUGUI _putButtonLabel;

        private Res _resModel;
        private IItemModel _itemModel;

        public IItem Item { get; private set; }

        public event Action<IItemModel, Res, int> OnPutButtonClicked;

        private void Start()
        {
            _putButtonLabel.text = Shortcuts.Localization.GetLocalizedString("IslandBuild.make_resources_btn");
            // The lambda reads the fields and the stepper at click time, so it reports the models
            // set most recently.
            _putButton.onClick.AddListener(() => OnPutButtonClicked?.Invoke(_itemModel, _resModel, _numericStepper.GetCurrentValue()));
        }

        public void SetModels(Res resModel, IItemModel itemModel)
        {
            _resModel = resModel;
            _itemModel = itemModel;

            UpdateView();
        }

        private void UpdateView()
        {
            if (_itemModel == null)
                return;
            Item = Shortcuts.ItemsFactory.ProduceRegularItemFromPool(_itemModel, transform);
            Item.Transform.SetAsFirstSibling();

            // With Amount 750 this passes 1, 500, 1, 1, and with Amount 0 it passes 0, 0, 0, 1.
            _numericStepper.SetValuesWithoutNotify(_itemModel.Amount > 0 ? 1 : 0, Mathf.Min(_itemModel.Amount, 500), _itemModel.Amount > 0 ? 1 : 0, 1);

            if (_itemModel.Amount == 0)
            {
                _putButtonCanvasGroup.alpha = 0.5f;
                _putButton.interactable = false;
            }
        }
    }
}
