/*
 * Drives the form for posting a new exchange entry. A lot handed in from outside is shown as a
 * pooled item, and the player picks price per piece, quantity, duration and three flags. The form
 * shows the total price and the tax, then posts everything to a server URL. Start and
 * SetAuctionModel may run in either order: the started flag and the null check on auctionModel
 * make the duration dropdown get built once both are present. Each change to price, quantity,
 * duration or highlight reruns UpdateSteppersAndMoney and then UpdateTax, which share currentItem,
 * the dropdown map and auctionModel.
 */
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Abstractions.PlayerData;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Abstractions.UI.MessageDisplay;
using Prividex.Code.Common.EnumsAndConstants.Item;
using Prividex.Code.Common.UI;
using Prividex.Code.Modules.BugReporter.Abstractions;
using Prividex.Code.Modules.Localization.LocalizationService.Abstractions;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Color = UnityEngine.Color;
using Toggle = UnityEngine.UI.Toggle;

namespace Prividex.Code.Modules.UI.AuctionHouse.BirjaNewEntryContent
{
	internal class BirjaNewEntryContent : AuctionModelAbstractReceiver, IBirjaSearchResultsLotClickResponder
	{
		[SerializeField] private Button clearButton;
		[SerializeField] private Button commitButton;
		[SerializeField] private TMPro.TMP_Dropdown durationDropdown;
		[SerializeField] private Transform itemContainer;
		[SerializeField] private TMPro.TextMeshProUGUI itemTitleField;
		[SerializeField] private CoinsMultiStepper pricePerPieceStepper;
		[SerializeField] private NumericStepper quantityStepper;
		[SerializeField] private AbstractGeneralMoneyView totalPriceMoneyView;
		[SerializeField] private Toggle highlightToggle;
		[SerializeField] private Toggle anonymouslyToggle;
		[SerializeField] private Toggle fillOrKillToggle;
		[SerializeField] private TMPro.TextMeshProUGUI entriesLimitField;
		[SerializeField] private AbstractGeneralMoneyView highlightMoneyView;
		[SerializeField] private AbstractGeneralMoneyView taxCoinsMoneyDisplay;
		[SerializeField] private TMPro.TextMeshProUGUI haveCountField;

		/// <summary>
		/// Maps each dropdown option index to its lifetime. ProcessAuctionModel fills it in
		/// ascending order of seconds, so index 0 is the shortest duration and the last index is
		/// the longest.
		/// </summary>
		private Dictionary<int, AuctionLifetimeData> durationDropdownValueToLifetimeData;
		private IItemsFactory itemsFactory;
		private IMessageDisplay messageDisplay;
		private IItem currentItem;
		private IItemContextButtonClickNotifier currentItemContextButtonClickNotifier;
		private IGlobalPreloader blocker;
		private IRawLocalizationDataProvider localization;
		private AuctionInstanceModel auctionModel;
		/// <summary>
		/// Set at the end of Start. Until then SetAuctionModel only stores the model, and Start
		/// builds the dropdown itself.
		/// </summary>
		private bool started;
		private ILocalizationService localizationService;
		/// <summary>
		/// The label's original text with %current% and %maximum% placeholders. It is captured
		/// once, because after the first UpdateEntriesLimit the label no longer holds the
		/// placeholders.
		/// </summary>
		private string entriesLimitFormat;
		/// <summary>
		/// Last tax computed by UpdateTax, sent as expected_tax on commit. It is zero while no item
		/// is loaded.
		/// </summary>
		private int currentTaxPerOneLot;
		private Prividex.Code.Modules.UI.AuctionHouse.UnifiedContent.Lot.AuctionLotModel currentLotModel;
		/// <summary>
		/// Upper bounds for the two steppers. At both maxima the total is 99990000 × 9999, which
		/// still fits in the long used for the total.
		/// </summary>
		private const long maxPricePerPiece = 99990000;
		private const long maxQuantity = 9999;

		private void Awake()
		{
			MainConvergenceShortcut.MainConvergence.Register(this);
		}

		private void OnDestroy()
		{
			MainConvergenceShortcut.MainConvergence.Unregister(this);
		}

