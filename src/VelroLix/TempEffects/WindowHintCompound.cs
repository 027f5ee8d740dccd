/*
 * Fills a hint window with a title, a markup-parsed body and a time, and shows a localized delete
 * button when the effect can be deleted. Pressing that button raises OnButtonDeleteClick.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using System;
using TMPro;
using VelroLix.Markup;
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix.TempEffects
{
	public class WindowHintCompound : ConvergedMonoBehaviour
	{
		public Action OnButtonDeleteClick;

		[SerializeField] private TextMeshProUGUI _titleText;
		[SerializeField] private TextMeshProUGUI _bodyText;
		[SerializeField] private TextMeshProUGUI _timeText;
		[SerializeField] private Button _deleteEffectButton;
		[SerializeField] private TextMeshProUGUI _deleteEffectButtonLabel;

		IRawLocalizationDataProvider localizations;

		protected override void Awake()
		{
			base.Awake();
			// The provider is fetched once here, before UpdateView needs it for the button label.
			localizations = Convergence.Ask<IRawLocalizationDataProvider>();
		}

		public void UpdateView(string title, string body, string time, bool canBeDeleted)
		{
			Run();
			body = MarkupTextParser.ParseMessage(body, false, null, null);
			_titleText.text = title;
			_timeText.text = time;
			_bodyText.text = body;

			_deleteEffectButton.gameObject.SetActive(canBeDeleted);
			_deleteEffectButtonLabel.text = localizations.GetLocalizedString("buttons.delete");

			// Each call attaches the handler once more, and Hide detaches it.
			_deleteEffectButton.onClick.AddListener(ButtonDeleteClickHandler);
		}

		/// <summary>
		/// Changes only the time label, leaving the title, the body and the button listener
		/// untouched.
		/// </summary>
		public void UpdateTime(string time)
		{
			_timeText.text = time;
		}

		public void Hide()
		{
			_deleteEffectButton.onClick.RemoveListener(ButtonDeleteClickHandler);
		}

		private void ButtonDeleteClickHandler()
		{
			OnButtonDeleteClick?.Invoke();
		}
	}
}
