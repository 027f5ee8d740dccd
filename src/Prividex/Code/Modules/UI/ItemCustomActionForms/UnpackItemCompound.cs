/*
 * Opens the unpack form, requests invoking and target item lists in parallel, and builds
 * selectable item views once both have arrived. Each load callback stores its list and calls
 * CheckAndContinue, which proceeds only when both lists are non-null and the form is still
 * current. That step decides self-unpacking mode, preselects the acted-on item and defers a layout
 * fix to the end of the frame. Toggle changes recompute the stepper range and amount text. The
 * commit button reads the selected toggles and the stepper value into a request URL.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using Prividex.Code.Common.Abstractions.UI.ItemCustomActionForms;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.UI;
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.ItemCustomActionForms
{
	internal class UnpackItemCompound : AbstractFormCompound, IUnpackItem
	{
		/// <summary>
		/// itemsFactory supplies pooled item views, and itemModelsFactory supplies the models shown
		/// in them.
		/// </summary>
		private IItemsFactory itemsFactory;
		private IItemModelsFactory itemModelsFactory;

		void Start()
		{
			XmlLoader = Convergence.Ask<IXmlLoader>();
			Paths = Convergence.Ask<IMainHostNameProvider>();
			InventoryDataTransceiver = Convergence.Ask<IInventoryDataTransceiver>();
			MessageDisplay = Convergence.Ask<IMessageDisplay>();
			Localizations = Convergence.Ask<IRawLocalizationDataProvider>();
			UiManager = Convergence.Ask<IUiManager>();

			itemsFactory = Convergence.Ask<IItemsFactory>();
			itemModelsFactory = Convergence.Ask<IItemModelsFactory>();
		}

		public void Show(IItemActionData actionData, IItemModel unpackingItemModel)
		{
			// Null means not loaded yet, which differs from an empty list, meaning no item is
			// available.
			List<IFullItemData> invokingItemsDatas = null;
			List<IFullItemData> targetItemsDatas = null;

			Instance = UiManager.OpenArbitraryUi(Uis.UnpackItem);
			var form = Instance;
			UnpackItemBindings bindings = Instance.GetComponent<UnpackItemBindings>();
			bindings.UiRoot.SetActive(false);
			// A stepper change only updates the amount text; the range is recomputed on toggle
			// changes.
			bindings.NumericStepper.OnValueChange += (int newVal) => RefreshNumericStepper();

			// Stays true unless CheckAndContinue finds the lists differ; the commit handler and
			// stepper setup read it at call time.
			bool selfUnpacking = true;

			bindings.CommitButton.onClick.AddListener(() =>
			{
				// Takes the first active toggle, so a selection in the invoking group is expected;
				// in self mode the target is the same item.
				IItem invokingItem = bindings.InvokingToggleGroup.ActiveToggles().First().GetComponentInParent<IItem>();
				IItem targetItem = selfUnpacking ? invokingItem : bindings.TargetToggleGroup.ActiveToggles().First().GetComponentInParent<IItem>();

				// art_id comes from the invoking item, while item_link and item_link_id come from
				// the target.
				Commit($"{Paths.GetMainHostUrl()}{actionData.Link}&art_id={invokingItem.Model.ArticuleId}&item_link={targetItem.Model.ArticuleId}&item_link_id={targetItem.Model.Id}&count={bindings.NumericStepper.GetCurrentValue()}");
			});

			InventoryDataTransceiver.LoadInvokingItemsForItemUnpacking(unpackingItemModel.LinkTypeId, actionData.UnpackId, data =>
			{
				invokingItemsDatas = data.GetItemDatas();
				CheckAndContinue();
			}, error => OnLoadFailed(error));

			InventoryDataTransceiver.LoadTargetItemsForItemUnpacking(unpackingItemModel.LinkTypeId, actionData.UnpackId, data =>
			{
				targetItemsDatas = data.GetItemDatas();
				CheckAndContinue();
			}, error => OnLoadFailed(error));

			// Always logs, but shows the message and closes the form only if it is still current.
			void OnLoadFailed(object error)
			{
				Debug.LogError(error);

				if (Instance == null || Instance != form || !UiManager.IsUiInstanceOpen(Instance))
					return;

				MessageDisplay.ShowMessage(Localizations.GetLocalizedString("formManager.not_item_for_action"));
				UiManager.CloseUiInstance(Instance);
			}

			void CheckAndContinue()
			{
				if (Instance == null || Instance != form || !UiManager.IsUiInstanceOpen(Instance))
					return;

				// Whichever load finishes second carries on past this point.
				if(invokingItemsDatas == null || targetItemsDatas == null)
					return;

				if(!invokingItemsDatas.Any() || !targetItemsDatas.Any())
				{
					MessageDisplay.ShowMessage(Localizations.GetLocalizedString("formManager.not_item_for_action"));
					UiManager.CloseUiInstance(Instance);

					return;
				}

				bindings.UiRoot.SetActive(true);

				bindings.Title.text = actionData.Title;

				// Self mode needs equal counts and every target Id among the invoking Ids;
				// invoking {1,2} with target {2,1} qualifies, but target {1,3} does not.
				if(invokingItemsDatas.Count == targetItemsDatas.Count)
				{
					foreach (var targetItemData in targetItemsDatas)
						if (!invokingItemsDatas.Exists(invokingItemData => invokingItemData.Id == targetItemData.Id))
						{
							selfUnpacking = false;
							break;
						}
				}
				else
					selfUnpacking = false;

				// In self mode target views are never built and their group root is hidden.
				List<IItem> invokingItems = InstantiateAndFill(invokingItemsDatas, bindings.InvokingItemsContainer, bindings.InvokingToggleGroup);
				if (selfUnpacking)
					bindings.TargetItemsGroupRoot.SetActive(false);
				else
					InstantiateAndFill(targetItemsDatas, bindings.TargetItemsContainer, bindings.TargetToggleGroup);

				// to actioned item select
				IItem checkingItem = invokingItems.Find(item => item.Model.ArticuleId == unpackingItemModel.ArticuleId);
				// Preselects the invoking item whose ArticuleId matches the acted-on item, if one
				// exists.
				if(checkingItem != null)
					checkingItem.Toggling.ToggleSelected = true;
				
				// Lets each Unity ToggleGroup enforce its own selection rule after the views and
				// preselection are in place.
				bindings.InvokingToggleGroup.EnsureValidState();
				bindings.TargetToggleGroup.EnsureValidState();

				// we need to change to the next frame, because of possible ordering
				StartCoroutine(MakeActionsButtonFollowGroupContent());

			}

			// Each view joins the given toggle group and reports its changes to
			// ToggleValueChanges.
			List<IItem> InstantiateAndFill(List<IFullItemData> itemsDatas, GameObject container, ToggleGroup toggleGroup)
			{
				List<IItem> result = new List<IItem>(); 

				foreach (IFullItemData itemData in itemsDatas)
				{
					IItemModel itemModel = itemModelsFactory.ProduceEmptyModel();
					itemModel.PopulateFromFullData(itemData);

					IItem regularItem = itemsFactory.ProduceRegularItemFromPool(container.transform);
					regularItem.Model = itemModel;
					regularItem.Toggling.ToggleGroup = toggleGroup;
					regularItem.Toggling.OnValueChange += ToggleValueChanges;
					
					result.Add(regularItem);
				}

				return result;
			}

			/**
			 * The thing is - invoked and target items lists must be displayed one above of another, but the width of
			 * compound which contains them is larger than the width between the borders of the screen.
			 * When the main screen area do not fit its content and ContentLayoutGroup is free-sized,
			 * it simply overflows the mask's content area rect, instead of the normal behaviour.
			 * We have to set the fixed width of the ControlsLayout to fit borders of its parent (ContentLayoutGroup)
			 */
			IEnumerator MakeActionsButtonFollowGroupContent()
			{
				// Waiting to the end of the frame lets the layout compute the rect measured below.
				yield return new WaitForEndOfFrame();

				Rect actionsLayoutRect = bindings.ControlsLayout.GetComponent<RectTransform>().rect;

				// Copies the measured size into a LayoutElement and then disables the custom
				// layout, so the size stays fixed.
				LayoutElement layoutElement = bindings.ControlsLayout.gameObject.AddComponent<LayoutElement>();

				layoutElement.preferredWidth = actionsLayoutRect.width;
				layoutElement.preferredHeight = actionsLayoutRect.height;

				bindings.ControlsLayout.enabled = false;
			}

			void ToggleValueChanges()
			{
				SetupNumericStepper();

				RefreshNumericStepper();
			}

			// Does nothing until an invoking item is selected and, outside self mode, a target
			// too.
			void SetupNumericStepper()
			{
				List<Toggle> invokingActiveToggles = bindings.InvokingToggleGroup.ActiveToggles().ToList();
				List<Toggle> targetActiveToggles = bindings.TargetToggleGroup.ActiveToggles().ToList();

				if (invokingActiveToggles.Any() && (selfUnpacking || targetActiveToggles.Any()))
				{
					int invokingItemAmount = invokingActiveToggles.First().GetComponentInParent<IItem>().Model.Amount;
					
					// A zero amount counts as 1 here and for the target below.
					if(invokingItemAmount == 0)
						invokingItemAmount = 1;
					
					int targetItemAmount = selfUnpacking ? invokingItemAmount : targetActiveToggles.First().GetComponentInParent<IItem>().Model.Amount;
					if(targetItemAmount == 0)
						targetItemAmount = 1;

					// With invoking 10, multiplier 3 and target 2: min(10/3, 2) = 2; in self mode
					// min(3, 10) = 3. A multiplier of zero or less divides by 1.
					int max = Math.Min(invokingItemAmount / (actionData.Multiplier > 0 ? actionData.Multiplier : 1), selfUnpacking ? invokingItemAmount : targetItemAmount);

					// Clamped to 1..1000; for example, invoking 5 with multiplier 10 gives 0,
					// raised to 1.
					max = Math.Max(1, max);
					max = Math.Min(1000, max);

					// After clamping, the minimum and start are 1 and the step is 1.
					bindings.NumericStepper.SetValues(Math.Min(1, max), max, Math.Min(1, max), decimal.One);
				}
			}

			void RefreshNumericStepper()
			{
				// With stepper 2 and multiplier 3, the selected item shows "6/" followed by its
				// abbreviated amount.
				if(actionData.Multiplier > 1) // when we change multiplier
				{
					List<Toggle> invokingActiveToggles = bindings.InvokingToggleGroup.ActiveToggles().ToList();

					if (invokingActiveToggles.Any())
					{
						IItem invokingItem = invokingActiveToggles.First().GetComponentInParent<IItem>();
						invokingItem.Model.OverrideAmountText = $"{bindings.NumericStepper.GetCurrentValue() * actionData.Multiplier}/{NumbersAbbreviator.Abbreviate(invokingItem.Model.Amount, false)}";
					}
				}
			}

		}

	}

}