		private void Start()
		{
			localization = MainConvergenceShortcut.MainConvergence.Ask<IRawLocalizationDataProvider>();
			localizationService = MainConvergenceShortcut.MainConvergence.Ask<ILocalizationService>();
			durationDropdownValueToLifetimeData = new Dictionary<int, AuctionLifetimeData>();
			itemsFactory = MainConvergenceShortcut.MainConvergence.Ask<IItemsFactory>();
			messageDisplay = MainConvergenceShortcut.MainConvergence.Ask<IMessageDisplay>();

			clearButton.onClick.AddListener(Clear);
			commitButton.onClick.AddListener(Commit);
			durationDropdown.onValueChanged.AddListener(value => UpdateTax());
			highlightToggle.onValueChanged.AddListener(value => UpdateTax());
			blocker = MainConvergenceShortcut.MainConvergence.Ask<IGlobalPreloader>();
			entriesLimitFormat = entriesLimitField.text;

			pricePerPieceStepper.OnValueChange += value =>
			{
				UpdateSteppersAndMoney();
				UpdateTax();
			};
			quantityStepper.OnValueChange += value =>
			{
				UpdateSteppersAndMoney();
				UpdateTax();
			};

			// Runs before any model is processed, so the map is empty here. UpdateTax does no
			// dictionary lookup in this call, because currentItem is null.
			Clear();

			started = true;
			// Covers a model that arrived through SetAuctionModel before Start ran.
			if (auctionModel != null)
			{
				ProcessAuctionModel();
			}

			UpdateSteppersAndMoney();
			UpdateTax();
		}

		/// <summary>
		/// Sets the minimum price to BirjaMinimumPriceBase + BirjaMinimumPricePercent × item cost.
		/// For example, 10 + 0.05 × 1000 gives 60, with the cast to long dropping any fraction.
		/// With no item the minimum is 0. The bounds are set without notify because OnValueChange
		/// calls back into this method.
		/// </summary>
		private void UpdateSteppersAndMoney()
		{
			decimal priceMin = 0;
			if (currentItem != null)
			{
				long itemCost = currentItem.Model.CostCoins;
				priceMin = auctionModel.BirjaMinimumPriceBase + auctionModel.BirjaMinimumPricePercent * itemCost;
			}

			long pricePerPiece = pricePerPieceStepper.GetCurrentValue();

			pricePerPieceStepper.SetValuesWithoutNotify(
				(long)priceMin,
				maxPricePerPiece,
				pricePerPiece);

			// Read again because setting new bounds may have moved the held value. The total must
			// use the value the stepper actually keeps.
			pricePerPiece = pricePerPieceStepper.GetCurrentValue();
			int quantity = quantityStepper.GetCurrentValue();

			long totalPrice = pricePerPiece * quantity;

			totalPriceMoneyView.UpdateFromValues(totalPrice, 0, 0, 0);
		}

		/// <summary>
		/// Unsubscribes from the previous model's quantity event first, so a replaced model no
		/// longer updates the label.
		/// </summary>
		internal override void SetAuctionModel(AuctionInstanceModel model)
		{
			if (auctionModel != null)
			{
				UnsubscribeFromAuctionModel();
			}
			auctionModel = model;
			if (started)
			{
				ProcessAuctionModel();
				UpdateSteppersAndMoney();
				UpdateTax();
			}
		}

		/// <summary>
		/// Rebuilds the duration options from a sorted copy of Lifetimes. Each label joins the
		/// non-zero days, hours and minutes with localized words and a trailing space. For example,
		/// 90000 seconds gives one day and one hour. A lifetime under a minute gives an empty
		/// label. Callers must first make sure auctionModel is non-null.
		/// </summary>
		private void ProcessAuctionModel()
		{
			durationDropdown.ClearOptions();
			durationDropdownValueToLifetimeData.Clear();
			SubscribeToAuctionModel();
			UpdateEntriesLimit();
			int counter = 0;
			List<AuctionLifetimeData> sorted = auctionModel.Lifetimes.ToList();
			sorted.Sort((a, b) => a.Seconds < b.Seconds ? -1 : a.Seconds > b.Seconds ? 1 : 0);
			foreach (AuctionLifetimeData lifetimeData in sorted)
			{
				TimeSpan span = TimeSpan.FromSeconds(lifetimeData.Seconds);
				string option = "";

				if (span.Days > 0)
				{
					option += $"{span.Days} {localizationService.LocalizeNumeralsDeclension(span.Days, "timeEndings.DaysDeclension")} ";
				}

				if (span.Hours > 0)
				{
					option += $"{span.Hours} {localizationService.LocalizeNumeralsDeclension(span.Hours, "timeEndings.HoursDeclension")} ";
				}

				if (span.Minutes > 0)
				{
					option += $"{span.Minutes} {localizationService.LocalizeNumeralsDeclension(span.Minutes, "timeEndings.MinutesDeclension")} ";
				}

				durationDropdown.options.Add(new TMPro.TMP_Dropdown.OptionData(
					$"{option}"));

				durationDropdownValueToLifetimeData.Add(counter, lifetimeData);

				counter++;
			}

			// Selects the longest duration. Clear does the same.
			durationDropdown.value = durationDropdownValueToLifetimeData.Count - 1;

			highlightMoneyView.UpdateFromValues((long)auctionModel.BirjaNewEntryHightlightPrice, 0, 0, 0);
		}

