/*
 * Drives the bonus sets screen. Start reads its parts from the BonusSetsBindings component, sets
 * localized labels and relays clicks and filter changes from the list, filter and item groups
 * through this view's own events. Callers then push data in through the Set methods and show or
 * hide the item hint. Every method except BlockUI reads _bindings, so those calls need Start to
 * have run. SetMain also needs SetTabs to have created at least one tab.
 */
using System;
using System.Collections.Generic;
using ZenbeRix.Scripts.BonusSets;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Data.Item;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;
using Prividex.Code.Common.UI.Extension;
using Prividex.Code.Common.UI.Tabs;
using Prividex.Code.Modules.UI.ItemWorks.Item.Content;
using Prividex.Code.Modules.UI.ItemWorks.ItemInfo.Abstractions;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.Scripts.BonusSets
{
    public class BonusSetsView : ConvergedMonoBehaviour
    {
        private   IGlobalPreloader      _globalPreloader;
        private   IRawLocalizationDataProvider    _localization;
        private   List<Tab>             _tabs = new List<Tab>();
        private   BonusSetsBindings     _bindings;
        
        /// <summary>
        /// Reads through _bindings, so it is only usable after Start has assigned it.
        /// </summary>
        public List<ToggleType>         ActiveToggles   => _bindings.FiltersGroup.ActiveToggles;

        public event Action<string>                                 OnBonusTypeTabChoosed;
        public event Action<BonusSetCompound>                       OnSetClicked;
        public event Action<BonusSubLevelCompound>                  OnSubLevelClicked;
        public event Action<BonusSubSetCompound>                    OnSubSetClicked;
        public event Action<List<ToggleType>>                       OnTogglesSelected;
        public event Action<IItemModel>                             OnItemInfoButtonClicked;

        void Start()
        {
            _globalPreloader    = Convergence.Ask<IGlobalPreloader>();
            _localization       = Convergence.Ask<IRawLocalizationDataProvider>();

            _bindings = GetComponent<BonusSetsBindings>();
            // The list group forwards to this view's events as they stand when raised, so handlers
            // subscribed after Start are reached too.
            _bindings.ListGroup.OnSetClicked            = set => OnSetClicked?.Invoke(set);
            _bindings.ListGroup.OnSubLevelClicked       = subLevel => OnSubLevelClicked?.Invoke(subLevel);
            _bindings.ListGroup.OnSubSetClicked         = subSet => OnSubSetClicked?.Invoke(subSet);
            // Filter and item events are chained with += to handlers that forward to this view's
            // events as they stand when raised.
            _bindings.FiltersGroup.OnTogglesSelected    += toggles => OnTogglesSelected?.Invoke(toggles);
            _bindings.ItemsGroup.OnItemInfoButtonClicked+= item => OnItemInfoButtonClicked?.Invoke(item);
            
            _bindings.TitleLabel.text                   = _localization.GetLocalizedString("bonusset.title");
            _bindings.HasItemFromSetToggleLabel.text    = _localization.GetLocalizedString("bonusset.toggle_hasItem");

            // The description area starts hidden and only SetItems shows it again.
            _bindings.DescriptionGroup.SetActive(false);

            // The hint starts invisible and ignores clicks until ShowItemHint is called.
            HideItemHint();
        }

        public void BlockUI(bool value)
        {
            // The preloader is fetched here when it is still missing, so BlockUI also works when
            // it is called before Start.
            if (_globalPreloader == null)
                _globalPreloader = Convergence.Ask<IGlobalPreloader>();

            // True starts a loading block on the global preloader and false ends it, so calls
            // should come in matching pairs.
            if (value)
                _globalPreloader.LoadBegin();
            else
                _globalPreloader.LoadEnd();
        }

        /// <summary>
        /// Each call appends one tab per title to the tab group and subscribes one more activation
        /// handler.
        /// </summary>
        public void SetTabs(List<string> tabs)
        {
            foreach (var tabTitle in tabs)
            {
                var newTab = Instantiate<Tab>(_bindings.TabPrototype, _bindings.TabGroup.transform);
                newTab.GetComponent<BonusSetTabCompound>().Title    = tabTitle;
                newTab.TabGroup                                     = _bindings.TabGroup;

                _tabs.Add(newTab);
            }

            _bindings.TabGroup.OnTabActivation += tab =>
            {
                // Switching tabs clears the description and hint of the previous selection before
                // the new tab's title is passed on.
                _bindings.DescriptionGroup.SetActive(false);
                HideItemHint();
                OnBonusTypeTabChoosed?.Invoke( tab.GetComponent<BonusSetTabCompound>().Title );
            };

            // Forces the horizontal layout to place the new tabs right away. The layout group is
            // then disabled, so it no longer moves them.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_bindings.TabGroup.GetComponent<RectTransform>());

            _bindings.TabGroup.GetComponent<HorizontalLayoutGroup>().enabled = false;
        }

        public void SetMain()
        {
            // Throws if SetTabs has not added any tab, because the first tab is taken by index.
            _tabs[0].Activate(true);

            // The main transform is set back to unit scale after the first tab is activated.
            _bindings.MainTransform.localScale = Vector3.one;
        }

        public void SetList(List<BonusSetsXmlStructures.ShortBonusSetInfo> sets)
        {
            _bindings.ListGroup.UpdateView(sets);
        }

        public void SetItems(Dictionary<BonusSetsXmlStructures.BonusSubSetItem, FullItemData> items)
        {
            // Shows the description area, which Start and each tab switch hide.
            _bindings.DescriptionGroup.SetActive(true);
            
            _bindings.ItemsGroup.UpdateView(items);
        }

        public void SetStats(FullItemData bonusSubSetItem)
        {
            _bindings.StatsGroup.UpdateView(bonusSubSetItem);
        }

        public void ShowItemHint(IItemModel itemModel)
        {           
            _bindings.ItemHint.Run(itemModel, null, ItemInfoModes.Hint);

            // Full alpha with raycasts on shows the hint and lets it take clicks. HideItemHint
            // reverses both while the container stays active.
            _bindings.ItemHintContainer.GetComponent<CanvasGroup>().alpha               = 1.0f;
            _bindings.ItemHintContainer.GetComponent<CanvasGroup>().blocksRaycasts      = true;
        }

        public void HideItemHint()
        {
            _bindings.ItemHintContainer.GetComponent<CanvasGroup>().alpha          = 0.0f;
            _bindings.ItemHintContainer.GetComponent<CanvasGroup>().blocksRaycasts = false;
        }
    }
}
