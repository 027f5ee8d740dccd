/*
 * Drives a quantity-confirmation window that takes its widgets from ItemCountWindowBindings. A
 * caller calls Set with a title and handlers, may call SetDescription, then calls SetItem with a
 * model. SetItem keeps the model and a clone whose Amount follows the numeric stepper. Yes passes
 * both models to the accept handler and closes the window. No, or a close that does not come from
 * either button, runs the cancel handler instead.
 */
using System;
using static ZenbeRix.Common.Universal.Shortcuts;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.UI;
using UnityEngine;

namespace ZenbeRix.ItemCount.Scripts
{
    public class ItemCountWindowController : MonoBehaviour, IItemCountWindow, IUiCloseHandler
    {
        [SerializeField] private ItemCountWindowBindings _bindings;

        private IItemModel _originalModel;
        private IItemModel _copyModel;
        private Action<IItemModel, IItemModel> _acceptHandler;
        private Action _cancelHandler;
        /// <summary>
        /// Either button sets this before closing, so that if HandleUiClose runs afterwards it does
        /// not call the cancel handler a second time.
        /// </summary>
        private bool _isClosingByButton;

        private void Awake()
        {
            // The description and stepper start hidden and appear only when SetDescription or
            // SetItem shows them.
            _bindings.DescriptionTextField.gameObject.SetActive(false);
            _bindings.NumericStepper.gameObject.SetActive(false);
        }

        private void Start()
        {
            _bindings.YesButtonLabel.text = Localization.GetLocalizedString("buttons.follow");
            _bindings.NoButtonLabel.text = Localization.GetLocalizedString("buttons.close");

            _bindings.YesButton.onClick.AddListener(OnYesButtonClicked);
            _bindings.NoButton.onClick.AddListener(OnNoButtonClicked);
            // SetItem fills the stepper with SetValuesWithoutNotify, so this handler runs only for
            // later changes to the stepper.
            _bindings.NumericStepper.OnValueChange += OnNumericStepperValueChanged;
        }

        public void Set(
            string titleLabel, 
            Action<IItemModel, IItemModel> acceptHandler,
            Action cancelHandler = null)
        {
            _bindings.MessageTextField.text = titleLabel;

            _acceptHandler = acceptHandler;
            _cancelHandler = cancelHandler;
        }

        public void SetDescription(string text)
        {
            _bindings.DescriptionTextField.text = text;
            _bindings.DescriptionTextField.gameObject.SetActive(true);
        }

        public void SetItem(
            IItemModel model, 
            bool overrideStepper = false, 
            int min = -1, 
            int max = -1, 
            int current = -1)
        {
            // If the model is not fully loaded, the same call is repeated with the same arguments
            // once OnFullDataSet fires.
            if (!model.IsFullDataSet)
            {
                model.OnFullDataSet += () =>
                    SetItem(model, overrideStepper, min, max, current);

                return;
            }

            _originalModel = model;
            _copyModel = _originalModel.CloneUnmodified();

            // A clone of a zero-amount model keeps whatever amount CloneUnmodified gave it.
            // Otherwise the clone starts at 1, which matches the stepper's default value.
            if (_originalModel.Amount != 0)
                _copyModel.Amount = 1;
            
            _bindings.Item.Model = model;

            // The caller's range is used only when max > 1. For example, min 1, max 5, current 3
            // shows the stepper at 3 and sets the clone's Amount to 3. With max ≤ 1 the range
            // comes from the model below.
            if (overrideStepper && max > 1)
            {
                _bindings.NumericStepper.SetValuesWithoutNotify(min, max, current);
                _bindings.NumericStepper.gameObject.SetActive(true);

                if (_originalModel.Amount != 0)
                    _copyModel.Amount = current;
                
                return;
            }
            
            // For example, Amount 4 gives a stepper from 1 to 4 starting at 1, with the clone at
            // 1. Amount 1 or 0 leaves the stepper hidden.
            if (model.Amount > 1)
            {
                _bindings.NumericStepper.SetValuesWithoutNotify(1, model.Amount, 1);
                _bindings.NumericStepper.gameObject.SetActive(true);
            }
        }

        private void OnYesButtonClicked()
        {
            _isClosingByButton = true;
            _acceptHandler?.Invoke(_originalModel, _copyModel);
            UIManager.CloseUiInstance(gameObject);
        }

        private void OnNoButtonClicked()
        {
            _isClosingByButton = true;
            _cancelHandler?.Invoke();
            UIManager.CloseUiInstance(gameObject);
        }

        /// <summary>
        /// A close that did not come from either button counts as a cancel.
        /// </summary>
        public void HandleUiClose()
        {
            if (_isClosingByButton)
                return;
            
            _cancelHandler?.Invoke();
        }
        
        private void OnNumericStepperValueChanged(int value)
        {
            // If the original amount is zero, stepper changes are ignored, so the clone's amount
            // stays as it was.
            if (_originalModel.Amount != 0)
                _copyModel.Amount = value;
        }
    }
}
