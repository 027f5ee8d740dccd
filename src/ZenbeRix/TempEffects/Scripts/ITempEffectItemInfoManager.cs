/*
 * Contract for showing and closing a hint or a window about an item, and for checking availability
 * against a list of item models.
 */
using System.Collections.Generic;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;

namespace ZenbeRix.TempEffects.Scripts
{
    public interface ITempEffectItemInfoManager
    {
        void ShowHint(IItem item);
        void CloseHint();
        void ShowWindow(IItem item);
        void CloseWindow();
        void CheckAvailable(List<IItemModel> availableModels);
    }
}
