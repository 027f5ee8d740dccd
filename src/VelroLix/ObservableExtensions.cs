/*
 * Extends UniRx observables with a retry wrapper for socket answers and with helpers that combine
 * streams. The retry method sends requests through a caller callback and watches the source for
 * the answer to the latest request. On a failed answer it sends the request again after a random
 * delay whose upper bound doubles each time, and it ends with an error once the retry budget is
 * used. The And and Or operators carry values as object sequences so Join can fold any number of
 * sources through them. The remaining helpers reshape single streams, gather answers across
 * sources by round or by first arrival, filter by position, or emit one value.
 */
using UniRx;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelroLix
{
    public static class ObservableExtensions
    {
        /// <summary>
        /// Subscribes to the source before the first request is sent with retryAction, and forwards
        /// only successful answers whose QueryId matches the request in flight; answers with any
        /// other QueryId are dropped. The value that retryAction returns, minus one, must be the
        /// QueryId its answer will carry.
        /// </summary>
        public static IObservable<T> ExponentialBackoffServerSocketRequestRetry<T>(this IObservable<T> sourceObservable, Func<int> retryAction, int retryCount, float initialDelaySeconds = 1f) {
            Subject<T> subj = new Subject<T>();

            // With no callback the subject is returned already in the error state, and the source
            // is never subscribed.
            if (retryAction == null) {
                subj.OnError(new ApplicationException("ExponentialBackoffRetry: retryAction cannot be null!"));
                return subj;
            }
            // Both counters are shared by the answer handler and the timer callback and live as
            // long as the source subscription.
            int retryCounter = 0;
            int currentQueryId = 0;
            sourceObservable.Subscribe(value =>
            {
                if (!(value is IDistinguishableSocketServerAnswer)) {
                    subj.OnError(
                        new ApplicationException("ExponentialBackoffRetry: value must be IDistinguishableSocketServerAnswer!"));
                } else if (!(value is IFailable)) {
                    subj.OnError(new ApplicationException("ExponentialBackoffRetry: value must be IFailable!"));
                } else if ((value as IDistinguishableSocketServerAnswer).QueryId == currentQueryId) {
                    if ((value as IFailable).Failed) {
                        Debug.Log("ExponentialBackoffRetry ON IFailable FAILED");
                        // retryCount is the number of retries allowed after the first request:
                        // with 3, the fourth failed answer ends the stream with an error, and with
                        // 0 the first failure does.
                        if (retryCounter == retryCount) {
                            subj.OnError(
                                new ApplicationException(
                                    $"ExponentialBackoffRetry: retried {retryCounter} times - still failed."));
                        } else {
                            // The counter is incremented before use, so with initialDelaySeconds 1
                            // the bounds for the first three retries are 1, 2 and 4 seconds.
                            double calcDelay =
                                Math.Pow(2, ++retryCounter) * initialDelaySeconds * .5f;
                            Debug.Log($"ExponentialBackoffRetry: Rety will be executed in approximately {calcDelay} seconds...");
                            // The actual wait is a random fraction of that bound, so it lies
                            // anywhere between zero and calcDelay.
                            Observable.Timer(TimeSpan.FromSeconds(
                                    new System.Random().NextDouble() * calcDelay))
                                .Subscribe(_ => {
                                    Debug.Log($"ExponentialBackoffRetry: request failed - retrying {retryCounter}...");
                                    // Resending moves the tracked id to the new request, so a late
                                    // answer to the failed one no longer matches.
                                    currentQueryId = retryAction.Invoke() - 1;
                                });
                        }
                    } else {
                        // A success is passed on without completing, so further answers with the
                        // same id keep flowing.
                        subj.OnNext(value);
                    }
                }
            }, error =>
            {
                // Source errors are logged and passed on, so the subject ends on them.
                Debug.Log("ExponentialBackoffRetry ONERROR!!!!! " + error.Message);
                subj.OnError(error);
            }, () =>
            {
                Debug.Log("ExponentialBackoffRetry ONCOMPLETE");
                subj.OnCompleted();
            });
            // The first request is sent only after the source is subscribed, so its answer is
            // observed.
            currentQueryId = retryAction.Invoke() - 1;

            return subj;
        }

        /// <summary>
        /// Chooses whether Join combines sources with And or with Or.
        /// </summary>
        [Serializable]
        public enum Logic
        {
            And,
            Or
        }

        /// <summary>
        /// Each value from original opens its own subscription to joined, and each value then seen
        /// there is emitted as the pair [o, s]. With a hot joined, original A then joined 1 gives
        /// [A, 1]; after original B, joined 2 gives [A, 2] and [B, 2]. Completion or error from
        /// either side ends the output.
        /// </summary>
        public static IObservable<IEnumerable<object>> And(this IObservable<object> original, IObservable<object> joined)
        {
            return Observable.Create<IEnumerable<object>>(observer =>
            {
                var subscriptions = new CompositeDisposable();
                subscriptions.Add(original.Subscribe(o =>
                {
                    subscriptions.Add(joined.Subscribe((s) =>
                    {
                        observer.OnNext(new[] { o, s });
                    }, e => observer.OnError(e), () => observer.OnCompleted()));
                }, e => observer.OnError(e), () => observer.OnCompleted()));

                // Inner subscriptions are disposed together when the result is unsubscribed.
                return subscriptions;
            });
        }

        /// <summary>
        /// Pairs values the same way as the object overload but concatenates the two sequences, so
        /// [A] with [1, 2] gives [A, 1, 2], which lets Join chain more than two sources.
        /// </summary>
        public static IObservable<IEnumerable<object>> And(this IObservable<IEnumerable<object>> original, IObservable<IEnumerable<object>> joined)
        {
            return Observable.Create<IEnumerable<object>>(observer =>
            {
                var subscriptions = new CompositeDisposable();
                subscriptions.Add(original.Subscribe(o =>
                {
                    subscriptions.Add(joined.Subscribe((s) =>
                    {
                        List<object> newList = new List<object>();
                        newList.AddRange(o);
                        newList.AddRange(s);
                        observer.OnNext(newList.ToArray());
                    }, e => observer.OnError(e), () => observer.OnCompleted()));
                }, e => observer.OnError(e), () => observer.OnCompleted()));

                return subscriptions;
            });
        }

        /// <summary>
        /// Merges both sources in arrival order, wrapping each value in a one-element array; the
        /// first completion or error from either source ends the output. The inner subscriptions
        /// are not held by the returned disposable.
        /// </summary>
        public static IObservable<IEnumerable<object>> Or(this IObservable<object> original, IObservable<object> joined)
        {
            return Observable.Create<IEnumerable<object>>(observer =>
            {
                original.Subscribe(o =>
                {
                    observer.OnNext(new[] { o });
                }, e => observer.OnError(e), () => observer.OnCompleted());

                joined.Subscribe((j) =>
                {
                    observer.OnNext(new[] { j });
                }, e => observer.OnError(e), () => observer.OnCompleted());

                return Disposable.Empty;
            });
        }

        /// <summary>
        /// Merges two sequence streams in arrival order and passes each sequence through unchanged;
        /// completion and errors behave as in the object overload.
        /// </summary>
        public static IObservable<IEnumerable<object>> Or(this IObservable<IEnumerable<object>> original, IObservable<IEnumerable<object>> joined)
        {
            return Observable.Create<IEnumerable<object>>(observer =>
            {
                original.Subscribe(o =>
                {
                    observer.OnNext(o);
                }, e => observer.OnError(e), () => observer.OnCompleted());

                joined.Subscribe(j =>
                {
                    observer.OnNext(j);
                }, e => observer.OnError(e), () => observer.OnCompleted());

                return Disposable.Empty;
            });
        }

        /// <summary>
        /// Zero sources give an empty stream, and a single source is only wrapped. Otherwise the
        /// first two sources go through the object overload, and each further source is wrapped
        /// into one-element sequences and folded in from the left. So And over a, b, c yields [a,
        /// b, c], while Or yields [a], [b] or [c] for each value.
        /// </summary>
        public static IObservable<IEnumerable<object>> Join(Logic logic, params IObservable<object>[] observables)
        {
            if (observables.Length == 0) return Observable.Empty<IEnumerable<object>>();
            if (observables.Length == 1) return observables[0].ToEnumerableObservable();

            // The explicit delegate constructor makes the conditional pick the sequence overload
            // of And, and Or then converts to the same delegate type.
            Func<IObservable<IEnumerable<object>>, IObservable<IEnumerable<object>>, IObservable<IEnumerable<object>>>
                joiningMethod = logic == Logic.And ? new Func<IObservable<IEnumerable<object>>, IObservable<IEnumerable<object>>, IObservable<IEnumerable<object>>>(And) : Or;

            IObservable<IEnumerable<object>> result = (logic == Logic.And ? new Func<IObservable<object>, IObservable<object>, IObservable<IEnumerable<object>>>(And) : Or).Invoke(observables[0], observables[1]);
            for (int a = 2; a < observables.Length; a++) result = joiningMethod.Invoke(result, observables[a].ToEnumerableObservable());
            return result;
        }

        /// <summary>
        /// Works like the object Join, but the sources already carry sequences, so a single source
        /// is returned as is and no wrapping is needed.
        /// </summary>
        public static IObservable<IEnumerable<object>> Join(Logic logic, params IObservable<IEnumerable<object>>[] observables)
        {
            if (observables.Length == 0) return Observable.Empty<IEnumerable<object>>();
            if (observables.Length == 1) return observables[0];

            Func<IObservable<IEnumerable<object>>, IObservable<IEnumerable<object>>, IObservable<IEnumerable<object>>>
                joiningMethod = logic == Logic.And ? new Func<IObservable<IEnumerable<object>>, IObservable<IEnumerable<object>>, IObservable<IEnumerable<object>>>(And) : Or;

            IObservable<IEnumerable<object>> result = (logic == Logic.And ? new Func<IObservable<IEnumerable<object>>, IObservable<IEnumerable<object>>, IObservable<IEnumerable<object>>>(And) : Or).Invoke(observables[0], observables[1]);
            for (int a = 2; a < observables.Length; a++) result = joiningMethod.Invoke(result, observables[a]);
            return result;
        }

        /// <summary>
        /// Wraps each value in a one-element array and forwards errors and completion.
        /// </summary>
        public static IObservable<IEnumerable<object>> ToEnumerableObservable(this IObservable<object> observable)
        {
            return Observable.Create<IEnumerable<object>>(observer =>
            {
                observable.AsObservable().Subscribe(v =>
                    {
                        observer.OnNext(new[] { v });
                    }, e => observer.OnError(e), () => observer.OnCompleted());

                return Disposable.Empty;
            });
        }

        /// <summary>
        /// Boxes each value into an object array, so streams of value types can be joined as well.
        /// </summary>
        public static IObservable<IEnumerable<object>> ToEnumerableObservable<T>(this IObservable<T> observable)
        {
            return Observable.Create<IEnumerable<object>>(observer =>
            {
                observable.AsObservable().Subscribe(v =>
                    {
                        observer.OnNext(new object[] { v });
                    }, e => observer.OnError(e), () => observer.OnCompleted());

                return Disposable.Empty;
            });
        }

        /// <summary>
        /// Replaces every value with Unit.Default, keeping only the timing, errors and completion.
        /// </summary>
        public static IObservable<Unit> ToUnitObservable<T>(this IObservable<T> observable)
        {
            return Observable.Create<Unit>(observer =>
            {
                observable.AsObservable().Subscribe(v =>
                {
                    observer.OnNext(Unit.Default);
                }, e => observer.OnError(e), () => observer.OnCompleted());

                return Disposable.Empty;
            });
        }

        /// <summary>
        /// When_all in TPL.
        /// </summary>
        public static IObservable<object[][]> WhenAll(params IObservable<IEnumerable<object>>[] args)
        {
            return Observable.Create <object[][]>(observer =>
            {
                // One slot per source, so res[i] belongs to args[i]; a later value from a source
                // that already answered this round replaces its slot.
                var completed = new IEnumerable<object>[args.Length];
                var answered = new bool[args.Length];

                for (int a = 0; a < args.Length; a++)
                {
                    int source = a;
                    // Source errors are forwarded but source completions are not, and the returned
                    // disposable does not end these subscriptions.
                    args[a].Subscribe(result =>
                    {
                        completed[source] = result;
                        answered[source] = true;

                        // A round is emitted once every source has answered.
                        if (answered.All(x => x))
                        {
                            // Each slot is copied to a new array, so rounds already emitted are
                            // not changed by later answers; a slot that received null stays null.
                            var res = new object[completed.Length][];
                            for (int i = 0; i < completed.Length; i++)
                            {
                                res[i] = completed[i] == null ? null : completed[i].ToArray();
                            }
                            // The answers are cleared after each round so the next round waits for
                            // every source again; the result never completes.
                            Array.Clear(answered, 0, answered.Length);
                            observer.OnNext(res);
                        }
                    }, e => observer.OnError(e));
                }

                return Disposable.Empty;
            });
        }

        /// <summary>
        /// When_all in TPL.
        /// </summary>
        public static IObservable<object[]> WhenAll(params IObservable<object>[] args)
        {
            // Applies the same round rule as the sequence overload, with one plain value per
            // source.
            return Observable.Create<object[]>(observer =>
            {
                var completed = new object[args.Length];
                var answered = new bool[args.Length];

                for(int a = 0; a < args.Length; a++)
                {
                    int source = a;
                    args[a].Subscribe(result => {
                        completed[source] = result;
                        answered[source] = true;

                        if (answered.All(x => x))
                        {
                            // The copy keeps an emitted array from changing when a slot is written
                            // in a later round.
                            var res = completed.ToArray();
                            Array.Clear(answered, 0, answered.Length);
                            observer.OnNext(res);
                        }
                    }, e => observer.OnError(e));
                }

                return Disposable.Empty;
            });
        }

        /// <summary>
        /// When_any in TPL.
        /// </summary>
        public static IObservable<object[][]> WhenAny(params IObservable<IEnumerable<object>>[] args)
        {
            // Each value from any source is emitted alone as a one-element jagged array and
            // followed by completion; the output does not record which source answered.
            return Observable.Create<object[][]>(observer =>
            {
                for (int a = 0; a < args.Length; a++)
                {
                    args[a].Subscribe(result =>
                    {
                        observer.OnNext(new object[][] { result.ToArray() });
                        observer.OnCompleted();
                    }, e => observer.OnError(e));
                }

                return Disposable.Empty;
            });
        }

        /// <summary>
        /// The counter starts at 1 for the first value and is kept per subscription, so the filter
        /// n =&gt; n % 3 == 0 forwards the third, sixth and later multiples.
        /// </summary>
        public static IObservable<T> Every<T>(this IObservable<T> source, Func<int, bool> filter)
        {
            return Observable.Create<T>(observer =>
            {
                var counter = 0;
                var disposable = source.Subscribe(value =>
                {
                    if (filter.Invoke(++counter))
                        observer.OnNext(value);
                },
                e => observer.OnError(e),
                () => observer.OnCompleted());
                return disposable;
            });
        }

        /// <summary>
        /// Emits the value once to each subscriber and never completes, so operators that wait for
        /// completion do not finish on it.
        /// </summary>
        public static IObservable<T> Just<T>(this T source)
        {
            return Observable.Create<T>(sub =>
            {
                sub.OnNext(source);
                return Disposable.Empty;
            });
        }
    }
}
