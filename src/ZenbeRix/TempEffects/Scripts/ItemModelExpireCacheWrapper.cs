/*
 * Turns a sequence of item models into wrappers that keep each model's expiry as it was at wrap
 * time, and turns them back into a plain model list.
 */
using System.Collections.Generic;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;

namespace ZenbeRix.TempEffects.Scripts
{
    public class ItemModelExpireCacheWrapper
    {
        public List<ExpiryCacheWrappedModel> WrappedModels { get; } = new List<ExpiryCacheWrappedModel>();

        public void Wrap(IEnumerable<IItemModel> models)
        {
            // Each call replaces the earlier wrappers instead of appending to them, and duplicate
            // models in the input stay as separate entries.
            WrappedModels.Clear();
            
            foreach (IItemModel model in models)
            {
                WrappedModels.Add(new ExpiryCacheWrappedModel(model));
            }
        }

        public List<IItemModel> Expand()
        {
            var expanded = new List<IItemModel>();

            WrappedModels.ForEach(wrap => expanded.Add(wrap.Model));

            return expanded;
        }
    }
}