		private void SubscribeToAuctionModel()
		{
			auctionModel.OnBirjaEntriesCurrentQuantityChange += UpdateEntriesLimit;
		}

		private void UnsubscribeFromAuctionModel()
		{
			auctionModel.OnBirjaEntriesCurrentQuantityChange -= UpdateEntriesLimit;
		}

		private void UpdateEntriesLimit()
		{
			entriesLimitField.text = entriesLimitFormat.Replace("%current%", auctionModel.BirjaEntriesCurrentQuantity.ToString()).Replace("%maximum%", auctionModel.BirjaEntriesMaximumQuantity.ToString());
		}

		public void RespondToLotItemContextButtonClick(Prividex.Code.Modules.UI.AuctionHouse.UnifiedContent.Lot.AuctionLotModel lotModel)
		{
			Clear();
			SetCurrentLot(lotModel);
			UpdateSteppersAndMoney();
			UpdateTax();
		}

		/// <summary>
		/// Returns the item to the pool and resets quantity to 1 within 1 to 9999. It sets the
		/// price to 0, which the following UpdateSteppersAndMoney raises to the minimum when an
		/// item is loaded.
		/// </summary>
		private void Clear()
		{
			RemoveCurrentItem();
			quantityStepper.SetValuesWithoutNotify(1, maxQuantity, 1, 1);
			pricePerPieceStepper.SetValuesWithoutNotify(0, maxPricePerPiece, 0);
			durationDropdown.value = durationDropdownValueToLifetimeData.Count - 1;
			UpdateSteppersAndMoney();
			UpdateTax();
		}

		/// <summary>
		/// Expects the previous item to have been removed already, as
		/// RespondToLotItemContextButtonClick does through Clear. Clicking the shown item's context
		/// button clears the form, and loading a lot is what enables the commit button.
		/// </summary>
		private void SetCurrentLot(Prividex.Code.Modules.UI.AuctionHouse.UnifiedContent.Lot.AuctionLotModel lotModel)
		{
			currentLotModel = lotModel;
			IItemModel model = lotModel.Item;
			currentItem = itemsFactory.ProduceRegularItemFromPool(model, itemContainer.transform);
			currentItem.Model.AddTag(ItemTags.WrappedForAuction);
			currentItemContextButtonClickNotifier = currentItem.ContextButtonClickNotifier;
			currentItemContextButtonClickNotifier.OnItemContextButtonClick += HandleCurrentItemContextButtonClick;
			UpdateLotRelatedTexts();
			commitButton.interactable = true;
		}

		private void UpdateLotRelatedTexts()
		{
			itemTitleField.text = currentItem?.Model.Title;
			itemTitleField.color = currentItem?.Model.Color ?? Color.clear;
			// The have-count label may be absent. Unity's object test skips it then.
			if (haveCountField)
			{
				haveCountField.text = currentLotModel == null
					? null
					: localization.GetLocalizedString("Auction.BurseHaveItemsCount").Replace("%VALUE%", currentLotModel.HaveSuchItemsCount.ToString());
			}
		}

		private void HandleCurrentItemContextButtonClick(IItem item)
		{
			Clear();
		}

		/// <summary>
		/// Unsubscribes before returning the item to the pool, so a reused pooled item cannot clear
		/// this form. It also disables commit and blanks the texts.
		/// </summary>
		private void RemoveCurrentItem()
		{
			if (currentItemContextButtonClickNotifier != null)
			{
				currentItemContextButtonClickNotifier.OnItemContextButtonClick -= HandleCurrentItemContextButtonClick;
				currentItemContextButtonClickNotifier = null;
			}
			if (currentItem != null)
			{
				itemsFactory.ReturnItemToPool(currentItem);
				currentItem = null;
			}
			currentLotModel = null;
			commitButton.interactable = false;
			UpdateLotRelatedTexts();
		}

