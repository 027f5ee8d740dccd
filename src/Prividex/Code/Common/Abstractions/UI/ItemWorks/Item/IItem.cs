/*
 * A pooled item UI object exposing its Unity objects, a settable model with an OnModelSet event,
 * its view, toggling and context button notifier. Through IItemModelProvider it also returns the
 * model by method. Both members marked obsolete should be avoided; ReleaseToPool's attribute
 * points callers to the factory's return-to-pool method.
 */
using System;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;

namespace Prividex.Code.Common.Abstractions.UI.ItemWorks.Item
{
    public interface IItem : IItemModelProvider
    {
        event Action OnModelSet;
        GameObject GameObject { get; }
        RectTransform RectTransform { get; }
        Transform Transform { get; }
        IItemModel Model { get; set; }
        IItemView View { get; }
        IItemToggling Toggling { get; }
        IItemContextButtonClickNotifier ContextButtonClickNotifier { get; }
        [Obsolete("This method is obsolete and may become deprecated.")]
        bool IsChildOrGrandChildOfUi(Uis ui);
        [Obsolete("This method is obsolete and may become deprecated. Use factory return to pool method instead.")]
        void ReleaseToPool();
    }
}
