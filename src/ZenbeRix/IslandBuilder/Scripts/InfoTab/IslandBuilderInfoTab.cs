/*
 * Builds the info tab. On Start it requests the info data, and when the data arrives it creates
 * one tab button and one cloned scroll view per building, then fills each scroll view with one
 * level row per build level. A coroutine then freezes the tab layout and activates the first tab.
 * Textures loaded by the rows are forwarded to SaveTexture.
 */
using System.Collections;
using System.Collections.Generic;
using ZenbeRix.Common.Universal;
using ZenbeRix.IslandBuilder.Scripts.Common;
using Prividex.Code.Common.UI.Tabs;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.IslandBuilder.Scripts.InfoTab
{
    public class IslandBuilderInfoTab : IslandBuilderTabController
    {
        [SerializeField] private IslandBuilderInfoTabBindings _bindings;
        
        private InfoTabRoot _model;
        
        private List<Tab> _tabs = new List<Tab>();
        
        private void Start()
        {
            LoadingUtils.Get<InfoTabRoot>("xml/island_build.php?mode=info", OnInfoLoaded);
        }
        
        public override void OnSettedTabModel()
        {
            base.OnSettedTabModel();
            
            _bindings.DescriptionLabel.text = TabModel.Description;
        }
        
        private void OnInfoLoaded(InfoTabRoot data)
        {
            // Unity's overloaded equality treats a destroyed component as null, so a response that
            // arrives after the tab was destroyed is ignored.
            if (this == null || gameObject == null) return;
            
            _model = data;
            UpdateView();
            _bindings.SelfRectTransform.localScale = Vector3.one;
        }
        
        private void UpdateView()
        {
            foreach (InfoTabBuilding building in _model.Buildings)
            {
                Tab tab = Instantiate(_bindings.TabItem, _bindings.TabGroupRectTransform);
                tab.SetText(building.Title);
                tab.gameObject.SetActive(true);
                
                // Each clone goes under the same parent as the template scroll view and is linked
                // to its tab, so that tab controls whether it is active.
                ScrollRect contentScrollRect = Instantiate(_bindings.TabContentItem, _bindings.TabContentItem.transform.parent);
                tab.LinkActivity(new []{ contentScrollRect.gameObject });
                    
                SetContent(building, contentScrollRect.content);
                
                _tabs.Add(tab);
            }
            
            StartCoroutine(RebuildView());
        }

        private IEnumerator RebuildView()
        {
            // Waits one frame so the horizontal layout group can position the new tab buttons,
            // then switches the group off, which leaves them where it put them. This step expects
            // at least one building, since it indexes the first tab.
            yield return null;
            
            _bindings.TabGroupHorizontalLayout.enabled = false;
            
            _tabs[0].Activate(true);
        }
        
        private void SetContent(InfoTabBuilding building, Transform parent)
        {
            foreach (BuildLevel model in building.BuildLevels)
            {
                IslandBuilderBuildingLevelItem item = Instantiate(_bindings.LevelItem, parent);
                item.OnLoadedTexture += SaveTexture;
                item.UpdateView(model);
            }
        }
    }
}
