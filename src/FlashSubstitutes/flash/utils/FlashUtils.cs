/*
 * Timeouts and intervals share one id counter and one table of UniRx subscriptions keyed by id, so
 * either clear function cancels either kind.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace FlashSubstitutes.flash.utils
{
    /// <summary>
    /// The program's substitute for Flash's flash.utils functions: timeouts and intervals run in the engine's frames
    /// (ids from 1, so 0 means none), getTimer the milliseconds since the start.
    /// </summary>
    public static class FlashUtils
    {
        private static uint _lastId;
        private static readonly Dictionary<uint, IDisposable> _timers = new Dictionary<uint, IDisposable>();

        public static uint setTimeout(FlashFunction closure, int delay, params object[] args)
        {
            var id = ++_lastId;
            _timers[id] = Observable.Timer(TimeSpan.FromMilliseconds(delay)).Subscribe(_ =>
            {
                // The entry is removed before the closure runs, so clearing its own id from inside
                // the closure does nothing.
                _timers.Remove(id);
                closure.Invoke(args);
            });
            return id;
        }

        public static uint setInterval(FlashFunction closure, int delay, params object[] args)
        {
            var id = ++_lastId;
            // Intervals below 1 ms are raised to 1, while setTimeout passes its delay on
            // unchanged.
            var period = TimeSpan.FromMilliseconds(Math.Max(delay, 1));
            _timers[id] = Observable.Interval(period).Subscribe(_ => closure.Invoke(args));
            return id;
        }

        public static void clearTimeout(uint id)
        {
            // Unknown, already cleared or already fired ids are ignored.
            if (_timers.TryGetValue(id, out var timer))
            {
                timer.Dispose();
                _timers.Remove(id);
            }
        }

        public static void clearInterval(uint id) => clearTimeout(id);

        /// <summary>
        /// Real seconds, unaffected by the time scale, times 1000 and truncated, e.g. 12.3456 s
        /// gives 12345.
        /// </summary>
        public static int getTimer() => (int) (Time.realtimeSinceStartup * 1000);
    }
}
