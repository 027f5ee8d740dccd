using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Prividex.Code.Common.UI;
using com.rensavik.Unity.Converged;

namespace ZenbeRix.Common.Scripts
{
    /// <summary>
    /// Form that asks for an integer between 1 and 10000 in steps of 1.
    /// </summary>
    public class StepperFormCompound : ConvergedMonoBehaviour
    {
        [SerializeField] private TMPro.TextMeshProUGUI title;
        [SerializeField] private TMPro.TextMeshProUGUI currency;
        [SerializeField] private NumericStepper numericStepper;
        [SerializeField] private Button commitButton;

        public void Show(string title, string currency, Action<int> OnCommit)
        {
            this.title.text = title;
            this.currency.text = currency;
            numericStepper.SetValues(decimal.One, 10000, decimal.One, decimal.One);
            // Each Show call adds a new EventTrigger, so earlier commit callbacks keep firing too.
            EventTrigger trigger = commitButton.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry pointerDown = new EventTrigger.Entry();
            pointerDown.eventID = EventTriggerType.PointerDown;
            // Commits on pointer down, not on click.
            pointerDown.callback.AddListener((e) => OnCommit?.Invoke(numericStepper.GetCurrentValue()));
            trigger.triggers.Add(pointerDown);
        }
    }
}
