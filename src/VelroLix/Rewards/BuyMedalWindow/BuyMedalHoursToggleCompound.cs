/*
 * Shows one selectable hour amount as a toggle: Initialize labels it with the limit and a
 * localized short hour suffix, and sends every toggle change to the caller's callback along with
 * this instance and its TimeLimit. SetToggleTo lets the owner set the state from code.
 */
using System;
using Prividex.Code.Common.Interfaces;
using com.rensavik.Unity.Converged;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix.Rewards.BuyMedalWindow
{
    /// <summary>
    /// тоггл добавленных часов
    /// </summary>
    public class BuyMedalHoursToggleCompound : ConvergedMonoBehaviour
    {
        //Inspector Values
        [SerializeField]
        TextMeshProUGUI _text;
        [SerializeField]
        Toggle _toggle;

        internal void Initialize(TimeLimit timeLimit, Action<BuyMedalHoursToggleCompound, TimeLimit, bool> onTimeToggle)
        {
            Awake();
            // Old listeners are removed first so that calling Initialize again does not fire the
            // callbacks of earlier setups.
            _toggle.onValueChanged.RemoveAllListeners();
            _toggle.onValueChanged.AddListener((bool value) => { onTimeToggle?.Invoke(this, timeLimit, value); });
            _text.text = string.Format("{0} {1}", timeLimit.Limit, Convergence.Ask<IRawLocalizationDataProvider>().GetLocalizedString("formManager.hour_short"));
        }

        internal void SetToggleTo(bool value)
        {
            // In Unity, setting isOn to a different value raises onValueChanged, so this also runs
            // the callback passed to Initialize.
            _toggle.isOn = value;
        }
    }
}
