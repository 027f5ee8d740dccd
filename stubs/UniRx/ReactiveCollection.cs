// Stand-in for UniRx: ReactiveCollection<T> and ReactiveDictionary<TKey, TValue>, which send their adds, removes and moves.
using System;
using System.Collections;
using System.Collections.Generic;
using RxSubjects = System.Reactive.Subjects;

namespace UniRx
{
    public struct CollectionAddEvent<T>
    {
        public int Index { get; }
        public T Value { get; }
        public CollectionAddEvent(int index, T value) { Index = index; Value = value; }
    }

    public struct CollectionRemoveEvent<T>
    {
        public int Index { get; }
        public T Value { get; }
        public CollectionRemoveEvent(int index, T value) { Index = index; Value = value; }
    }

    public struct CollectionMoveEvent<T>
    {
        public int OldIndex { get; }
        public int NewIndex { get; }
        public T Value { get; }
        public CollectionMoveEvent(int oldIndex, int newIndex, T value) { OldIndex = oldIndex; NewIndex = newIndex; Value = value; }
    }

    public interface IReadOnlyReactiveCollection<T> : IEnumerable<T>
    {
        int Count { get; }
        T this[int index] { get; }
        IObservable<CollectionAddEvent<T>> ObserveAdd();
        IObservable<CollectionRemoveEvent<T>> ObserveRemove();
        IObservable<CollectionMoveEvent<T>> ObserveMove();
    }

    public interface IReactiveCollection<T> : IList<T>, IReadOnlyReactiveCollection<T>
    {
        new int Count { get; }
        new T this[int index] { get; set; }
        void Move(int oldIndex, int newIndex);
    }

    /// <summary>A list that sends each change to its observers. Its items are not kept by Instantiate, as Unity does not serialize it.</summary>
    [Serializable]
    public class ReactiveCollection<T> : IReactiveCollection<T>, IDisposable
    {
        [NonSerialized] private List<T> items;
        [NonSerialized] private RxSubjects.Subject<CollectionAddEvent<T>> added;
        [NonSerialized] private RxSubjects.Subject<CollectionRemoveEvent<T>> removed;
        [NonSerialized] private RxSubjects.Subject<CollectionMoveEvent<T>> moved;

        private List<T> Items => items ??= new List<T>();

        public ReactiveCollection() { }
        public ReactiveCollection(IEnumerable<T> collection) { items = new List<T>(collection); }

        public int Count => Items.Count;
        public bool IsReadOnly => false;

        public T this[int index]
        {
            get => Items[index];
            // Replacing an item sends nothing here. UniRx's ReactiveCollection sends a replace
            // event through ObserveReplace, which this stub lacks.
            set => Items[index] = value;
        }

        public void Add(T item) => Insert(Items.Count, item);

        public void Insert(int index, T item)
        {
            Items.Insert(index, item);
            added?.OnNext(new CollectionAddEvent<T>(index, item));
        }

        public bool Remove(T item)
        {
            var index = Items.IndexOf(item);
            if (index < 0) return false;
            RemoveAt(index);
            return true;
        }

        public void RemoveAt(int index)
        {
            var item = Items[index];
            Items.RemoveAt(index);
            removed?.OnNext(new CollectionRemoveEvent<T>(index, item));
        }

        public void Move(int oldIndex, int newIndex)
        {
            var item = Items[oldIndex];
            Items.RemoveAt(oldIndex);
            Items.Insert(newIndex, item);
            moved?.OnNext(new CollectionMoveEvent<T>(oldIndex, newIndex, item));
        }

        /// <summary>
        /// Clearing sends no event here. UniRx's ReactiveCollection sends a reset through
        /// ObserveReset and a count change, so observers of adds and removes here see nothing when
        /// the list empties.
        /// </summary>
        public void Clear() => Items.Clear();

