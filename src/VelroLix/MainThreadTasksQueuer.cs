/*
 * Runs scheduled coroutine tasks one at a time and in order, inside a single UniRx micro-coroutine
 * started by the first schedule call. Each task's enumerator advances one step per frame. Every
 * yielded value except a WaitTill goes to the typed callback, and the void callback fires once the
 * enumerator finishes without throwing. The observable overloads wrap these callbacks in a
 * Subject; for Unit, the subject signals completion instead of per-step values. Exceptions are
 * logged and end only the failing task.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace VelroLix
{
    [CreateAssetMenu(fileName = "MainThreadTasksQueuer", menuName = "ElteDex/Utils/MainThreadTasksQueuer", order = 0)]
    public class MainThreadTasksQueuer : EditorBuildSimulatedScriptableObject //not [Serializable], not MonoBehaviour
    {
        Queue<(Func<IEnumerator>, Action<object>, Action)> _queue = new Queue<(Func<IEnumerator>, Action<object>, Action)>();
        IDisposable _mainCoroutineCT;
        Type _unitType = typeof(Unit);

        public IObservable<T> ScheduleTask<T>(Func<IEnumerator> task)
        {
            // For Unit the subject emits once, after the task completes, rather than once per
            // yielded value.
            if (_unitType.IsAssignableFrom(typeof(T)))
            {
                var observable = new Subject<Unit>();

                ScheduleTask(task, () => observable.OnNext(Unit.Default));

                return observable as IObservable<T>;
            }
            else
            {
                var observable = new Subject<T>();

                ScheduleTask<T>(task, (T obj) => observable.OnNext(obj));

                return observable;
            }
        }

        /// <summary>Runs a plain task in the queue's turn and emits what it returns.</summary>
        public IObservable<T> ScheduleTask<T>(Func<T> task) => ScheduleTask<T>(() => runTask(task));

        /// <summary>
        /// Wraps a plain function as a one-step enumerator, so its return value reaches the typed
        /// callback.
        /// </summary>
        IEnumerator runTask<T>(Func<T> task)
        {
            yield return task();
        }

        public void ScheduleTask(Func<IEnumerator> task, Action callback)
        {
            _queue.Enqueue((task, null, callback));
            // Starts the loop lazily; the loop never ends, so later calls only enqueue.
            if (_mainCoroutineCT == null)
                _mainCoroutineCT = Observable.FromMicroCoroutine(() => mainCoroutine()).Subscribe();
        }

        public void ScheduleTask<T>(Func<IEnumerator> task, Action<T> callback)
        {
            // Callbacks are stored untyped in one queue; if the cast back to T throws, the
            // exception is caught in the main loop and the task counts as failed.
            Action<object> nonTypedCallback = (object obj) => callback?.Invoke((T)obj);
            _queue.Enqueue((task, nonTypedCallback, null));

            if (_mainCoroutineCT == null)
                _mainCoroutineCT = Observable.FromMicroCoroutine(() => mainCoroutine()).Subscribe();
        }

        IEnumerator mainCoroutine()
        {
            while (true)
            {
                // case 1: no tasks
                if (_queue.Count == 0)
                {
                    // Waits a frame while idle, so the loop stays alive for later tasks.
                    yield return null;
                    continue;
                }

                // case 2: we got a task
                var (task, callback, voidCallback) = _queue.Dequeue();
                if (task == null)
                {
                    continue;
                }

                IEnumerator result;
                try
                {
                    result = task();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    continue;
                }

                var failed = false;
                while (true)
                {
                    try
                    {
                        if (!result.MoveNext())
                            break;

                        // Null yields are forwarded like any value; only WaitTill yields are
                        // withheld from the callback.
                        if (result.Current == null || !(result.Current is WaitTill))
                            callback?.Invoke(result.Current);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        failed = true;
                        break;
                    }

                    // One step per frame; the next task is dequeued only after this one ends.
                    yield return null;
                }
                if (!failed)
                    voidCallback?.Invoke();
            }
        }
    }


    //Nullable<T> can't implement interfaces, so we just assume that if WaitTill is yielded, we don't callback();
}
