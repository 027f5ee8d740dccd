using System.Collections;
using System.Collections.Generic;

namespace FlashSubstitutes
{
    /// <summary>
    /// The program's substitute for Flash's Array: a list that grows when an index past its end is set, reads
    /// null where nothing was set, and enumerates the values that were set (Flash's for each skips the holes).
    /// </summary>
    public class FlashArray : IEnumerable<object>
    {
        private readonly List<object> _items = new List<object>();

        public FlashArray(params object[] items)
        {
            if (items != null) _items.AddRange(items);
        }

        public static explicit operator FlashArray(object[] items) => new FlashArray(items);

        public object[] ToArray() => _items.ToArray();

        public void Add(object value) => _items.Add(value is FlashArray array ? array.ToArray() : value);

        public uint Length => (uint) _items.Count;

        public dynamic this[int index]
        {
            get => index >= 0 && index < _items.Count ? _items[index] : null;
            set
            {
                while (_items.Count <= index) _items.Add(null);
                _items[index] = value;
            }
        }

        public dynamic this[uint index]
        {
            get => this[(int) index];
            set => this[(int) index] = value;
        }

        public uint Push(object value)
        {
            _items.Add(value);
            return Length;
        }

        public IEnumerator<object> GetEnumerator()
        {
            foreach (var item in _items)
                if (item != null)
                    yield return item;
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
