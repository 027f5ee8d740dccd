/*
 * Exposes an event that carries the IItem whose context button was clicked.
 */
using System;
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Interfaces.UI.ItemWorks
{
    public interface IItemContextButtonClickNotifier
    {
        event Action<IItem> OnItemContextButtonClick;
    }
}
