/*
 * Opens the Transfor form for one centre item and lets the user pick how many to commit against a
 * single loaded item shown in three slots. The centre item is set up synchronously, and the
 * distributed item arrives in a load callback. Each side sets its flag and calls FirstChecks, so
 * the form is revealed and the stepper set only when the later of the two finishes. Local
 * variables captured by the nested functions and lambdas hold the per-call state. Callbacks
 * compare Instance with the form opened by this call, so they do nothing once that form is closed
 * or replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using Prividex.Code.Common.Abstractions.UI.ItemCustomActionForms;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ItemCustomActionForms
{
	internal class TransforCompound : AbstractFormCompound, ITransfor
	{
		/// <summary>
		/// Builds the empty model that the loaded item data is poured into.
		/// </summary>
		private IItemModelsFactory itemModelsFactory;

		/// <summary>
		/// Resolves the shared services and the model factory, which Show uses through the base
		/// class fields.
		/// </summary>
		void Start()
		{
			XmlLoader = Convergence.Ask<IXmlLoader>();
			Paths = Convergence.Ask<IMainHostNameProvider>();
			InventoryDataTransceiver = Convergence.Ask<IInventoryDataTransceiver>();
			MessageDisplay = Convergence.Ask<IMessageDisplay>();
			Localizations = Convergence.Ask<IRawLocalizationDataProvider>();
			UiManager = Convergence.Ask<IUiManager>();

			itemModelsFactory = Convergence.Ask<IItemModelsFactory>();
		}

		public void Show(IItemActionData actionData, IItemModel centreItemModel)
		{
			// Later steps work on the model returned by CloneUnmodified, including the Amount
			// reset near the end of Show.
			centreItemModel = centreItemModel.CloneUnmodified();

			// The maxima bound the stepper, the flags record which side is ready, and the links
			// feed the commit URL.
			int distributeMaximum = 0;
			int centreMaximum = 0;
			bool distributedOk = false;
			bool centreOk = false;
			long centreItemLink = 0;
			long distributedItemLink = 0;

			// The opened instance is kept in form so that later callbacks can tell whether
			// Instance still points to it.
			Instance = UiManager.OpenArbitraryUi(Uis.Transfor);
			var form = Instance;
			TransforBindings bindings = Instance.GetComponent<TransforBindings>();
			// Kept hidden until FirstChecks sees both items ready.
			bindings.UiRoot.SetActive(false);
			bindings.NumericStepper.OnValueChange += (int newVal) => ShowItemsText();

			// Shows and logs the load error, then closes the form only if it is still the current
			// one.
			void ErrorHandler(string error)
			{
				Convergence.Ask<IMessageDisplay>().ShowMessage(error);
				Debug.LogError(error);

				CloseFormIfCurrent(form);
			}

			// The URL is built at click time, so it uses the links loaded by then and the
			// stepper's current value.
			bindings.CommitButton.onClick.AddListener(() =>
			{
				Commit($"{Paths.GetMainHostUrl()}{actionData.Link}&art_id={distributedItemLink}&item_link={centreItemLink}&count={bindings.NumericStepper.GetCurrentValue()}");
			});

			// Runs once per side, and only the second call passes both flags.
			void FirstChecks()
			{
				if (!centreOk || !distributedOk)
					return;

				bindings.UiRoot.SetActive(true);
				FirstSetupValues();
				ShowItemsText();
			}

			void FirstSetupValues()
			{
				// Range is 1 to min(centreMaximum, distributeMaximum), with start and step 1; for
				// example, centre amount 5 and distributed amount 9 give min(5, 3) = 3.
				bindings.NumericStepper.SetValuesWithoutNotify(decimal.One, Math.Min(centreMaximum, distributeMaximum), decimal.One, decimal.One);
			}

			// Each slot overlays "current/maximum", refreshed on every stepper change.
			void ShowItemsText()
			{
				bindings.CentreItem.Model.OverdrawText = $"{bindings.NumericStepper.GetCurrentValue()}/{centreMaximum}";
				bindings.TopItem.Model.OverdrawText = $"{bindings.NumericStepper.GetCurrentValue()}/{distributeMaximum}";
				bindings.LeftItem.Model.OverdrawText = $"{bindings.NumericStepper.GetCurrentValue()}/{distributeMaximum}";
				bindings.RightItem.Model.OverdrawText = $"{bindings.NumericStepper.GetCurrentValue()}/{distributeMaximum}";
			}

			// distributed item loading
			InventoryDataTransceiver.LoadTransforItems2(centreItemModel.Id, actionData.UnpackId, data =>
			{
				// Drops the result if this form was closed or replaced while loading.
				if(Instance == null || Instance != form || !UiManager.IsUiInstanceOpen(Instance))
					return;

				List<IFullItemData> datas = data.GetItemDatas();

				if(!datas.Any())
				{
					MessageDisplay.ShowMessage(Localizations.GetLocalizedString("formManager.not_signum"));
					UiManager.CloseUiInstance(Instance);

					return;
				}

				// Exactly one item is accepted; an empty list closes the form and more than one
				// throws.
				if(datas.Count > 1)
					throw new Exception($"Items count is {datas.Count}, but only 1 expected, sorry.");

				IItemModel toDistributeItem = itemModelsFactory.ProduceEmptyModel();
				toDistributeItem.PopulateFromFullData(datas.First());

				distributedItemLink = toDistributeItem.ArticuleId;
				
				// Integer division: amount 10 gives 3, and amount 2 gives 0, which closes the form
				// below.
				distributeMaximum = toDistributeItem.Amount / 3;

				if(distributeMaximum <= 0)
				{
					MessageDisplay.ShowMessage(Localizations.GetLocalizedString("formManager.not_signum"));
					UiManager.CloseUiInstance(Instance);

					return;
				}
				
				// Amount is cleared only after the maximum is read from it; the slots show the
				// count through OverdrawText instead.
				toDistributeItem.Amount = 0;

				// All three slots share this one model instance.
				bindings.TopItem.Model = toDistributeItem;
				bindings.LeftItem.Model = toDistributeItem;
				bindings.RightItem.Model = toDistributeItem;

				distributedOk = true;
				FirstChecks();
			}, ErrorHandler);

			// centre item loading
			centreItemLink = centreItemModel.ArticuleId;
			// The centre maximum is the full amount, not divided like the distributed one.
			centreMaximum = centreItemModel.Amount;
			centreItemModel.Amount = 0;
			bindings.CentreItem.Model = centreItemModel;
			centreOk = true;
			FirstChecks();
		}

	}

}
