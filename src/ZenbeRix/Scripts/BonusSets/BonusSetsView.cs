/*
 * Drives the bonus-sets screen. On Start it wires the list, filter and item groups' callbacks to
 * its own public events, sets the localized title texts, and hides the description and item hint.
 * A controller then supplies data through SetTabs, SetMain, SetList, SetItems and SetStats;
 * SetTabs must run before SetMain, because SetMain activates the first tab that SetTabs stored.
 * Choosing a tab hides the description and hint and raises OnBonusTypeTabChoosed with that tab's
 * title. BlockUI calls the global preloader only when the blocked state actually changes.
 */
using System;
using System.Collections.Generic;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.UI.Tabs;
using Prividex.Code.Modules.UI.ItemWorks.ItemInfo.Abstractions;
using Prividex.Code.Modules.UI.UiContext.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Shortcuts = ZenbeRix.Common.Universal.Shortcuts;

namespace ZenbeRix.Scripts.BonusSets
{
	//*************************************************************************************************
	//*************************************************************************************************
	//*************************************************************************************************
	public class BonusSetsView : MonoBehaviour
	{
		[SerializeField]
		private BonusSetsBindings _bindings;
		
		/// <summary>
		/// Reports the value given to the last BlockUI call; it is false before any call.
		/// </summary>
		public bool IsUiBlocking => _isUiBlocking;
		/// <summary>
		/// Holds the titles from the last SetTabs call, so it is null until then; tab i shows title
		/// i.
		/// </summary>
		private List<string> _tabTitles;
		/// <summary>
		/// The prototype is stored first and its clones follow it, so index 0 is always the
		/// prototype itself.
		/// </summary>
		private List<Tab> _tabs = new List<Tab>();
		private bool _isUiBlocking;
		
		public List<ToggleType> ActiveToggles => _bindings.FiltersGroup.ActiveToggles;
		
		public event Action<string> OnBonusTypeTabChoosed;
		public event Action<BonusSetCompound> OnSetClicked;
		public event Action<BonusSubLevelCompound> OnSubLevelClicked;
		public event Action<BonusSubSetCompound> OnSubSetClicked;
		public event Action<List<ToggleType>> OnTogglesSelected;
		public event Action<IItemModel> OnItemInfoButtonClicked;

		//*************************************************************************************************
		//*************************************************************************************************
		//*************************************************************************************************
		private void Start()
		{
			// The groups forward to these events as they stand when raised, so handlers added
			// after Start are reached too.
			_bindings.ListGroup.OnSetClicked = set => OnSetClicked?.Invoke(set);
			_bindings.ListGroup.OnSubLevelClicked = subLevel => OnSubLevelClicked?.Invoke(subLevel);
			_bindings.ListGroup.OnSubSetClicked = subSet => OnSubSetClicked?.Invoke(subSet);
			// The filter and item callbacks are added with +=, while the list-group callbacks
			// above are assigned and so replace any callback set before.
			_bindings.FiltersGroup.OnTogglesSelected += toggles => OnTogglesSelected?.Invoke(toggles);
			_bindings.ItemsGroup.OnItemInfoButtonClicked += item => this.OnItemInfoButtonClicked?.Invoke(item);
			_bindings.TitleLabel.text = Shortcuts.Localization.GetLocalizedString("bonusset.title");
			_bindings.HasItemFromSetToggleLabel.text = Shortcuts.Localization.GetLocalizedString("bonusset.toggle_hasItem");
			
			_bindings.DescriptionGroup.SetActive(false);
			HideItemHint();
		}
		
