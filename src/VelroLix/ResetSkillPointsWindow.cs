/*
 * Confirmation window for redistributing skill points. Initialize stores the cost and callbacks,
 * sets localized texts and rewires both buttons. The cost is exposed as an observable through the
 * money-row interface, so a bound price display updates when Initialize changes it.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Prividex.Scripts.Extensions;

namespace VelroLix
{
    public class ResetSkillPointsWindow : MonoBehaviour, IMoneyRowModel
    {
        [SerializeField]
        private Button _yesButton;
        [SerializeField]
        private Button _noButton;
        [SerializeField]
        private TextMeshProUGUI _questionText;
        [SerializeField]
        private TextMeshProUGUI _priceText;
        [SerializeField]
        private ConvergenceConnectorValue _convergence;
        /// <summary>
        /// Emits the current cost to new subscribers and every later change.
        /// </summary>
        private IntReactiveProperty _cost = new IntReactiveProperty();

        private Action _onYesCallback;
        private Action _onNoCallback;

        public IObservable<int> GetMoneyObservable() => _cost;

        public void Initialize(int cost, Action onYesCallback, Action onNoCallback)
        {
            _cost.Value = cost;
            _onYesCallback = onYesCallback;
            _onNoCallback = onNoCallback;

            _questionText.text = _convergence.GetLocalizedString("spell_tree.askRedistribution");
            _priceText.text = _convergence.GetLocalizedString("spell_tree.price");

            // Removing old listeners first keeps repeated Initialize calls from stacking handlers,
            // so each click runs only the latest callback.
            _yesButton.onClick.RemoveAllListeners();
            _yesButton.onClick.AddListener(onYes);

            _noButton.onClick.RemoveAllListeners();
            _noButton.onClick.AddListener(onNo);
        }

        /// <summary>
        /// A null callback makes its button do nothing.
        /// </summary>
        private void onYes() => _onYesCallback?.Invoke();
        private void onNo() => _onNoCallback?.Invoke();
    }
}
