/*
 * Declares a ScriptableObject asset type, created from the asset menu, that carries chosen
 * ContextMenuAction values without keeping state, and a serializable container for subscribers to
 * such values.
 */
using System;
using UnityEngine;

namespace VelroLix
{
    

    [CreateAssetMenu(menuName = "TMagic/Values/Reactive Stateless/" + nameof(ChatContextMenuActionReactiveStatelessValue), fileName = nameof(ChatContextMenuActionReactiveStatelessValue), order = 0)]
    public class ChatContextMenuActionReactiveStatelessValue : ReactiveStatelessValueBase<Chat.ContextMenuAction>
    {
    }
    
    [Serializable]
    public class ChatContextMenuActionReactiveValueSubscriberInterfaceContainer : IUnifiedContainer<IReactiveValueSubscriberInterface<Chat.ContextMenuAction>>
    {
    }
    
}
