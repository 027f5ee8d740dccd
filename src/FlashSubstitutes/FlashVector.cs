/*
 * A typed list that grows only through Push and the constructor; unlike FlashArray, an index
 * outside 0..Count-1 is not padded with null, since List<T>'s indexer throws
 * ArgumentOutOfRangeException.
 */
using System.Collections;
using System.Collections.Generic;

namespace FlashSubstitutes
{
    /// <summary>
    /// The program's substitute for Flash's typed Vector.
    /// </summary>
    public class FlashVector<T> : IEnumerable<T>
    {
        private readonly List<T> _items = new List<T>();

        public FlashVector(IEnumerable<T> items = null)
        {
            if (items != null) _items.AddRange(items);
        }

        public uint Length => (uint) _items.Count;

        public int Count => _items.Count;

        public T this[int index]
        {
            get => _items[index];
            set => _items[index] = value;
        }

        /// <summary>
        /// Returns the new length, so pushing onto three items gives 4.
        /// </summary>
        public uint Push(T value)
        {
            _items.Add(value);
            return Length;
        }

        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
