/*
 * Sets up a numeric-entry form and passes the chosen number to a caller's callback. Start
 * localizes fixed labels, configures the stepper and subscribes to commit clicks. Show sets the
 * title and currency and stores the callback, which each commit click invokes.
 */
using System;
using static ZenbeRix.Common.Universal.Shortcuts;
using UnityEngine;

namespace ZenbeRix.StepperForm.Scripts
{
    public class StepperFormController : MonoBehaviour, IStepperForm
    {
        [SerializeField] private StepperFormBindings _bindings;
        
        private Action<int> _onCommit;

        private void Start()
        {
            _bindings.NumericStepperAllButtonLabel.text = Localization.GetLocalizedString("buttons.all");
            
            _bindings.NumericStepper.SetValues(1m, 10000m, 1m, 1m);
            
            _bindings.CommitButtonLabel.text = Localization.GetLocalizedString("buttons.follow");
            _bindings.CloseButtonLabel.text = Localization.GetLocalizedString("buttons.close");
            
            // Subscribed once in Start; adding it again would fire the callback twice per click.
            _bindings.CommitButton.onClick.AddListener(OnCommitButtonClicked);
        }

        public void Show(string title, string currency, Action<int> onCommit)
        {
            _bindings.Title.text = title;
            _bindings.Currency.text = currency;
            
            // Each Show replaces the previous callback, and a click before any Show does nothing
            // because of the null-conditional invoke.
            _onCommit = onCommit;
        }

        private void OnCommitButtonClicked()
        {
            _onCommit?.Invoke(_bindings.NumericStepper.GetCurrentValue());
        }
    }
}
