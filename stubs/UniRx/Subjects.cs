// Stand-in for UniRx: Subject<T> and the subject interfaces, handed on to System.Reactive's Subject<T>.
using System;
using RxSubjects = System.Reactive.Subjects;

namespace UniRx
{
    public interface ISubject<TSource, TResult> : IObserver<TSource>, IObservable<TResult> { }
    public interface ISubject<T> : ISubject<T, T> { }

    /// <summary>Sends each value it is given to its current subscribers.</summary>
    public sealed class Subject<T> : ISubject<T>, IDisposable
    {
        [NonSerialized] private RxSubjects.Subject<T> inner;
        private RxSubjects.Subject<T> Inner => inner ??= new RxSubjects.Subject<T>();

        public bool HasObservers => inner != null && inner.HasObservers;
        public void OnNext(T value) => Inner.OnNext(value);
        public void OnError(Exception error) => Inner.OnError(error);
        public void OnCompleted() => Inner.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => Inner.Subscribe(observer);
        public void Dispose() => Inner.Dispose();
    }
}
