/*
 * Fills a pack purchase window. Set shows the description, stores the purchase URL and fetches
 * item models for the given ids, spawning a pooled item view under the item group for each model.
 * Start localizes the buy label and hooks the button. Buy requests the stored URL: on success it
 * refreshes the player model and raises OnBought, and otherwise it shows the error. OnDestroy
 * returns the spawned views to the pool.
 */
using System;
using System.Collections.Generic;
using ZenbeRix.Common.Universal;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.NewbiePack.Scripts
{
    public partial class NewbiePackWindowCompound : MonoBehaviour, INewbiePackWindow
    {
        [SerializeField] private NewbiePackWindowBindings _bindings;

        private readonly List<IItem> _items = new List<IItem>();
        
        private int _cost;
        private string _buyUrl;
        
        public event Action OnBought;

        private void Start()
        {
            _bindings.BuyButtonLabel.text = Shortcuts.Localization.GetLocalizedString("formManager.buy_pack");
            _bindings.BuyButton.onClick.AddListener(OnBuyButtonClicked);
        }

        private void OnDestroy()
        {
            _items.ForEach(i => Shortcuts.ItemsFactory.ReturnItemToPool(i));
        }
        
        public void Set(string description, List<(long artId, int amount)> arts, int cost, string buyUrl)
        {
            _bindings.TitleLabel.text = description;
            _cost = cost;
            _buyUrl = buyUrl;

            var ids = new List<long>();
            arts.ForEach(art => ids.TryAdd(art.artId));
            Shortcuts.ItemsInfoProvider.FetchItemModelsForItemArticuleIds(ids.ToArray(), (models) =>
            {
                foreach (var model in models)
                {
                    // If an id appears twice in arts, Find returns the first entry, so its amount
                    // is the one used.
                    var art = arts.Find(a => model.ArticuleId == a.artId);

                    model.Amount = art.amount;
                    _items.Add(Shortcuts.ItemsFactory.ProduceRegularItemFromPool(model, _bindings.ItemsGroup.transform));
                }
            });
        }

        private void Buy()
        {
            LoadingUtils.Get<ErrorRoot>(_buyUrl, data =>
            {
                if (data.HasError)
                    OnGetError(data.Error);
                else
                {
                    Shortcuts.CurrentPlayerModelUpdater.UpdateCurrentPlayerModel();
                    OnBought?.Invoke();
                }
            }, OnGetError);
        }

        private void OnGetError(string errorMessage)
        {
            // Unity's overloaded == treats a destroyed component as null, so callbacks that arrive
            // after the window is destroyed or hidden are dropped quietly.
            if (this == null || gameObject == null
                             || gameObject.activeSelf == false)
            {
                return;
            }
            
            Shortcuts.MessageDisplay.ShowMessage(errorMessage);
        }
    }
}
