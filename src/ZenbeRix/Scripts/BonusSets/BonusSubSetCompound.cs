/*
 * Shows one sub-set row with its title and a choose button; a click on the button raises
 * OnSubSetClicked with this row. The highlight is drawn by the button image's alpha, which
 * SetActive makes fully opaque or fully transparent. Every new model resets the highlight to
 * transparent.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.Scripts.BonusSets
{
	public class BonusSubSetCompound : MonoBehaviour
	{
		//*************************************************************************************************
		// EVENTS
		//*************************************************************************************************
		public Action<BonusSubSetCompound> OnSubSetClicked;

		//*************************************************************************************************
		// INSPECTOR
		//*************************************************************************************************
		[SerializeField] private Button _chooseButton;

		//***[TITLE]***
		[SerializeField] private TextMeshProUGUI _titleLabel;
		
		//*************************************************************************************************
		// FIELDS
		//*************************************************************************************************
		public BonusSetsXmlStructures.BonusSubSetInfo Model { get; private set; }

		//*************************************************************************************************
		// BEHAVIOURS
		//*************************************************************************************************
		public void Start()
		{
			_chooseButton.onClick.AddListener(OnChooseSubSetButtonClicked);
		}
		
		//*************************************************************************************************
		// PUBLIC FUNCTIONS
		//*************************************************************************************************
		public void UpdateView(BonusSetsXmlStructures.BonusSubSetInfo model)
		{
			// This is a reference check; only a different instance resets the highlight and the
			// title.
			if (Model == model) return;

			Model = model;
			SetActive(false);
			_titleLabel.text = Model.Title;
		}

		/// <summary>
		/// Changes only the image alpha and keeps its RGB; the GameObject's active state is not
		/// touched.
		/// </summary>
		public void SetActive(bool value)
		{
			var color = _chooseButton.image.color;
			color.a = value ? 1 : 0;
			_chooseButton.image.color = color;
		}

		//*************************************************************************************************
		// PRIVATE FUNCTIONS
		//*************************************************************************************************
		private void OnChooseSubSetButtonClicked()
		{
			// Passes itself, so the handler can read Model and call SetActive.
			OnSubSetClicked?.Invoke(this);
		}
	}
}
