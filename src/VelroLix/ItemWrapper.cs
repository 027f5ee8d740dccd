/*
 * Wraps a pooled item and re-raises its context-button click as OnClick with the item. The handler
 * is stored in a field because ReleaseToPool must remove that same delegate from the item's
 * notifier before returning the item to the pool.
 */
using System;
using UnityEngine;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;

namespace VelroLix
{
    public class ItemWrapper
    {
        public readonly IItem Item = null;
        public event Action<IItem> OnClick = null;

        private readonly Action<IItem> _clickHandler;


        public ItemWrapper(IItem item)
        {
            this.Item = item;
            _clickHandler = (it) => onCLick();
            item.GameObject.GetComponent<IItemContextButtonClickNotifier>().OnItemContextButtonClick += _clickHandler;
        }


        private void onCLick()
        {
            this.OnClick?.Invoke(this.Item);
        }

        public void ReleaseToPool()
        {
            this.Item.GameObject.GetComponent<IItemContextButtonClickNotifier>().OnItemContextButtonClick -= _clickHandler;
            this.Item.ReleaseToPool();
        }
    }
}