		/// <summary>
		/// Tax = TaxBase + TaxPercent × durability price × quantity, plus the highlight price if
		/// toggled, rounded up. The durability price is DurabilityCostFactor × CostCoins,
		/// truncated. For example, base 5, percent 0.02, factor 0.5 and cost 1000 give a durability
		/// price of 500. With quantity 3 that is 5 + 30 = 35, and the highlight adds 20 more to
		/// give 55.
		/// </summary>
		private void UpdateTax()
		{
			currentTaxPerOneLot = 0;
			if (currentItem != null)
			{
				// Requires the dropdown to have been built from a model, otherwise the key is
				// missing.
				AuctionLifetimeData lifetimeData = durationDropdownValueToLifetimeData[durationDropdown.value];
				long itemDurabilityPrice = (long)(currentItem.Model.DurabilityCostFactor *currentItem.Model.CostCoins);
				int expectedQuantityInAuction = quantityStepper.GetCurrentValue();

				decimal finalTax = lifetimeData.TaxBase + lifetimeData.TaxPercent * itemDurabilityPrice * expectedQuantityInAuction + (highlightToggle.isOn ? auctionModel.BirjaNewEntryHightlightPrice : 0);

				int finalTaxRounded = (int)Math.Ceiling(finalTax);

				currentTaxPerOneLot = finalTaxRounded;
			}
			else
			{
				currentTaxPerOneLot = 0;
			}

			taxCoinsMoneyDisplay.UpdateFromValues(currentTaxPerOneLot, 0, 0, 0);
		}

		/// <summary>
		/// Does nothing without an item. LoadBegin is matched by LoadEnd in both callbacks. The
		/// flags are sent as 0 or 1 through Convert.ToByte.
		/// </summary>
		private void Commit()
		{
			if (currentItem == null)
			{
				return;
			}
			blocker.LoadBegin();
			string url = MainConvergenceShortcut.MainConvergence.Ask<AuctionInstancePathsProvider>().BirjaAddNewEntryUrl;
			Dictionary<string, string> parameters = new Dictionary<string, string>
			{
				{ "price", pricePerPieceStepper.GetCurrentValue().ToString() },
				{ "item_id", currentItem.Model.ArticuleId.ToString() },
				{ "lot_cnt", quantityStepper.CurrentValue.ToString(CultureInfo.InvariantCulture) },
				{ "lot_lifetime", durationDropdownValueToLifetimeData[durationDropdown.value].Seconds.ToString() },
				{ "expected_tax", currentTaxPerOneLot.ToString() },
				{ "highlight", Convert.ToByte(highlightToggle.isOn).ToString() },
				{ "anonymous", Convert.ToByte(anonymouslyToggle.isOn).ToString() },
				{ "full_sell", Convert.ToByte(fillOrKillToggle.isOn).ToString() },
			};
			MainConvergenceShortcut.MainConvergence.Ask<IXmlLoader>().FetchAsync(url, parameters,
				xDocument =>
				{
					blocker.LoadEnd();
					// Null when the document, the root element or the error attribute is missing.
					string error = xDocument?.Element("root")?.Attribute("error")?.Value;
					// "0" means success. The form is cleared, the local entry count is raised and
					// the player model is refreshed.
					if (error == "0")
					{
						Clear();
						auctionModel.BirjaEntriesCurrentQuantity++;
						messageDisplay.ShowMessage(localization.GetLocalizedString("Auction.BurseNewEntryComplete"));

						MainConvergenceShortcut.MainConvergence.Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();
					}
					else if (error != null)
					{
						messageDisplay.ShowMessage(error);
					}
					else
					{
						Clear();
						MainConvergenceShortcut.MainConvergence.Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();
						MainConvergenceShortcut.MainConvergence.AskAll<IInventoryReloadResponder>().ForEach(responder => responder.Reload());
						MainConvergenceShortcut.MainConvergence.Ask<IBugReporter>().SendSilentBugReport(
							"Error is null.",
							"Error is null. Not fatal.",
							true);
					}
				},
				error =>
				{
					messageDisplay.ShowMessage(localization.GetLocalizedString("common.ConnectionError"));
					blocker.LoadEnd();
				},
				false);
		}
	}
}
