/*
 * Draws one day of a daily bonus calendar. It compares the day's Num with CurrentDayNum to pick
 * the label, the background and the checkmark, then shows either a regular item taken from the
 * factory's pool or a currency prize. Start fetches the localization and item factory services. It
 * draws any Data set earlier, and after that each new Data assignment redraws at once. The pooled
 * item is kept in item until the next redraw or OnDestroy returns it.
 */
using System.Collections.Generic;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.SlotAndBonuses.Scripts
{
	public class SlotDailyBonusItemCompound : ConvergedMonoBehaviour
	{
		[SerializeField] private TextMeshProUGUI dayNumText;
		[SerializeField] private Image bgImg;
		[SerializeField] private Image checkmarkImg;
		[SerializeField] private GameObject prizeGroup;
		[SerializeField] private GameObject noItemGroup;
		[SerializeField] private Image prizeImg;
		[SerializeField] private GameObject moneyItem;
		[SerializeField] private TextMeshProUGUI moneyItemValueText;
		/// <summary>
		/// Indexed by day state in UpdateView: 0 for past days, 1 for today, 2 for later days, so
		/// at least three sprites are needed.
		/// </summary>
		[SerializeField] private List<Sprite> bgSprites = new List<Sprite>();
		/// <summary>
		/// Indexed by MoneyType minus one, so MoneyType "3" uses prizeSprites[2].
		/// </summary>
		[SerializeField] private List<Sprite> prizeSprites = new List<Sprite>();
		private IRawLocalizationDataProvider localizations;
		private IItemsFactory itemsFactory;
		private SlotsAndBonusesXmlStructures.Day data;
		public SlotsAndBonusesXmlStructures.Day Data
		{
			get => data;
			set
			{
				data = value;
				if (isStarted) UpdateView();
			}
		}
		/// <summary>
		/// Setting this doesn't redraw, so set it before Data, or before Start, for the past, today
		/// or later choice to use it.
		/// </summary>
		public int CurrentDayNum { get; set; }
		private bool isStarted = false;
		/// <summary>
		/// Pooled item parented under prizeGroup; null until a day with an empty MoneyType is
		/// drawn.
		/// </summary>
		private IItem item;

		private void Start()
		{
			localizations = Convergence.Ask<IRawLocalizationDataProvider>();
			itemsFactory = Convergence.Ask<IItemsFactory>();
			// UpdateView uses localizations and itemsFactory, so it can only run once they are
			// fetched above.
			if (Data != null) UpdateView();
			isStarted = true;
		}

		private void UpdateView()
		{
			// With CurrentDayNum 3, day 2 shows its number plus the localized day word on
			// bgSprites[0], day 3 shows the localized today text on bgSprites[1], and day 5 shows
			// "5" plus the day word on bgSprites[2] and hides the checkmark.
			if (data.Num < CurrentDayNum)
			{
				dayNumText.text = data.Num + " " + localizations.GetLocalizedString("Slots.day");
				bgImg.sprite = bgSprites[0];
			}
			else if (data.Num == CurrentDayNum)
			{
				dayNumText.text = localizations.GetLocalizedString("Slots.today");
				bgImg.sprite = bgSprites[1];
			}
			else if (data.Num > CurrentDayNum)
			{
				dayNumText.text = data.Num + " " + localizations.GetLocalizedString("Slots.day");
				bgImg.sprite = bgSprites[2];
				checkmarkImg.gameObject.SetActive(false);
			}

			// Sizes the image to the chosen sprite, since the three backgrounds can differ in
			// size.
			bgImg.SetNativeSize();
			bgImg.gameObject.SetActive(true);

			// An empty or null MoneyType means a regular item from the factory; any other value is
			// a numeric currency code.
			if (string.IsNullOrEmpty(data.MoneyType))
			{
				// Each call takes a new item from the pool; the one taken earlier is returned
				// first, and the last one in OnDestroy.
				if (item != null)
					itemsFactory.ReturnItemToPool(item);
				item = itemsFactory.ProduceRegularItemFromPool(data.Item, prizeGroup.transform);
				item.Model.Amount = System.Convert.ToInt32(data.Amount);
			}
			else
			{
				prizeImg.sprite = prizeSprites[System.Convert.ToInt32(data.MoneyType) - 1];

				noItemGroup.SetActive(true);
				switch (data.MoneyType)
				{
					case "1":
						moneyItem.GetComponent<Common.Scripts.MoneyItemCompound>().Set(MoneyItem.Scripts.MoneyType.Gold, data.Amount);
						break;
					case "2":
						moneyItem.GetComponent<Common.Scripts.MoneyItemCompound>().Set(MoneyItem.Scripts.MoneyType.Silver, data.Amount);
						break;
					case "3":
						moneyItem.GetComponent<Common.Scripts.MoneyItemCompound>().Set(MoneyItem.Scripts.MoneyType.Bronze, data.Amount);
						break;
					case "4":
						moneyItem.GetComponent<Common.Scripts.MoneyItemCompound>().Set(MoneyItem.Scripts.MoneyType.Alien, data.Amount);
						break;
					case "5":
						moneyItem.GetComponent<Common.Scripts.MoneyItemCompound>().Set(MoneyItem.Scripts.MoneyType.Alien, data.Amount);
						break;
				}

				// Only later days recolor the value text.
				if (data.Num > CurrentDayNum)
				{
					moneyItemValueText.color = new Color32(232, 189, 114, 255);
				}
			}
		}

		protected override void OnDestroy()
		{
			if (item != null)
				itemsFactory.ReturnItemToPool(item);
			base.OnDestroy();
		}
	}
}
