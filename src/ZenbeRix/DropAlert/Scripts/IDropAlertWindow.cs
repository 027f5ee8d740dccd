/*
 * Contract for a window that shows dropped rewards. It takes titles, item models, money as (type,
 * display string) pairs and arbitrary GameObjects, along with accept, cancel and close callbacks.
 */
using System;
using System.Collections.Generic;
using ZenbeRix.MoneyItem.Scripts;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using UnityEngine;

namespace ZenbeRix.DropAlert.Scripts
{
    public interface IDropAlertWindow
    {
        void SetTitles(string mainTitle, string winnerTitle = null);
        void SetAcceptButton(Action acceptHandler, string label);
        void SetCancelButton(Action cancelHandler, string label);
        void SetCloseAction(Action closeHandler);
        void SetItems(List<IItemModel> items);
        /// <summary>
        /// Money amounts arrive as display strings, not numbers, so callers format them beforehand.
        /// </summary>
        void SetMoney(List<(MoneyType type, string value)> money);
        void SetCustom(List<GameObject> customDrop);
        /// <summary>
        /// Sets the title, items, money and accept button at once.
        /// </summary>
        void Show(string title, List<IItemModel> items, List<(MoneyType type, string value)> money, Action acceptHandler, string acceptLabel);
    }
}