		//*************************************************************************************************
		//*************************************************************************************************
		//*************************************************************************************************
		public void BlockUI(bool value)
		{
			// Only a change of state reaches the preloader. For example, BlockUI(true),
			// BlockUI(true), BlockUI(false) gives one LoadBegin and one LoadEnd.
			if (value && !_isUiBlocking) Shortcuts.GlobalPreloader.LoadBegin();
			else if (!value && _isUiBlocking) Shortcuts.GlobalPreloader.LoadEnd();

			_isUiBlocking = value;
		}
		
		
		//*************************************************************************************************
		//*************************************************************************************************
		//*************************************************************************************************
		public void SetTabs(List<string> tabs)
		{
			_tabTitles = tabs;
			// The Contains check stops the prototype being added a second time when SetTabs runs
			// again.
			if (!_tabs.Contains(_bindings.TabPrototype)) _tabs.Add(_bindings.TabPrototype); // for deactivate Prototype

			int targetAmount = _tabTitles.Count;
			while (_tabs.Count < targetAmount)
			{
				// Clones are parented to the tab group. With three titles, _tabs becomes the
				// prototype plus two clones. Extra tabs from an earlier, longer call are kept, not
				// destroyed.
				_tabs.Add(Instantiate(_bindings.TabPrototype, _bindings.TabGroup.transform));
			}

			// Tabs beyond the title count are hidden; only the first
			// targetAmount are refreshed.
			for (int i = 0; i < targetAmount; i++)
			{
				_tabs[i].SetText(_tabTitles[i]);
				_tabs[i].gameObject.SetActive(true);
			}
			for (int i = targetAmount; i < _tabs.Count; i++)
			{
				_tabs[i].gameObject.SetActive(false);
			}

			// The handler finds a tab's title from the tab's position in _tabs. This works because
			// titles were given to the tabs in that same order.
			_bindings.TabGroup.OnTabActivation += (tab) =>
			{
				_bindings.DescriptionGroup.SetActive(false);
				HideItemHint();
				OnBonusTypeTabChoosed?.Invoke(_tabTitles[_tabs.IndexOf(tab)]);
			};

			// The layout is rebuilt at once so the tabs are placed by their new texts. The
			// horizontal layout group is then disabled so it no longer moves them.
			LayoutRebuilder.ForceRebuildLayoutImmediate(_bindings.TabGroupRectTransform);
			_bindings.TabGroupHorizontalLayout.enabled = false;
		}

		//*************************************************************************************************
		//*************************************************************************************************
		//*************************************************************************************************
		public void SetMain()
		{
			// _tabs[0] exists only after SetTabs has run; before that the list is empty and this
			// index throws.
			_tabs[0].Activate(true);
			_bindings.MainTransform.localScale = Vector3.one;
		}
		//*************************************************************************************************
		//*************************************************************************************************
		//*************************************************************************************************
		public void SetList(List<BonusSetsXmlStructures.ShortBonusSetInfo> sets)
		{
			_bindings.ListGroup.UpdateView(sets);
		}
		//*************************************************************************************************
		//*************************************************************************************************
		//*************************************************************************************************
		public void SetItems(Dictionary<BonusSetsXmlStructures.BonusSubSetItem, IItemModel> items)
		{
			// Showing items also reveals the description group, which Start and every tab choice
			// hide again.
			_bindings.DescriptionGroup.SetActive(true);
			_bindings.ItemsGroup.UpdateView(items);
		}
		//*************************************************************************************************
		//*************************************************************************************************
		//*************************************************************************************************
		public void SetStats(IItemModel bonusSubSetItem)
		{
			_bindings.StatsGroup.UpdateView(bonusSubSetItem);
		}
		//*************************************************************************************************
		//*************************************************************************************************
		//*************************************************************************************************
		public void ShowItemHint(IItemModel itemModel)
		{
			// The hint runs in Hint mode with only the item model and an empty list of extra
			// contexts.
			_bindings.ItemHint.Run(
				new ItemInfoContext {
					ItemModel = itemModel
				}, new List<IAbstractUiContext>(), ItemInfoModes.Hint);
			// The hint is shown and hidden through the canvas group's alpha and raycast blocking,
			// so its GameObject stays active; HideItemHint undoes both settings.
			_bindings.ItemHintContainerCanvasGroup.alpha = 1f;
			_bindings.ItemHintContainerCanvasGroup.blocksRaycasts = true;
		}
        
		public void HideItemHint()
		{
			_bindings.ItemHintContainerCanvasGroup.alpha = 0f;
			_bindings.ItemHintContainerCanvasGroup.blocksRaycasts = false;
		}
	}
}
