/*
 * View events: a plain click, and a long-press preprocessing hook that carries PointerEventData.
 */
using System;
using UnityEngine.EventSystems;

namespace Prividex.Code.Common.Abstractions.UI.ItemWorks.Item
{
    public interface IItemView
    {
        event Action OnClick;
        event Action<PointerEventData> OnLongPressPreprocess;
    }
}
