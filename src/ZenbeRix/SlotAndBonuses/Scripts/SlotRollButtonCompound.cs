/*
 * Sets up a clickable roll button from a Button data record. The label is always set, but the hint
 * text, the price and the price group change only when Price is above zero. Start fetches
 * localizations and then draws any Data set earlier. Each redraw puts back a single click handler
 * that passes the current data to OnClick.
 */
using System;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Abstractions.UI.Hints;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.SlotAndBonuses.Scripts
{
	public class SlotRollButtonCompound : ConvergedMonoBehaviour
	{
		[SerializeField] private TextMeshProUGUI label;
		[SerializeField] private TextMeshProUGUI rollValue;
		[SerializeField] private GameObject rollGroup;
		private SlotsAndBonusesXmlStructures.Button data;
		private IRawLocalizationDataProvider localizations;
		internal SlotsAndBonusesXmlStructures.Button Data
		{
			get => data;
			set
			{
				data = value;
				if (isStarted) UpdateView();
			}
		}
		internal Action<SlotsAndBonusesXmlStructures.Button> OnClick;
		private bool isStarted;
		private void Start()
		{
			localizations = Convergence.Ask<IRawLocalizationDataProvider>();
			isStarted = true;
			if (Data != null) UpdateView();
		}

		private void UpdateView()
		{
			label.text = data.Text;
			if (data.Price > 0)
			{
				label.alignment = TextAlignmentOptions.Left;
				// Puts Mult in place of %VALUE% in the localized multiplier text; the hint
				// component must be on this same object.
				gameObject.GetComponent<ISimpleHintInvoker>().GetModel().Text = localizations.GetLocalizedString("Slots.multiplier").Replace("%VALUE%", data.Mult.ToString());
				// The shown value is Price divided by 100.
				rollValue.text = (data.Price / 100).ToString();
				rollGroup.SetActive(true);
			}
			// Clearing first keeps repeated redraws from stacking handlers, so one click calls
			// OnClick once.
			gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
			gameObject.GetComponent<Button>().onClick.AddListener(() =>
			{
				// Reads the data field when clicked, so the latest assigned Data is passed.
				OnClick?.Invoke(data);
			});
		}
	}
}