        public int IndexOf(T item) => Items.IndexOf(item);
        public bool Contains(T item) => Items.Contains(item);
        public void CopyTo(T[] array, int arrayIndex) => Items.CopyTo(array, arrayIndex);
        public IEnumerator<T> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// After Dispose, UniRx gives an empty observable. Here, a subject first asked for after
        /// Dispose is new and still sends later adds. The same holds for ObserveRemove and
        /// ObserveMove below.
        /// </summary>
        public IObservable<CollectionAddEvent<T>> ObserveAdd() => added ??= new RxSubjects.Subject<CollectionAddEvent<T>>();
        public IObservable<CollectionRemoveEvent<T>> ObserveRemove() => removed ??= new RxSubjects.Subject<CollectionRemoveEvent<T>>();
        public IObservable<CollectionMoveEvent<T>> ObserveMove() => moved ??= new RxSubjects.Subject<CollectionMoveEvent<T>>();

        public void Dispose()
        {
            added?.OnCompleted(); removed?.OnCompleted(); moved?.OnCompleted();
        }
    }

    public struct DictionaryAddEvent<TKey, TValue>
    {
        public TKey Key { get; }
        public TValue Value { get; }
        public DictionaryAddEvent(TKey key, TValue value) { Key = key; Value = value; }
    }

    public struct DictionaryRemoveEvent<TKey, TValue>
    {
        public TKey Key { get; }
        public TValue Value { get; }
        public DictionaryRemoveEvent(TKey key, TValue value) { Key = key; Value = value; }
    }

    /// <summary>A dictionary that sends each add and remove to its observers.</summary>
    [Serializable]
    public class ReactiveDictionary<TKey, TValue> : IDictionary<TKey, TValue>, IDisposable
    {
        [NonSerialized] private Dictionary<TKey, TValue> inner;
        [NonSerialized] private RxSubjects.Subject<DictionaryAddEvent<TKey, TValue>> added;
        [NonSerialized] private RxSubjects.Subject<DictionaryRemoveEvent<TKey, TValue>> removed;

        private Dictionary<TKey, TValue> Inner => inner ??= new Dictionary<TKey, TValue>();

        public int Count => Inner.Count;
        public bool IsReadOnly => false;
        public ICollection<TKey> Keys => Inner.Keys;
        public ICollection<TValue> Values => Inner.Values;

        public TValue this[TKey key]
        {
            get => Inner[key];
            set
            {
                // Overwriting an existing key sends nothing here. UniRx's ReactiveDictionary sends
                // this as a replace event, and this stub has no observable for that.
                if (Inner.ContainsKey(key)) Inner[key] = value;
                else Add(key, value);
            }
        }

        public void Add(TKey key, TValue value)
        {
            Inner.Add(key, value);
            added?.OnNext(new DictionaryAddEvent<TKey, TValue>(key, value));
        }

        public bool Remove(TKey key)
        {
            if (!Inner.Remove(key, out var old)) return false;
            removed?.OnNext(new DictionaryRemoveEvent<TKey, TValue>(key, old));
            return true;
        }

        public void Clear()
        {
            // Keys are removed one at a time, so observers get one remove event per entry. UniRx's
            // ReactiveDictionary clears at once and sends a reset and a count change, with no
            // remove events.
            foreach (var key in new List<TKey>(Inner.Keys)) Remove(key);
        }

        public bool ContainsKey(TKey key) => Inner.ContainsKey(key);
        public bool TryGetValue(TKey key, out TValue value) => Inner.TryGetValue(key, out value);
        public void Add(KeyValuePair<TKey, TValue> item) => Add(item.Key, item.Value);
        public bool Contains(KeyValuePair<TKey, TValue> item) => ((ICollection<KeyValuePair<TKey, TValue>>)Inner).Contains(item);
        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) => ((ICollection<KeyValuePair<TKey, TValue>>)Inner).CopyTo(array, arrayIndex);
        public bool Remove(KeyValuePair<TKey, TValue> item) => Contains(item) && Remove(item.Key);
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => Inner.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public IObservable<DictionaryAddEvent<TKey, TValue>> ObserveAdd() => added ??= new RxSubjects.Subject<DictionaryAddEvent<TKey, TValue>>();
        public IObservable<DictionaryRemoveEvent<TKey, TValue>> ObserveRemove() => removed ??= new RxSubjects.Subject<DictionaryRemoveEvent<TKey, TValue>>();

        public void Dispose()
        {
            added?.OnCompleted(); removed?.OnCompleted();
        }
    }
}
