/*
 * Contract for a window in which a quantity of an item is chosen. Its accept callback receives two
 * item models, and its cancel callback is optional.
 */
using System;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;

namespace ZenbeRix.ItemCount.Scripts
{
    public interface IItemCountWindow
    {
        void Set(string titleLabel,
            Action<IItemModel, IItemModel> acceptHandler, Action cancelHandler = null);

        void SetDescription(string descriptionLabel);

        void SetItem(IItemModel model, bool overrideStepper = false, int min = -1, int max = -1, int current = -1);
    }
}
