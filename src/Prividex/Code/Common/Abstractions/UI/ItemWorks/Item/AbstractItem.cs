/*
 * MonoBehaviour base for an item. It exposes its GameObject and transforms, a settable model, its
 * view, toggling and a context button click notifier as abstract members that subclasses provide.
 */
using UnityEngine;

namespace Prividex.Code.Common.Abstractions.UI.ItemWorks.Item
{
    public abstract class AbstractItem : MonoBehaviour
    {
        public abstract GameObject GameObject { get; }
        public abstract RectTransform RectTransform { get; }
        public abstract Transform Transform { get; }
        public abstract IItemModel Model { get; set; }
        public abstract IItemView View { get; }
        public abstract IItemToggling Toggling { get; }
        public abstract IItemContextButtonClickNotifier ContextButtonClickNotifier { get; }
    }
}
