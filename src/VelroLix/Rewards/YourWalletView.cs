/*
 * Shows the user's crystals and arts, refreshes them whenever the model reports a change, and
 * sizes each text rect to its preferred width before the horizontal layout places them. While the
 * object is hidden nothing is drawn; OnEnable redraws once a model has been set.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix.Rewards {
	public class YourWalletView : MonoBehaviour {

		[SerializeField] private SimpleHorizontalLayoutView _simpleHorizontalLayoutController;

		[SerializeField] private TextMeshProUGUI _crystalsText;
		[SerializeField] private TextMeshProUGUI _coinsText;
		[SerializeField] private RectTransform _crystalsRectTransform;
		[SerializeField] private RectTransform _coinsRectTransform;

		RewardsModel _model;

		public void SetModel(RewardsModel model)
		{
			if (_model != null)
			{
				_model.OnCystalsChanged -= onCystalsChanged;
				_model.OnArtsChanged -= onArtsChanged;
			}

			_model = model;

			updateValues();

			model.OnCystalsChanged += onCystalsChanged;
			model.OnArtsChanged += onArtsChanged;
		}

		/// <summary>
		/// Set by the first updateValues call, which only follows SetModel, so OnEnable never
		/// redraws without a model.
		/// </summary>
		bool isTriedToSet = false;
		public void OnEnable()
		{
			if (isTriedToSet)
			{
				updateValues();
			}
		}

		private void onCystalsChanged(float value)
		{
			updateValues();
		}

		private void onArtsChanged(int value)
		{
			updateValues();
		}

		private void updateValues()
		{
			isTriedToSet = true;
			// Hidden, the layout finds none of its parts: OnEnable lays them out once shown.
			if (!gameObject.activeInHierarchy)
				return;

			_simpleHorizontalLayoutController.CheckInitialState();

			// Crystals are shown in hundredths: 1234 becomes "12.34", while 500 has no remainder
			// and is printed as 5.
			setMedalPriceUI(_model.Crystals % 100 != 0 ? $"{Mathf.FloorToInt(_model.Crystals / 100f)}.{Mathf.RoundToInt(_model.Crystals % 100):00}" : (_model.Crystals / 100f).ToString(), _crystalsText, _crystalsRectTransform);
			setMedalPriceUI(_model.Arts.ToString(), _coinsText, _coinsRectTransform);

			_simpleHorizontalLayoutController.SetEverythingOnPlace();
		}
		
		private void setMedalPriceUI(string price, TextMeshProUGUI tmText, RectTransform rectTransform)
		{
			if(!this.gameObject.activeSelf || !this.gameObject.activeInHierarchy)
				return;
			
			var str = price;
			var size = tmText.GetPreferredValues(str);
			tmText.text = str;
			// The width is rounded up so the measured text is not clipped.
			rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathf.CeilToInt(size.x));
		}
	
	}

}
