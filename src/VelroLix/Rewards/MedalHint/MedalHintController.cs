/*
 * Implements IMedalHintController by passing Show and Hide to the MedalHintView set in the
 * inspector. Show defaults to read-only, which the layout views use to leave out the purchase
 * parts.
 */
using Prividex.Code.Common.Interfaces.GameModel;
using com.rensavik.Unity.Converged;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Prividex.Code.Common;
using Prividex.Code.Common.Interfaces;
using RestSharp.Contrib;
using VelroLix.Markup;
using VelroLix.Rewards.MedalHint.Interfaces;

namespace VelroLix.Rewards.MedalHint
{
    public class MedalHintController : ConvergedMonoBehaviour, IMedalHintController
    {
        [SerializeField]
        MedalHintView _view;

        public void Show(Medal medal, bool readOnly = true)
        {
            _view.Show(medal, readOnly);
        }

        public void Hide()
        {
            _view.Hide();
        }
    }
}
