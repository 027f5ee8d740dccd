/*
 * Shows item icons for (articule id, amount) pairs by fetching their models asynchronously and
 * producing pooled item views under this object's RectTransform. Hide returns every shown view to
 * the pool, and Show always calls it first, so each Show replaces the previous set.
 */
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces.UI.ItemWorks;
using UnityEngine;

namespace VelroLix
{
    public class ItemsBag : ConvergedMonoBehaviour
    {
        private List<GameObject> _showedItems = new List<GameObject>();

        public void Show(params(int articuleId, int amount)[] input)
        {
            Hide();

            var itemsFactory = Convergence.Ask<IItemsFactory>();

            var request = Convergence.Ask<IItemsInfoProvider>();

            // Ids are widened to long for the request; the callback may run later, after this
            // object is destroyed.
            request.FetchItemModelsForItemArticuleIds(input.Select(pair => (long)pair.articuleId).ToArray(), (models) => 
            {
                // Unity's overloaded null check also catches a destroyed component, so late
                // callbacks do nothing.
                if (this == null || this.gameObject == null)
                    return;

                var parent = GetComponent<RectTransform>();

                if (parent == null)
                    return;

                for (int i = 0; i < input.Length; i++)
                {
                    // First throws if no returned model matches an input id; the amount is written
                    // onto the fetched model before the view is produced.
                    var targetModel = models.Where(m => m.ArticuleId == input[i].articuleId).First();
                    targetModel.Amount = input[i].amount;

                    var itemRepresentation = itemsFactory.ProduceRegularItemFromPool(targetModel, parent);
                    _showedItems.Add(itemRepresentation.GameObject);
                }
            });
        }

        internal void Hide()
        {
           Run();

            var itemsFactory = Convergence.Ask<IItemsFactory>();

            // Views go back to the pool before the list is cleared, so none are left tracked or
            // orphaned.
            for(int i = 0; i < _showedItems.Count; i++)
                itemsFactory.ReturnItemToPool(_showedItems[i]);

            _showedItems.Clear();
        }
    }
}
