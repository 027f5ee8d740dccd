/*
 * Pairs an item model with its ExpirySeconds, read once at construction, so later changes to the
 * model's value are not reflected here.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;

namespace ZenbeRix.TempEffects.Scripts
{
    public class ExpiryCacheWrappedModel
    {
        public IItemModel Model { get; }

        public long ExpirySeconds { get; }

        public ExpiryCacheWrappedModel(IItemModel model)
        {
            Model = model;

            ExpirySeconds = model.ExpirySeconds;
        }
    }
}
