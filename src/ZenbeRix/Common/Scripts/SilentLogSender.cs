/*
 * Sends a silent bug report after the button is clicked count times in a row while Control or
 * Command is held. A click without one of those keys resets the tally, and so does each report.
 * Count must be at least 1 for a report to go out.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Modules.BugReporter.Abstractions;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.Common.Scripts
{
    public class SilentLogSender: ConvergedMonoBehaviour
    {
        [SerializeField] private Button _button = null;
        [SerializeField] private Int32 count;

        private IBugReporter _bugReporter;
        private Int32 clickedCount;

        private void Start()
        {
            _bugReporter = Convergence.Ask<IBugReporter>();
            _button.onClick.AddListener(OnButtonClick);
        }

        private void OnButtonClick()
        {
            if (!(Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftCommand) || Input.GetKey(KeyCode.RightCommand)))
            {
                clickedCount = 0;
                return;
            }

            clickedCount++;
            if (clickedCount == count)
            {
                _bugReporter.SendSilentBugReport("Manual Silent Bug", $"Manual Silent Bug from {gameObject}");
                clickedCount = 0;
            }
        }
    }
}
