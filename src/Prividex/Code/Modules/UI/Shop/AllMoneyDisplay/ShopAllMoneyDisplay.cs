/*
 * Shows the shop's pay items as one prefab view per item and rebuilds them whenever the model
 * raises OnPayItemsSet. Start and SetModel may arrive in either order: whichever runs second calls
 * Proceed, which subscribes to the event and builds the list once straight away.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.UI;
using Prividex.Code.Modules.UI.Shop.Instance;
using System.Collections.Generic;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Shop.AllMoneyDisplay
{
    class ShopAllMoneyDisplay : MonoBehaviour
    {
        [SerializeField] GameObject payItemPrefab = default;
        [SerializeField] GameObject payItemsContainer = default;

        ShopInstanceModel model;
        bool isStarted;
        List<GameObject> payItems;

        void Start()
        {
            // The list is created here, so Proceed must not run before Start; the isStarted flag
            // makes SetModel wait until then.
            payItems = new List<GameObject>();
            isStarted = true;
            if (model != null)
            {
                Proceed();
            }
        }

        internal void SetModel(ShopInstanceModel shopModel)
        {
            model = shopModel;

            if (isStarted)
            {
                Proceed();
            }
        }

        void Proceed()
        {
            model.OnPayItemsSet += UpdatePayItems;
            UpdatePayItems();
        }

        void UpdatePayItems()
        {
            // Destroys every view built earlier before rebuilding, so a repeated event leaves no
            // stale entries; a null PayItems leaves the container empty.
            payItems.ForEach(Destroy);
            payItems.Clear();
            if(model.PayItems != null)
            {
                foreach (IItemModel payItem in model.PayItems)
                {
                    GameObject newPayItem = Instantiate(payItemPrefab, payItemsContainer.transform);
                    var view = newPayItem.GetComponent<IItem>();
                    view.Model = payItem;
                    payItems.Add(newPayItem);
                }
            }
            
        }
    }
}
