/*
 * Runs the resource contribution tab. Loading happens in two steps. First the resource list is
 * fetched, then item models are requested for its article ids. Each model takes its amount from
 * the matching resource, and only then are the rows built. A confirmed contribution sends a build
 * request; on success the whole load runs again and replaces all rows, and on error a message is
 * shown instead.
 */
using System.Collections.Generic;
using ZenbeRix.Common.Universal;
using ZenbeRix.IslandBuilder.Scripts.Common;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using UnityEngine;

namespace ZenbeRix.IslandBuilder.Scripts.ResourcesTab
{
    public class IslandBuilderResourcesTab : IslandBuilderTabController
    {
        [SerializeField] private IslandBuilderResourcesTabBindings _bindings;
        
        private ResourcesTabRoot _model;
        /// <summary>
        /// Item models matched to resources, rebuilt on each load.
        /// </summary>
        private List<IItemModel> _itemModels = new List<IItemModel>();
        
        private List<IslandBuilderResourceItem> _resourceItems = new List<IslandBuilderResourceItem>();
        
        private void Start()
        {
            _bindings.AddResoursesTitleLabel.text = Shortcuts.Localization.GetLocalizedString("IslandBuild.resource_title");
            _bindings.SelfContributionLabel.text = Shortcuts.Localization.GetLocalizedString("IslandBuild.resource_self_contribution");
            _bindings.ClanWalletLabel.text = Shortcuts.Localization.GetLocalizedString("IslandBuild.resource_stock");
            
            LoadResourcesData();
        }

        public override void OnSettedTabModel()
        {
            base.OnSettedTabModel();
            
            _bindings.TitleLabel.text = TabModel.SubTitle;
            _bindings.DescriptionLabel.text = TabModel.Description;
        }

        private void LoadResourcesData()
        {
            LoadingUtils.Get<ResourcesTabRoot>("xml/island_build.php?mode=res", OnResourcesLoaded);
        }
        
        private void OnResourcesLoaded(ResourcesTabRoot data)
        {
            if (this == null || gameObject == null) return;
            
            _model = data;

            List<long> artIds = new List<long>();
            // Duplicate article ids are passed as they are, one per resource.
            _model.Res.ForEach(res => artIds.Add(res.ArtId));
            Shortcuts.ItemsInfoProvider.FetchItemModelsForItemArticuleIds(artIds.ToArray(), OnItemsLoaded);
        }
        
        private void OnItemsLoaded(List<IItemModel> itemModels)
        {
            _itemModels.Clear();
            foreach (IItemModel itemModel in itemModels)
            {
                // Models whose article id matches no resource are dropped. If several resources
                // share an id, only the first one's amount is used.
                Res res = _model.Res.Find(r => r.ArtId == itemModel.ArticuleId);
                if (res != null)
                {
                    itemModel.Amount = res.Amount;
                    _itemModels.Add(itemModel);
                }
            }
            
            UpdateView();
            _bindings.SelfRectTransform.localScale = Vector3.one;
        }

        private void UpdateView()
        {
            _bindings.SelfContributionMoneyLabel.text = _model.ResUserIncome;
            _bindings.ClanWalletGroupMoneyLabel.text = _model.ResClanIncome;

            // Clears the rows from an earlier load. The item shown in each row goes back to the
            // pool before the row is destroyed, so reloads after a contribution do not pile up
            // rows.
            _resourceItems.ForEach(ri => {
                if (ri.Item != null) Shortcuts.ItemsFactory.ReturnItemToPool(ri.Item);
                Destroy(ri.gameObject);
            });
            _resourceItems.Clear();
            foreach (Res res in _model.Res)
            {
                IslandBuilderResourceItem item = Instantiate(_bindings.ResourcesItem, _bindings.ResourcesGroup);
                // Find yields null when no item model was returned for this article id, and the
                // row receives that null.
                item.SetModels(res, _itemModels.Find(i => i.ArticuleId == res.ArtId));
                item.OnPutButtonClicked += OnPutButtonClicked;
                _resourceItems.Add(item);
            }
        }
        
        private void OnPutButtonClicked(IItemModel itemModel, Res resModel, int selectedAmount)
        {
            Shortcuts.YesNoWindow.Show(
                Shortcuts.Localization.GetLocalizedString("IslandBuild.contribution_question"),
                $"{itemModel.Title} {selectedAmount} {Shortcuts.Localization.GetLocalizedString("IslandBuild.contribution_count")}",
                Shortcuts.Localization.GetLocalizedString("buttons.follow"),
                Shortcuts.Localization.GetLocalizedString("buttons.close"),
                () => {
                    // Runs only after confirmation. The request carries the resource id, the
                    // article id and the chosen amount, for example res_id 5, res_art_id 100 and
                    // res_count 3.
                    LoadingUtils.Get<ErrorRoot>($"xml/island_build.php?mode=build&sub_mode=res_build&res_id={resModel.Id}&res_art_id={resModel.ArtId}&res_count={selectedAmount}", (data) => {
                        if (data.HasError)
                            Shortcuts.MessageDisplay.ShowMessage(data.Error);
                        else
                            LoadResourcesData();
                    });
                });
        }
    }
}
