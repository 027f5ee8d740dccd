/*
 * Drives a crafting window: it loads recipe and profession data, builds one tab per profession,
 * filters and sorts the recipes, and creates slots only for recipes whose grid cells overlap the
 * scroll viewport. Refresh reloads from the data provider and then fetches item models. Only after
 * both arrive does it mark the window initialized and rebuild the body. UpdateBody runs grid
 * measurement, filtering, container sizing and slot placement in that order, and each step reads
 * fields the step before it set. Slots live in a dictionary keyed by recipe data and go back to
 * the factory when they are filtered out, scrolled away, rebuilt for the other list mode, or the
 * window closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Converged;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.EnumsAndConstants.Item;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Abstractions.UI.MessageDisplay;
using Prividex.Code.Common.Abstractions.UI.YesNoWindow;
using Prividex.Code.Common.UI.Tabs;
using Prividex.Code.Modules.Localization.LocalizationService.Abstractions;
using Prividex.Code.Modules.Tweener.Abstractions;
using Prividex.Code.Modules.UI.Smithy.Instance.CraftContent.Data;
using Prividex.Code.Modules.UI.Smithy.Instance.CraftContent.SelectionSubContent;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Smithy.Instance.CraftContent
{
	internal class CraftCompound : ConvergedMonoBehaviour, IUiCloseHandler
	{
		/// <summary>
		/// When set, recipes load in clan mode and the clan-money toggle can be shown and take part
		/// in loading and showing recipes.
		/// </summary>
		[SerializeField] private bool clanMode;
		[SerializeField] private CraftBindings bindings;
		[SerializeField] private CraftSelectionSubContentCompound selectionSubContent;

		/// <summary>
		/// Stays null until the first item-model fetch finishes. Filtering and slot creation look
		/// recipes up here by RcpArtId.
		/// </summary>
		private List<IItemModel> itemsModelsForRecipes;
		private List<ProfessionData> professionsDatas;
		private List<RecipeData> allRecipesDatas;
		/// <summary>
		/// Recipes in display order after the current tab, search and toggle filters. Cell
		/// positions come from the index in this list.
		/// </summary>
		private List<RecipeData> pastFiltersRecipesDatas;
		/// <summary>
		/// Holds only the slots that currently exist, one per visible recipe. A recipe missing from
		/// it has no slot.
		/// </summary>
		private Dictionary<RecipeData, GameObject> recipeDataToVisibleRecipeGameObject;

		private RectTransform containerTransform;
		/// <summary>
		/// Kept as a float so that count / columns and cellIndex / columns are float divisions
		/// before Mathf.Ceil.
		/// </summary>
		private float columns;
		private GridLayoutGroup gridLayout;
		private Vector2 gridSpacing;
		private RectOffset gridPadding;
		private Vector2 gridSize;
		private Rect viewportRect;
		private float containerHeight;

		private CraftRecipesFactory recipesFactory;
		private IXmlLoader xmlLoader;
		private CraftPathsProvider paths;
		private RecipeData selectedRecipeData;
		private ITweener tweener;
		private bool isDestroyed;
		private CraftRecipesDataProvider recipesLoader;
		private WaitForSeconds wait;
		private bool isInitialized;
		/// <summary>
		/// Set when a whole stack finishes before item models have loaded, so the reload can run
		/// once loading completes.
		/// </summary>
		private bool isRefreshPendingAfterStackFinished;
		/// <summary>
		/// The same enumerator instance is restarted in OnEnable, so the clock resumes instead of
		/// starting over.
		/// </summary>
		private IEnumerator allRecipesTimeCoroutine;
		private bool isGridCompact;
		private List<GameObject> tabGameObjects;
		private Multipliers multipliersData;
		private CraftRecipesDataRoot craftDataRoot;
		private bool isDataLoading;
		private ILocalizationService localizationService;

		private void Start()
		{
			// One instance is shared by every clock tick in TimerUpdate.
			wait = new WaitForSeconds(0.25f);
			containerTransform = bindings.LargeRecipesContainer.GetComponent<RectTransform>();
			tabGameObjects = new List<GameObject>();
			recipeDataToVisibleRecipeGameObject = new Dictionary<RecipeData, GameObject>();
			pastFiltersRecipesDatas = new List<RecipeData>();
			recipesFactory = Convergence.Ask<CraftRecipesFactory>();
			xmlLoader = Convergence.Ask<IXmlLoader>();
			paths = Convergence.Ask<CraftPathsProvider>();
			tweener = Convergence.Ask<ITweener>();
			recipesLoader = Convergence.Ask<CraftRecipesDataProvider>();
			localizationService = Convergence.Ask<ILocalizationService>();

			// Starting or cancelling a craft reloads normally. An instant buy reloads with the
			// after-craft flag passed to the loader.
			selectionSubContent.OnCraftStart += () => Refresh(false);
			selectionSubContent.OnCraftCancel += () => Refresh(false);
			selectionSubContent.OnInstantCraftBuy += () => Refresh(true);

			bindings.DropProfessionRoot.SetActive(false);
			bindings.UseClanMoneyToggleRoot.SetActive(false);
			bindings.UseClanMoneyToggle.SetIsOnWithoutNotify(false);
			bindings.UseClanMoneyToggle.onValueChanged.AddListener(x => Refresh(false));

			// Stops the scrollbar handle from shrinking below 15% of the track, however many
			// recipes there are.
			bindings.RecipesContainerScrollRect.onValueChanged.AddListener(x =>
				bindings.RecipesContainerScrollBar.size = Mathf.Clamp(bindings.RecipesContainerScrollBar.size, 0.15f, 1f));
			// Every scroll step recomputes which cells overlap the viewport, creating or disposing
			// slots as needed.
			bindings.RecipesContainerScrollRect.onValueChanged.AddListener(x => UpdateRecipesVisibility());

			bindings.FavoritesFilter.onValueChanged.AddListener(x => UpdateBody());
			bindings.MasteryFilter.onValueChanged.AddListener(x => UpdateBody());
			bindings.InProgressFilter.onValueChanged.AddListener(x => UpdateBody());
			bindings.SufficientResourcesFilter.onValueChanged.AddListener(x => UpdateBody());
			bindings.SearchInput.onValueChanged.AddListener(x => UpdateBody());
			// Asks for confirmation first. On approval it posts the active profession id, and on
			// success it reloads everything so the tabs reflect the change.
			bindings.DropProfessionButton.onClick.AddListener(() =>
			{
				var activeTabId = bindings.TabGroup.CurrentlyActiveTab.GetComponent<CraftTabExtensions>().Data.Id;
				var title = bindings.TabGroup.CurrentlyActiveTab.GetComponent<CraftTabExtensions>().Data.Title;
				var localizationDataProvider = Convergence.Ask<IRawLocalizationDataProvider>();
				var question = localizationDataProvider.GetLocalizedString("building.craft_prof_rem").Replace("%NAME%", title);
				string aproveButtonLocale = localizationDataProvider.GetLocalizedString("buttons.follow");
				string denyButtonLocale = localizationDataProvider.GetLocalizedString("buttons.close");
				Convergence.Ask<IYesNoWindow>().Show(question, aproveButtonLocale, denyButtonLocale, () =>
				{
					var url = paths.DropProfessionUrl;
					var data = new Dictionary<string, string>()
					{
						{"prof_id", activeTabId},
					};
					xmlLoader.FetchAsync(url, data,
						xDocument =>
						{
							var error = xDocument.Root?.Attribute("error")?.Value;
							// A missing error attribute or a value of "0" counts as success. Any
							// other value is shown to the user.
							if (error != null && error != "0")
							{
								Convergence.Ask<IMessageDisplay>().ShowMessage(error);
							}
							else
							{
								Refresh(false);
							}
						}, error => Convergence.Ask<IMessageDisplay>().ShowMessage(error));
				}, () => { });
			});

			bindings.TabGroup.OnTabActivation += tab =>
			{
				// Tab events fired while tabs are being rebuilt, before item models exist, are
				// ignored, because filtering needs itemsModelsForRecipes.
				if (isInitialized)
				{
					UpdateProfessionDropButton();
					UpdateBody();
					if (selectedRecipeData == null)
					{
						ShowInstruction();
					}
				}
			};

			// Slots are built by the factory for one list mode. Switching mode returns all of them
			// so UpdateBody creates fresh ones in the other container.
			bindings.CompactListToggle.onValueChanged.AddListener(x =>
			{
				foreach (var go in recipeDataToVisibleRecipeGameObject.Values)
				{
					recipesFactory.DisposeOfRecipe(go);
				}
				recipeDataToVisibleRecipeGameObject.Clear();
				UpdateBody();
			});

			foreach (var toggle in bindings.RarityFilterToggles)
			{
				toggle.onValueChanged.AddListener(x => UpdateBody());
			}

			// Clears every filter without firing its listener, so the body rebuilds once instead
			// of once per control.
			bindings.BroomButton.onClick.AddListener(() =>
			{
				bindings.FavoritesFilter.SetIsOnWithoutNotify(false);
				bindings.MasteryFilter.SetIsOnWithoutNotify(false);
				bindings.SearchInput.SetTextWithoutNotify(null);
				bindings.InProgressFilter.SetIsOnWithoutNotify(false);
				bindings.SufficientResourcesFilter.SetIsOnWithoutNotify(false);
				foreach (var toggle in bindings.RarityFilterToggles)
				{
					toggle.SetIsOnWithoutNotify(false);
				}

				UpdateBody();
			});

			// Starts the first load; everything else waits for its callback.
			Refresh(false);
		}

		/// <summary>
		/// The button shows only for a real profession (IsReal not 0) whose ClanProf is empty,
		/// whitespace or "0". With no active tab or no tab data, it hides.
		/// </summary>
		private void UpdateProfessionDropButton()
		{
			var showDropButton = false;
			if (bindings.TabGroup.CurrentlyActiveTab != null)
			{
				var professionData = bindings.TabGroup.CurrentlyActiveTab.GetComponent<CraftTabExtensions>().Data;
				if (professionData != null)
				{
					var isNotClanProfession = string.IsNullOrWhiteSpace(professionData.ClanProf) || professionData.ClanProf == "0";
					showDropButton = isNotClanProfession && professionData.IsReal != 0;
				}
			}

			bindings.DropProfessionRoot.SetActive(showDropButton);
		}

		private void Refresh(bool afterCraftFinished)
		{
			// Timers on the previous data are stopped before that data is replaced.
			allRecipesDatas?.ForEach(data => data.StopTweeningTimers());
			// TimerUpdate reads this flag so it does not start another load while one is already
			// running.
			isDataLoading = true;
			recipesLoader.LoadRecipes(
				clanMode,
				clanMode && bindings.UseClanMoneyToggle.isOn,
				afterCraftFinished,
				dataRoot =>
				{
					isDataLoading = false;
					// The callback may arrive after the object is destroyed. In that case nothing
					// is touched.
					if (isDestroyed)
					{
						return;
					}

					craftDataRoot = dataRoot;
					craftDataRoot.TweenTimers(tweener);

					if (allRecipesTimeCoroutine != null)
					{
						StopCoroutine(allRecipesTimeCoroutine);
						allRecipesTimeCoroutine = null;
					}

					// The clock coroutine is restarted from scratch for each load and runs only
					// while a total remaining time is positive.
					if (dataRoot.AllRecipesTime > 0)
					{
						bindings.ClockRoot.SetActive(true);
						allRecipesTimeCoroutine = TimerUpdate();
						StartCoroutine(allRecipesTimeCoroutine);
					}
					else
					{
						bindings.ClockRoot.SetActive(false);
					}

					bindings.UseClanMoneyToggleRoot.SetActive(clanMode && craftDataRoot.AllowClanCraft);

					multipliersData = dataRoot.Multipliers;
					professionsDatas = dataRoot.Profs?.ProfsList?.ToList() ?? new List<ProfessionData>();
					allRecipesDatas = dataRoot.Recipes?.RecipesList?.ToList() ?? new List<RecipeData>();
					// Highest SortIndex comes first. Equal SortIndex values fall back to ascending
					// Id, which gives a stable base order for the filters.
					allRecipesDatas = allRecipesDatas.OrderByDescending(data => data.SortIndex).ThenBy(data => data.Id).ToList();
					foreach (var recipeData in allRecipesDatas)
					{
						var professionData = professionsDatas.Find(data => data.Id == recipeData.ProfessionId);
						// A recipe whose profession is not in the list gets mastery 0.
						recipeData.CurrentMastery = professionData?.Value ?? 0;
						recipeData.CurrentServerTime = dataRoot.CurrentTime;

						// These subscriptions are made on the freshly loaded objects, so
						// completion events from them reach this window.
						recipeData.OnOneDone += HandleOneItemFromStackDone;
						recipeData.OnAllDone += HandleAllItemsFromStackDone;
						if (recipeData.IsInProgress)
						{
							recipeData.TweenTimers(tweener);
						}
					}

					// The active tab's id is remembered so the matching new tab can be reactivated
					// after all tabs are destroyed and rebuilt.
					string activeTabId = null;
					if (bindings.TabGroup.CurrentlyActiveTab != null)
					{
						activeTabId = bindings.TabGroup.CurrentlyActiveTab.GetComponent<CraftTabExtensions>().Data?.Id;
					}

					tabGameObjects.ForEach(Destroy);
					tabGameObjects.Clear();

					foreach (var data in professionsDatas)
					{
						var tabGameObject = Instantiate(bindings.TabPrefab, bindings.TabsContainer.transform);
						tabGameObjects.Add(tabGameObject);
						var tab = tabGameObject.GetComponent<Tab>();
						tab.TabGroup = bindings.TabGroup;
						if (data.Id == activeTabId)
						{
							tab.Activate(false);
						}

						var extensions = tabGameObject.GetComponent<CraftTabExtensions>();
						extensions.Setup(data);
					}

					// The layout group is turned on only long enough to place the new tabs.
					bindings.TabsLayout.enabled = true;
					StartCoroutine(Deferred());

					// Recipe data objects are new after every load, so the previous selection is
					// matched by RcptId rather than by reference.
					static bool CheckRecipeRequestIdentity(RecipeData data, RecipeData reqRecipeData)
					{
						return data.RcptId == reqRecipeData.RcptId;
					}

					// The tabs are laid out immediately. One frame later the layout is disabled
					// again, one active tab is ensured, and the drop button is updated for it.
					IEnumerator Deferred()
					{
						LayoutRebuilder.ForceRebuildLayoutImmediate(bindings.TabsLayout.GetComponent<RectTransform>());
						yield return null;
						bindings.TabsLayout.enabled = false;
						bindings.TabGroup.ValidateOneTabIsActive();
						bindings.TabGroup.CurrentlyActiveTab.Activate(false);
						UpdateProfessionDropButton();
					}

					// The UI stays blocked until item models arrive. HandleUiClose also unblocks
					// it in case the window closes first.
					Convergence.AskAll<IUIBlocker>().ForEach(responder => responder.BlockUI());
					Convergence.Ask<IItemsInfoProvider>().FetchItemModelsForItemArticuleIds(allRecipesDatas.Select(data => data.RcpArtId).ToArray(), (itemsModels) =>
					{
						if (isDestroyed)
						{
							return;
						}

						Convergence.AskAll<IUIBlocker>().ForEach(responder => responder.UnblockUI());

						itemsModelsForRecipes = itemsModels;
						isInitialized = true;
						// If a stack finished during loading, the body is not built from this
						// data. Another after-craft reload runs instead.
						if (isRefreshPendingAfterStackFinished)
						{
							isRefreshPendingAfterStackFinished = false;
							Refresh(true);
						}
						else
						{
							Convergence.AskAll<IInventoryReloadResponder>().ForEach(responder => responder.Reload());
							// The body is rebuilt before reselecting. SelectRecipe then sees a new
							// object, marks its new slot and refreshes the details panel. If no
							// recipe with the same RcptId exists, Find returns null and the
							// selection is cleared.
							UpdateBody();
							if (selectedRecipeData != null)
							{
								var recipeData = allRecipesDatas.Find(data => CheckRecipeRequestIdentity(data, selectedRecipeData));
								SelectRecipe(recipeData);
							}
							else
							{
								DeselectRecipe();
								ShowInstruction();
							}
						}
					});
				});
		}

		private void ShowInstruction()
		{
			var tabGroup = bindings.TabGroup;
			var currentTab = tabGroup.CurrentlyActiveTab;
			if (currentTab != null)
			{
				var extensions = currentTab.GetComponent<CraftTabExtensions>();
				selectionSubContent.ShowInstructions(extensions.Data);
			}
		}

		/// <summary>
		/// Before initialization, the reload is postponed and run from the item-model callback.
		/// </summary>
		private void HandleAllItemsFromStackDone(RecipeData recipeData)
		{
			if (isInitialized)
			{
				Refresh(true);
			}
			else
			{
				isRefreshPendingAfterStackFinished = true;
			}
		}

		/// <summary>
		/// Pings the server for the recipe. An error attribute of any value, "0" included, triggers
		/// a full reload. The inventory reloads either way, and a failed request throws from its
		/// callback.
		/// </summary>
		private void HandleOneItemFromStackDone(RecipeData recipeData)
		{
			xmlLoader.FetchAsync($"{paths.PingCraftUrl}&rcpid={recipeData.Id}", xDocument =>
				{
					var error = xDocument?.Element("root")?.Attribute("error")?.Value;
					if (error != null)
					{
						Refresh(false);
					}

					Convergence.AskAll<IInventoryReloadResponder>().ForEach(responder => responder.Reload());
				},
				_ => throw new Exception("Craft Ping couldn't be made, sorry."));
		}

		/// <summary>
		/// Without an active tab there is nothing to filter by, so the visible slots are left
		/// unchanged.
		/// </summary>
		private void UpdateBody()
		{
			if (bindings.TabGroup.CurrentlyActiveTab == null)
			{
				return;
			}

			RecalculateGrid();
			FilterRecipesDatasAndSort();
			UpdateContainerHeight();
			UpdateRecipesVisibility();
		}

		/// <summary>
		/// The grid's layout group is disabled because UpdateRecipesVisibility positions the slots
		/// by hand. Its settings are cached for that arithmetic.
		/// </summary>
		private void RecalculateGrid()
		{
			isGridCompact = bindings.CompactListToggle.isOn;
			var container = isGridCompact ? bindings.CompactRecipesContainer : bindings.LargeRecipesContainer;
			gridLayout = container.GetComponent<GridLayoutGroup>();
			gridLayout.enabled = false;
			gridSpacing = gridLayout.spacing;
			gridPadding = gridLayout.padding;
			columns = gridLayout.constraintCount;
			gridSize = gridLayout.cellSize;
			viewportRect = bindings.RecipesViewport.rect;
		}

		private void FilterRecipesDatasAndSort()
		{
			// The list is cleared first, so a missing data set leaves an empty result rather than
			// stale recipes.
			pastFiltersRecipesDatas.Clear();
			if (allRecipesDatas == null)
			{
				return;
			}

			var currentTab = bindings.TabGroup.CurrentlyActiveTab.GetComponent<CraftTabExtensions>();
			foreach (var recipeData in allRecipesDatas.Where(RecipeFitsFilter))
			{
				pastFiltersRecipesDatas.Add(recipeData);
			}

			// With the in-progress filter on, recipes are reordered by StartTime ascending.
			// Otherwise they keep the SortIndex/Id order.
			if (bindings.InProgressFilter.isOn)
			{
				pastFiltersRecipesDatas.Sort((recipeData1, recipeData2) =>
				{
					return recipeData1.StartTime > recipeData2.StartTime
						? 1
						: recipeData1.StartTime < recipeData2.StartTime
							? -1
							: 0;
				});
			}

			bool RecipeFitsFilter(RecipeData recipeData)
			{
				var model = itemsModelsForRecipes.Find(rec => rec.ArticuleId == recipeData.RcpArtId);

				// A tab with no data accepts recipes of every profession.
				var recipeProfessionSuitsTab = (currentTab.Data == null || currentTab.Data.Id == recipeData.ProfessionId);
				var recipeNameContainsSearchString =
					string.IsNullOrWhiteSpace(bindings.SearchInput.text) ||
					recipeData.Title.ToLowerInvariant().Contains(bindings.SearchInput.text.ToLowerInvariant());
				// Search matches a case-insensitive substring of the title. The mastery filter
				// needs the recipe to be available, not "gray" and not temporary.
				var recipeSuitsMasteryFilter = !bindings.MasteryFilter.isOn || recipeData.IsAvailable && recipeData.Color != "gray" && !recipeData.IsTemporary;
				var recipeSuitsFavoritesFilter = !bindings.FavoritesFilter.isOn || recipeData.IsFavorite;
				var recipeSuitsInProgressFilter = !bindings.InProgressFilter.isOn || recipeData.IsInProgress || recipeData.StartTime > recipeData.CurrentTime;
				var recipeSuitsSufficientResourcesFilter = !bindings.SufficientResourcesFilter.isOn || recipeData.AreResourcesSufficient;
				var recipeSuitsRarityFilters = false;
				var selectedRarityTags = bindings.RarityFilterToggles.Where(toggle => toggle.isOn)
					.Select(toggle => toggle.GetComponent<IItemTagImplementation>().ItemTag).ToList();
				// With no rarity toggles on, every recipe passes. With some on, a recipe passes if
				// its item model has any one of the selected tags. Recipes without a model are
				// then excluded.
				if (!selectedRarityTags.Any())
				{
					recipeSuitsRarityFilters = true;
				}
				else
				{
					if (model == null)
					{
						return false;
					}

					foreach (var itemTag in selectedRarityTags)
					{
						if (model.CheckTag(itemTag))
						{
							recipeSuitsRarityFilters = true;
							break;
						}
					}
				}

				return recipeProfessionSuitsTab && recipeNameContainsSearchString && recipeSuitsRarityFilters &&
					   recipeSuitsMasteryFilter && recipeSuitsFavoritesFilter && recipeSuitsInProgressFilter && recipeSuitsSufficientResourcesFilter;
			}
		}

		private void UpdateContainerHeight()
		{
			// Example: 7 recipes in 3 columns gives ceil(2.33) = 3 lines, so the height is 3 *
			// cell height + top padding + 2 * vertical spacing. With 0 recipes the result is top
			// padding minus spacing, and it is never below 0.
			var lines = Mathf.Ceil(pastFiltersRecipesDatas.Count / columns);
			containerHeight = Mathf.Max(0, lines * gridSize.y + gridPadding.top + gridSpacing.y * (lines - 1));
			containerTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, containerHeight);
		}

		private void UpdateRecipesVisibility()
		{
			// The keys are copied to a list because entries are removed while iterating. Slots for
			// recipes that no longer pass the filters are returned first.
			foreach (var data in recipeDataToVisibleRecipeGameObject.Keys.ToList())
			{
				if (!pastFiltersRecipesDatas.Contains(data))
				{
					recipesFactory.DisposeOfRecipe(recipeDataToVisibleRecipeGameObject[data]);
					recipeDataToVisibleRecipeGameObject.Remove(data);
				}
			}

			// A value of 1 means the top of the content and 0 means the bottom.
			var scrollValue = bindings.RecipesContainerScrollRect.verticalNormalizedPosition;

			// The cell index is 1-based. Example with 3 columns and cellIndex 4: row = ceil(4/3) =
			// 2 and column = 4 - 1*3 = 1, which become zero-based row 1, column 0. That cell sits
			// at x = left padding, y = -(cell height + spacing) - top padding.
			var cellIndex = 1;
			for (int i = 0; i < pastFiltersRecipesDatas.Count; i++)
			{
				var recipeData = pastFiltersRecipesDatas[i];
				var row = Mathf.Ceil(cellIndex / columns);
				var column = cellIndex - (row - 1) * columns;
				row--;
				column--;
				var gridVec = new Vector3(gridSize.x * column + gridSpacing.x * column + gridPadding.left,
					gridSize.y * -row - gridSpacing.y * row - gridPadding.top);
				// The cell's local position is shifted by the scrolled-past part of the overflow,
				// (containerHeight - viewport height) * (1 - scroll), and by one cell height. It
				// is then tested against the viewport rect. At scroll 1 the shift is only that
				// cell height.
				var cellRect = new Rect(new Vector2(gridVec.x, gridVec.y + (containerHeight - viewportRect.height) * (1 - scrollValue) - gridSize.y), gridSize);

				recipeDataToVisibleRecipeGameObject.TryGetValue(recipeData, out var recipeSlot);
				if (cellRect.Overlaps(viewportRect))
				{
					if (recipeSlot == null)
					{
						// Recipes with no item model get no slot.
						var model = itemsModelsForRecipes.Find(model => model.ArticuleId == recipeData.RcpArtId);
						if (model == null)
						{
							continue;
						}

						recipeSlot = isGridCompact ? recipesFactory.ProduceCompactRecipe(containerTransform) : recipesFactory.ProduceLargeRecipe(containerTransform);
						recipeSlot.gameObject.SetActive(true);
						recipeSlot.transform.SetParent(containerTransform, false);
						recipeDataToVisibleRecipeGameObject.Add(recipeData, recipeSlot);
						var recipeCompound = recipeSlot.GetComponent<CraftRecipeCompound>();
						recipeCompound.Setup(recipeData, model);
						recipeCompound.OnIsFavoriteChangeRequested += boolValue => ChangeIsFavoriteForRecipe(recipeCompound, boolValue);
						recipeCompound.OnSelectionButtonClick += () => SelectRecipe(recipeData);
						// A slot recreated after scrolling back into view restores the selection
						// highlight if its data object is the selected one.
						if (ReferenceEquals(selectedRecipeData, recipeData))
						{
							recipeCompound.IndicateSelection(true);
						}
					}

					// Slots that already exist are only renumbered and moved, which keeps
					// scrolling cheap.
					recipeSlot.GetComponent<CraftRecipeCompound>().SetOrderNumber(cellIndex);
					recipeSlot.transform.localPosition = gridVec;
				}
				else
				{
					// Cells scrolled out of view give their slot back to the factory and lose
					// their dictionary entry.
					if (recipeSlot != null)
					{
						recipesFactory.DisposeOfRecipe(recipeSlot);
						recipeDataToVisibleRecipeGameObject.Remove(recipeData);
					}
				}

				cellIndex++;
			}
		}

		/// <summary>
		/// Only the highlight is removed, and only if the selected recipe currently has a slot.
		/// selectedRecipeData itself is left unchanged.
		/// </summary>
		private void DeselectRecipe()
		{
			if (selectedRecipeData != null)
			{
				recipeDataToVisibleRecipeGameObject.TryGetValue(selectedRecipeData, out var oldRecipeView);
				var oldRecipeCompound = oldRecipeView != null ? oldRecipeView.GetComponent<CraftRecipeCompound>() : null;
				if (oldRecipeCompound != null)
				{
					oldRecipeCompound.IndicateSelection(false);
				}
			}
		}

		private void SelectRecipe(RecipeData recipeData)
		{
			// Selection is by reference. Reselecting the same object does nothing, but an equal
			// object from a new load counts as a new selection.
			if (ReferenceEquals(recipeData, selectedRecipeData))
			{
				return;
			}

			DeselectRecipe();
			selectedRecipeData = recipeData;
			// Passing null clears the selection without updating the details panel.
			if (selectedRecipeData == null)
			{
				return;
			}

			recipeDataToVisibleRecipeGameObject.TryGetValue(selectedRecipeData, out var newRecipeView);
			var newRecipeCompound = newRecipeView != null ? newRecipeView.GetComponent<CraftRecipeCompound>() : null;
			if (newRecipeCompound != null)
			{
				newRecipeCompound.IndicateSelection(true);
			}

			var model = itemsModelsForRecipes.Find(itemModel => itemModel.ArticuleId == selectedRecipeData.RcpArtId);
			// The details panel is given the queue multiplier from the last load and whether clan
			// money applies.
			selectionSubContent.ShowRecipe(selectedRecipeData, model, multipliersData.Multcraftqueue, clanMode && bindings.UseClanMoneyToggle.isOn);
		}

		/// <summary>
		/// The favorite state changes locally at once and the body refilters. It is reverted when
		/// the reply's error attribute is anything other than "0", including when that attribute or
		/// the document is missing. A failed request only shows a message.
		/// </summary>
		private void ChangeIsFavoriteForRecipe(CraftRecipeCompound recipeCompound, bool shouldBecomeFavorite)
		{
			var recipeData = recipeCompound.RecipeData;
			recipeData.IsFavorite = shouldBecomeFavorite;
			recipeCompound.UpdateFavoritesButtons();
			UpdateBody();
			xmlLoader.FetchAsync($"{paths.RecipeFavoriteUrl}&recipe_id={recipeData.Id}&state={(shouldBecomeFavorite ? "1" : "0")}", xDocument =>
				{
					var error = xDocument?.Root?.Attribute("error")?.Value != "0";
					if (error)
					{
						recipeData.IsFavorite = !shouldBecomeFavorite;
						recipeCompound.UpdateFavoritesButtons();
						UpdateBody();
					}
				}, error => Convergence.Ask<IMessageDisplay>().ShowMessage(error));
		}

		private void OnEnable()
		{
			// Any leftover coroutines are stopped, then the clock resumes from its stored
			// enumerator if one is running.
			StopAllCoroutines();
			if (allRecipesTimeCoroutine != null)
			{
				StartCoroutine(allRecipesTimeCoroutine);
			}
		}

		/// <summary>
		/// Redraws the remaining total time every 0.25 seconds. When it reaches 0 or less, it
		/// reloads unless a load is already running, and then ends.
		/// </summary>
		private IEnumerator TimerUpdate()
		{
			while (true)
			{
				if (craftDataRoot.AllRecipesTime > 0)
				{
					bindings.ClockTimeTextField.text = localizationService.LocalizeTimeSpanAbbreviated(TimeSpan.FromSeconds(craftDataRoot.AllRecipesTime));
				}
				else
				{
					if (!isDataLoading)
					{
						Refresh(false);
					}

					break;
				}

				yield return wait;
			}
		}

		/// <summary>
		/// Returns every existing slot to the factory. The dictionary is cleared afterwards because
		/// it cannot change during the loop.
		/// </summary>
		private void DisposeRecipes()
		{
			foreach (var recipeCompound in recipeDataToVisibleRecipeGameObject.Values)
			{
				recipesFactory.DisposeOfRecipe(recipeCompound);
			}

			recipeDataToVisibleRecipeGameObject.Clear();
		}

		/// <summary>
		/// Stops the clock, releases any UI block left from a pending item-model fetch, stops all
		/// timers and returns all slots. The loaded data and selection are kept.
		/// </summary>
		public void HandleUiClose()
		{
			StopAllCoroutines();
			Convergence.AskAll<IUIBlocker>().ForEach(responder => responder.UnblockUI());
			craftDataRoot?.StopTweeningTimers();
			allRecipesDatas?.ForEach(data => data.StopTweeningTimers());
			DisposeRecipes();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Async callbacks check this flag before touching the view.
			isDestroyed = true;
		}
	}
}
