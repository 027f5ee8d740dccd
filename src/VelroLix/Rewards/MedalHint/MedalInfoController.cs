/*
 * Implements IMedalHintController by passing Show and Hide to the MedalInfoView set in the
 * inspector. Show defaults to read-only. IsHint exposes the inspector flag as read-only.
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
    public class MedalInfoController : ConvergedMonoBehaviour, IMedalHintController
    {
        [SerializeField]
        MedalInfoView _view;
        [SerializeField]
        bool isHint;

        public bool IsHint
        {
            get { return isHint; }
        }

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
