/*
 * Gathers the Unity references an item's UI is bound to: a pointer event dispatcher, a context
 * interaction indicator object, and the trash, drop gift, info and custom actions buttons.
 */
using Prividex.Code.Common.MyInput;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Common.Abstractions.UI.ItemWorks.Item
{
    public interface IItemBindings
    {
        PointerEventsDispatcher PointerEventsDispatcher { get; }
        GameObject ContextInteractionIndicator { get; }
        Button TrashButton { get; }
        Button DropGiftButton { get; }
        Button InfoButton { get; }
        Button CustomActionsButton { get; }
    }
}
