/*
 * Exposes an event that passes along the IItem whose context button was clicked.
 */
using System;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Abstractions.UI.ItemWorks
{
    public interface IItemContextButtonClickNotifier
    {
        event Action<IItem> OnItemContextButtonClick;
    }
}
