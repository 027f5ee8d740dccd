using System;
using System.Collections.Generic;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Interfaces.UI.Inventory;
using UnityEngine;

namespace Start
{
    /// <summary>
    /// Stands in the Game scene for the inventory's INewInventoryItemsMarker, which FrameController asks for without
    /// a null check, until the inventory part (140) comes in: it marks no item new.
    /// </summary>
    internal class NoNewItemsMarker : MonoBehaviour, INewInventoryItemsMarker
    {
        [SerializeField] private AbstractConvergence convergence;

        public event Action OnChange { add { } remove { } }

        private void Awake() => convergence.Register(this);

        private void OnDestroy() => convergence?.Unregister(this);

        public List<long> GetNewItemsIdsList() => new List<long>();

        public void SetItemAsNoLongerNew(long itemId) { }

        public void SetItemsAsNoLongerNew(List<long> itemIds) { }
    }
}
