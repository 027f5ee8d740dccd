using System.Collections.Generic;
using UnityEngine;

namespace ZenbeRix.Common.Universal
{
    /// <summary>
    /// A list view's own pool of copies of one prototype under one parent: the first entries shown (busy), the
    /// rest kept hidden for later (free).
    /// </summary>
    public class LocalPool<T> where T : Component
    {
        private readonly T _prototype;
        private readonly Transform _parent;

        public List<T> BusyList { get; } = new List<T>();
        public List<T> FreeList { get; } = new List<T>();

        public LocalPool(T prototype, Transform parent)
        {
            _prototype = prototype;
            _parent = parent;
        }

        /// <summary>
        /// Shows that many copies, reusing free ones before cloning the prototype; the surplus is hidden.
        /// </summary>
        public void SetShowingAmount(int amount)
        {
            while (BusyList.Count > amount)
            {
                var item = BusyList[BusyList.Count - 1];
                BusyList.RemoveAt(BusyList.Count - 1);
                item.gameObject.SetActive(false);
                FreeList.Add(item);
            }

            while (BusyList.Count < amount)
            {
                T item;
                if (FreeList.Count > 0)
                {
                    item = FreeList[FreeList.Count - 1];
                    FreeList.RemoveAt(FreeList.Count - 1);
                }
                else
                    item = Object.Instantiate(_prototype, _parent);
                item.gameObject.SetActive(true);
                BusyList.Add(item);
            }
        }
    }
}
