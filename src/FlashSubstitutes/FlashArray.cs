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

        public static explicit operator object[](FlashArray array) => array?.ToArray();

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

        private readonly Dictionary<string, object> _named = new Dictionary<string, object>();

        /// <summary>A value under a name (Flash's arrays are objects too): null for a name never set.</summary>
        public dynamic this[string name]
        {
            get => name != null && _named.TryGetValue(name, out var value) ? value : null;
            set => _named[name] = value;
        }

        public uint Push(object value)
        {
            _items.Add(value);
            return Length;
        }

        /// <summary>Removes the first value and gives it (null when empty).</summary>
        public dynamic Shift()
        {
            if (_items.Count == 0) return null;
            var first = _items[0];
            _items.RemoveAt(0);
            return first;
        }

        /// <summary>Removes deleteCount values from start (as many as there are) and gives them.</summary>
        public FlashArray Splice(int start, uint deleteCount)
        {
            var count = (int) System.Math.Min(deleteCount, (uint) System.Math.Max(_items.Count - start, 0));
            var removed = new FlashArray(_items.GetRange(start, count).ToArray());
            _items.RemoveRange(start, count);
            return removed;
        }

        public FlashArray Slice() => new FlashArray(_items.ToArray());

        public string join(string separator = ",") => string.Join(separator, _items);

        public IEnumerator<object> GetEnumerator()
        {
            foreach (var item in _items)
                if (item != null)
                    yield return item;
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
