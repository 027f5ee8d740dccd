// Stand-in for UniRx: Disposable and CompositeDisposable, handed on to System.Reactive's disposables.
using System;
using System.Collections;
using System.Collections.Generic;
using RxDisposables = System.Reactive.Disposables;

namespace UniRx
{
    public static class Disposable
    {
        public static readonly IDisposable Empty = RxDisposables.Disposable.Empty;
        public static IDisposable Create(Action disposeAction) => RxDisposables.Disposable.Create(disposeAction);
    }

    /// <summary>A group of disposables disposed together; one added after Dispose is disposed at once.</summary>
    [Serializable]
    public sealed class CompositeDisposable : ICollection<IDisposable>, IDisposable
    {
        [NonSerialized] private RxDisposables.CompositeDisposable inner;
        private RxDisposables.CompositeDisposable Inner => inner ??= new RxDisposables.CompositeDisposable();

        public CompositeDisposable() { }
        public CompositeDisposable(params IDisposable[] disposables) { inner = new RxDisposables.CompositeDisposable(disposables); }
        public CompositeDisposable(IEnumerable<IDisposable> disposables) { inner = new RxDisposables.CompositeDisposable(disposables); }

        public int Count => Inner.Count;
        public bool IsReadOnly => false;
        public bool IsDisposed => Inner.IsDisposed;
        public void Add(IDisposable item) => Inner.Add(item);
        public bool Remove(IDisposable item) => Inner.Remove(item);
        public void Clear() => Inner.Clear();
        public bool Contains(IDisposable item) => Inner.Contains(item);
        public void CopyTo(IDisposable[] array, int arrayIndex) => Inner.CopyTo(array, arrayIndex);
        public void Dispose() => Inner.Dispose();
        public IEnumerator<IDisposable> GetEnumerator() => Inner.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
