/*
 * Shows a tooltip-style hint for an item model, filling label, group and list widgets from the
 * bindings component and moving the panel with the mouse. SetModel is the entry point: it fades
 * out any hint already shown, then either builds the new model at once or, while a fade-out is
 * running, marks it pending so the fade's completion callback builds it. BuildFromModel fills
 * every section and then starts a delayed coroutine that fades the panel in and activates it. The
 * fadingOut and pendingModel flags and the two coroutine handles are shared between these paths,
 * so their order matters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;
using Prividex.Code.Common.Modules.UI.ItemHintWorker;
using Prividex.Code.Common.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Prividex.Code.Modules.UI.ItemWorks.ItemHints
{
	[RequireComponent(typeof(ItemHintBindings))]
	internal class ItemHintView : ConvergedMonoBehaviour
	{
		private const char SpaceChar = ' ';
		private const char ColonChar = ':';

		private ItemHintBindings bindings;

		private IItemModel currentModel;

		/// <summary>
		/// Instances spawned for the current model. They are destroyed and the lists emptied before
		/// each rebuild, so repeated builds don't pile up children.
		/// </summary>
		private List<GameObject> statBars;
		private List<GameObject> sockets;
		private List<GameObject> forbiddenReasons;
		/// <summary>
		/// One cached wait object, reused by every delayed-show coroutine.
		/// </summary>
		private WaitForSeconds delay;
		private IEnumerator delayCoroutine;

		private IEnumerator followMouseCoroutine;
		/// <summary>
		/// fadingOut is true from Clear until its fade tween completes. While it is true, SetModel
		/// defers the build by setting pendingModel.
		/// </summary>
		private bool fadingOut;
		private bool pendingModel;

		/// <summary>
		/// The text fields' authored contents, kept as templates with placeholders such as
		/// %current% or %VALUE%.
		/// </summary>
		private string kitFormat;

		private string durabilityFormat;
		private string buyLimitFormat;
		private string boughtOfLimitFormat;

		/// <summary>
		/// Both are set from outside. Tweener must be assigned before Clear or a delayed show runs.
		/// Localization must be assigned before a model with a positive ExpirySeconds is built.
		/// </summary>
		internal ITweener Tweener { private get; set; }
		internal IRawLocalizationDataProvider Localization { private get; set; }

		protected override void Awake()
		{
			base.Awake();

			delay = new WaitForSeconds(0.25f);

			bindings = GetComponent<ItemHintBindings>();
			bindings.HintGameObject.SetActive(false);

			statBars = new List<GameObject>();
			sockets = new List<GameObject>();
			forbiddenReasons = new List<GameObject>();

			// The templates must be captured here, before any build writes into the fields. Read
			// later, the placeholders would already be replaced and further Replace calls would
			// change nothing.
			kitFormat = bindings.KitTextField.text;

			durabilityFormat = bindings.DurabilityTextField.text;
			buyLimitFormat = bindings.BuyLimitText.text;
			boughtOfLimitFormat = bindings.BoughtOfLimitText.text;
		}

		internal void SetModel(IItemModel newModel)
		{
			// Any earlier model is faded out first, even when newModel is null, so SetModel(null)
			// just hides the hint.
			if (currentModel != null)
			{
				// clear current model on any request
				Clear();
				currentModel = null;
				pendingModel = false;
			}

			if (newModel != null)
			{
				currentModel = newModel;
				// Clear has just set fadingOut, so replacing a shown model always takes the
				// pending path, and the build runs in the fade's completion callback.
				if (fadingOut)
					pendingModel = true;
				else
					BuildFromModel();

				bindings.HintGameObject.transform.SetAsLastSibling();

				// A new follow coroutine is started on every non-null model; the previous one is
				// stopped before it is replaced.
				if (followMouseCoroutine != null)
					StopCoroutine(followMouseCoroutine);
				followMouseCoroutine = FollowMouse();
				StartCoroutine(followMouseCoroutine);
			}
		}

		/// <summary>
		/// Runs once per frame until stopped. The mouse position is divided by the panel's lossy
		/// scale to turn screen pixels into the panel's own units.
		/// </summary>
		private IEnumerator FollowMouse()
		{
			while (true)
			{
				RectTransform rectTransform = bindings.HintGameObject.GetComponent<RectTransform>();

				Vector3 lossyScale = rectTransform.lossyScale;

				Vector3 newPosition = new Vector3(Input.mousePosition.x / lossyScale.x,
				                                  Input.mousePosition.y / lossyScale.y);

				Rect rect = rectTransform.rect;

				// Trace at scale 1 on a 1920-wide screen: mouse x 1800 with width 300 gives
				// overflow.x 180, so x becomes 1620. Mouse y 100 with height 250 gives overflow.y
				// 150, so y becomes 250.
				Vector2Int overflow = new Vector2Int((int)(newPosition.x + rect.width - Screen.width / lossyScale.x),
				                                     (int)-(newPosition.y - rect.height));

				if (overflow.x > 0)
					newPosition.x -= overflow.x;
				if (overflow.y > 0)
					newPosition.y += overflow.y;

				rectTransform.anchoredPosition = newPosition;

				yield return null;
			}
		}

		private void BuildFromModel()
		{
			bindings.TitleTextField.text = HtmlToTextMeshProTagsConverter.Convert(currentModel.Title);
			bindings.TitleTextField.color = currentModel.Color;

			// The item widget gets a shallow clone with Amount 1, so currentModel keeps its real
			// Amount for the quantity line.
			IItemModel itemDescriptionClone = currentModel.CloneCurrentShallow();
			itemDescriptionClone.Amount = 1;
			bindings.ItemGameObject.GetComponent<IItem>().Model = itemDescriptionClone;

			// A gift with a sender nick swaps the trade, race, level and durability row for the
			// gift block.
			if ((currentModel.GiftInfo != null) && !string.IsNullOrEmpty(currentModel.GiftInfo.FromNick))
			{
				bindings.PassingAndRaceAndLevelAndDurabilityGroupRoot.SetActive(false);

				bindings.GiftGroupRoot.SetActive(true);

				// Same race for sender and receiver fills the ally field. Otherwise the nick goes
				// to the enemy field.
				if (currentModel.GiftInfo.FromRace == currentModel.GiftInfo.ToRace)
				{
					bindings.GiftFromEnemyField.gameObject.SetActive(false);
					bindings.GiftFromAllyField.gameObject.SetActive(true);
					bindings.GiftFromAllyField.text = currentModel.GiftInfo.FromNick;
				}
				else
				{
					bindings.GiftFromEnemyField.gameObject.SetActive(true);
					bindings.GiftFromAllyField.gameObject.SetActive(false);
					bindings.GiftFromEnemyField.text = currentModel.GiftInfo.FromNick;
				}

				bindings.GiftMessageField.text = currentModel.GiftInfo.Message;
			}
			else
			{
				bindings.PassingAndRaceAndLevelAndDurabilityGroupRoot.SetActive(true);

				bindings.GiftGroupRoot.SetActive(false);

				bindings.PassingIndicator.SetActive(currentModel.Tradeable);
				bindings.NoPassingIndicator.SetActive(!currentModel.Tradeable);

				bindings.DurabilityGroup.SetActive(currentModel.DurabilityMaximum > 0);
			}

			// Checked through activeSelf, so in the gift branch the durability group keeps
			// whatever state the previous build left it in.
			if (bindings.DurabilityGroup.activeSelf)
				bindings.DurabilityTextField.text = durabilityFormat
				                                   .Replace("%current%", currentModel.DurabilityCurrent.ToString())
				                                   .Replace("%total%", currentModel.DurabilityMaximum.ToString());

			// Only the indicator whose index equals Race is shown. A Race outside the array's
			// range shows none.
			for (int i = 0; i < bindings.RaceIndicators.Length; i++)
				bindings.RaceIndicators[i].SetActive(i == currentModel.Race);

			if (currentModel.Level > 0)
			{
				bindings.ItemLevelTextField.text = currentModel.Level.ToString();
				bindings.ItemLevelTextField.gameObject.SetActive(true);
			}
			else
				bindings.ItemLevelTextField.gameObject.SetActive(false);

			// The money view is shown if any one of the three costs is nonzero.
			if (currentModel.CostCoins != 0 ||
				currentModel.CostPremiums != decimal.Zero ||
				currentModel.CostTeeth != 0)
			{
				bindings.MoneyView.UpdateFromValues(currentModel.CostCoins,
				                                    currentModel.CostPremiums,
				                                    currentModel.CostTeeth);

				bindings.MoneyViewRoot.SetActive(true);
			}
			else
				bindings.MoneyViewRoot.SetActive(false);

			bindings.ItemTypeGroup.SetActive(!string.IsNullOrWhiteSpace(currentModel.ItemType));
			if (bindings.ItemTypeGroup.activeSelf)
				bindings.ItemTypeTextField.text = currentModel.ItemType;

			// The quantity line appears only for stacks of 1000 or more.
			bindings.QuantityGroup.SetActive(currentModel.Amount >= 1000);
			if (bindings.QuantityGroup.activeSelf)
				bindings.QuantityTextField.text = currentModel.Amount.ToString();

			bindings.SlotTypeLineRoot.SetActive(!string.IsNullOrWhiteSpace(currentModel.BaseSlotType));
			if (bindings.SlotTypeLineRoot.activeSelf)
				bindings.SlotTypeTextField.text = currentModel.BaseSlotType;

			bindings.KitTextGroup.SetActive(!string.IsNullOrWhiteSpace(currentModel.KitText));
			if (bindings.KitTextGroup.activeSelf)
				bindings.KitTextField.text = kitFormat.Replace("%1", currentModel.KitText);

			bindings.ExpiryTextGroup.SetActive(currentModel.ExpirySeconds > 0);
			if (bindings.ExpiryTextGroup.activeSelf)
			{
				TimeSpan timeSpan = TimeSpan.FromSeconds(currentModel.ExpirySeconds);
				string expireLocalization = Localization.GetLocalizedString("hint.inv_item_expir");

				StringBuilder sb = new StringBuilder();
				// Under one minute, the finish text replaces the whole countdown. For 90061
				// seconds, Days, Hours and Minutes are each 1, so all three parts are appended.
				if (timeSpan.TotalSeconds < 60)
				{
					sb.Append(Localization.GetLocalizedString("hint.inv_item_expir_finish"));
				}
				else
				{
					if (timeSpan.Days > 0)
					{
						sb.Append(Localization.GetLocalizedString("hint.inv_item_expir_days").Replace("%DAYS%", timeSpan.Days.ToString()));
						sb.Append(SpaceChar);
					}
					// The Total checks hold for any span of a minute or more. For 3600 seconds,
					// Minutes is 0 but TotalMinutes is 60, so a zero-minute part is still
					// appended.
					if (timeSpan.Hours > 0 || timeSpan.TotalHours > 0)
					{
						sb.Append(Localization.GetLocalizedString("hint.inv_item_expir_hours").Replace("%HOURS%", timeSpan.Hours.ToString()));
						sb.Append(SpaceChar);
					}
					if (timeSpan.Minutes > 0 || timeSpan.TotalMinutes > 0)
						sb.Append(Localization.GetLocalizedString("hint.inv_item_expir_minutes").Replace("%MINUTES%", timeSpan.Minutes.ToString()));
				}

				string expireString = expireLocalization.Replace("%EXPIR%", sb.ToString());
				bindings.ExpiryTextField.text = HtmlToTextMeshProTagsConverter.Convert(expireString);
			}

			bindings.PropertiesGroupRoot.SetActive(currentModel.GiftInfo == null && !string.IsNullOrWhiteSpace(currentModel.PropertiesText));
			if (bindings.PropertiesGroupRoot.activeSelf)
				bindings.PropertiesTextField.text = HtmlToTextMeshProTagsConverter.Convert(currentModel.PropertiesText);

			statBars.ForEach(Destroy);
			statBars.Clear();

			bindings.StatsGroup.SetActive(currentModel.StatsList != null);
			if (currentModel.StatsList != null)
			{
				for (int i = 0; i < currentModel.StatsList.Count; i++)
				{
					IItemStatData iItemStatModel = currentModel.StatsList[i];

					GameObject statBarObject = Instantiate(bindings.StatBarPrefab, bindings.StatsContainer.transform);
					ItemHintStatView statBar = statBarObject.GetComponent<ItemHintStatView>();
					// Backgrounds alternate: stats at indices 0, 2 and 4 get one, and the rest
					// don't.
					statBar.SetBackgroundVisibility(i % 2 == 0);
					statBar.SetLabel(iItemStatModel.Title + ':');
					statBar.SetValue(iItemStatModel.Value);
					statBar.SetImprovement(iItemStatModel.ImprovementPicturesListing,
					                       iItemStatModel.ImprovementValue);

					statBars.Add(statBarObject);
				}
			}

			sockets.ForEach(Destroy);
			sockets.Clear();

			// Sockets and ForbiddenReasonsList are enumerated without a null check, so the model
			// must supply non-null sequences.
			if (currentModel.Sockets.Any())
			{
				bindings.SocketsContainer.SetActive(true);
				foreach (IItemSocketModel socketModel in currentModel.Sockets)
				{
					GameObject socketGameObject = Instantiate(bindings.SocketPrefab, bindings.SocketsContainer.transform);
					ItemHintSocketView socketView = socketGameObject.GetComponent<ItemHintSocketView>();
					socketView.SetModel(socketModel);

					sockets.Add(socketGameObject);
				}
			}
			else
				bindings.SocketsContainer.SetActive(false);

			bindings.Rune.SetActive(false);
			if (currentModel.Rune != null)
			{
				bindings.Rune.SetActive(true);
				ItemHintRuneView hintRuneView = bindings.Rune.GetComponent<ItemHintRuneView>();
				hintRuneView.SetModel(currentModel.Rune);
			}
			else
				bindings.Rune.SetActive(false);

			bindings.BodyTextGroupRoot.SetActive(!string.IsNullOrWhiteSpace(currentModel.BodyText));
			if (bindings.BodyTextGroupRoot.activeSelf)
				bindings.BodyHtmlBuilder.Render(currentModel.BodyText);

			bindings.InshopTextGroup.SetActive(!string.IsNullOrWhiteSpace(currentModel.InShopText));
			if (bindings.InshopTextGroup.activeSelf)
				bindings.InshotTextField.text = currentModel.InShopText;

			forbiddenReasons.ForEach(Destroy);
			forbiddenReasons.Clear();

			if (currentModel.ForbiddenReasonsList.Any())
			{
				bindings.ForbiddenReasonsGroup.SetActive(true);
				foreach (string forbiddenReason in currentModel.ForbiddenReasonsList)
				{
					ItemHintForbiddenReasonView reasonObject = Instantiate(bindings.ForbiddenReasonPrefab, bindings.ForbiddenReasonsGroup.transform, false);
					reasonObject.SetText(forbiddenReason);
					forbiddenReasons.Add(reasonObject.gameObject);
				}
			}
			else
				bindings.ForbiddenReasonsGroup.SetActive(false);

			// The per-purchase limit line shows only when the limit is above 1. The total-limit
			// line below shows for any positive limit.
			if (itemDescriptionClone.OnePurchaseAmountLimit > 1)
			{
				bindings.BuyLimitGroup.SetActive(true);
				bindings.BuyLimitText.text = buyLimitFormat.Replace("%VALUE%", itemDescriptionClone.OnePurchaseAmountLimit.ToString());
			}
			else
				bindings.BuyLimitGroup.SetActive(false);

			if (itemDescriptionClone.AllPurchasesAmountLimit > 0)
			{
				bindings.BoughtOfLimitGroup.SetActive(true);
				bindings.BoughtOfLimitText.text = boughtOfLimitFormat
				                                 .Replace("%CURRENT%", itemDescriptionClone.PurchasedAmountTowardsLimit
				                                                                           .ToString())
				                                 .Replace("%TOTAL%", itemDescriptionClone.AllPurchasesAmountLimit.ToString());
			}
			else
				bindings.BoughtOfLimitGroup.SetActive(false);

			// Restarting the delay keeps a single pending show, so a rebuild within 0.25 s pushes
			// the fade-in back.
			if (delayCoroutine != null)
				StopCoroutine(delayCoroutine);

			delayCoroutine = ShowHintAfterDelayIE();
			StartCoroutine(delayCoroutine);
		}

		/// <summary>
		/// Stops any pending delayed show, then fades the canvas group out over 0.25 s. The
		/// callback hides the panel and runs any deferred build.
		/// </summary>
		private void Clear()
		{
			if (delayCoroutine != null)
			{
				StopCoroutine(delayCoroutine);
				delayCoroutine = null;
			}

			fadingOut = true;
			Tweener.TweenCanvasGroupAlphaTo(bindings.CanvasGroup, -2, 0.25F)
			       .OnComplete(() =>
			                   {
				                   fadingOut = false;
				                   bindings.HintGameObject.SetActive(false);

				                   // The deferred build started here begins its own delayed show,
				                   // so the panel appears again about 0.25 s after the fade-out
				                   // ends.
				                   if (pendingModel)
					                   BuildFromModel();

				                   // This stops whichever follow coroutine is current when the
				                   // fade ends.
				                   if (followMouseCoroutine != null)
				                   {
					                   StopCoroutine(followMouseCoroutine);
					                   followMouseCoroutine = null;
				                   }
			                   });
		}

		/// <summary>
		/// Waits the cached 0.25 s, then fades the canvas group to alpha 1 and activates the panel.
		/// </summary>
		private IEnumerator ShowHintAfterDelayIE()
		{
			yield return delay;

			// Tweens still running on the canvas group are killed first, so the fade-in isn't
			// fought by an earlier tween.
			Tweener.KillTweensOf(bindings.CanvasGroup, false);
			Tweener.TweenCanvasGroupAlphaTo(bindings.CanvasGroup, 1, 0.25F);

			bindings.HintGameObject.SetActive(true);

			// Cleared so Clear and later builds see no show pending.
			delayCoroutine = null;
		}
	}
}
