/*
 * Fills a stepper form with a title and currency text and sets the stepper's values. It then wires
 * the commit button so that pressing it passes the stepper's current value to the caller's
 * callback.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Prividex.Code.Common.UI;
using com.rensavik.Unity.Converged;

namespace ZenbeRix.Common.Scripts
{
    public class StepperFormCompound : ConvergedMonoBehaviour
    {
        [SerializeField] private TMPro.TextMeshProUGUI title;
        [SerializeField] private TMPro.TextMeshProUGUI currency;
        [SerializeField] private NumericStepper numericStepper;
        [SerializeField] private Button commitButton;
        /// <summary>
        /// Keeps the entry added by the last Show so that the next Show can remove it from the
        /// trigger.
        /// </summary>
        private EventTrigger.Entry commitEntry;

        public void Show(string title, string currency, Action<int> OnCommit)
        {
            this.title.text = title;
            this.currency.text = currency;
            numericStepper.SetValues(decimal.One, 10000, decimal.One, decimal.One);
            // Each Show call reuses the EventTrigger and replaces the earlier commit callback.
            EventTrigger trigger = commitButton.gameObject.GetComponent<EventTrigger>();
            if (trigger == null)
                trigger = commitButton.gameObject.AddComponent<EventTrigger>();
            if (commitEntry != null)
                trigger.triggers.Remove(commitEntry);
            EventTrigger.Entry pointerDown = new EventTrigger.Entry();
            pointerDown.eventID = EventTriggerType.PointerDown;
            // The value is read when the button is pressed, not when Show runs, and the callback
            // fires on pointer down rather than on click.
            pointerDown.callback.AddListener((e) => OnCommit?.Invoke(numericStepper.GetCurrentValue()));
            trigger.triggers.Add(pointerDown);
            commitEntry = pointerDown;
        }
    }
}
