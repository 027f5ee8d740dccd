/*
 * A UniRx interval subscription does the ticking, and holding it is what makes the timer running.
 * stop disposes it but leaves currentCount as it is, so a later start counts on; only reset zeroes
 * the count.
 */
using System;
using FlashSubstitutes.flash.events;
using UniRx;

namespace FlashSubstitutes.flash.utils
{
    /// <summary>
    /// The program's substitute for Flash's Timer: once started it dispatches "timer" every delay milliseconds (in the
    /// engine's frames), repeatCount times (0: until stopped), then "timerComplete".
    /// </summary>
    public class FlashTimer : FlashEventDispatcher
    {
        public int delay;
        public int repeatCount;
        public int currentCount { get; private set; }
        public bool running => _ticks != null;

        private IDisposable _ticks;

        public FlashTimer(int delay, int repeatCount = 0)
        {
            this.delay = delay;
            this.repeatCount = repeatCount;
        }

        public void start()
        {
            if (running) return;
            // Delays below 1 ms are raised to 1; delay is read only here, so a change takes effect
            // at the next start.
            _ticks = Observable.Interval(TimeSpan.FromMilliseconds(Math.Max(delay, 1))).Subscribe(_ =>
            {
                currentCount++;
                dispatchEvent(new FlashEvent(FlashTimerEvent.Timer, false));
                // Checked after dispatching, so a listener that stops the timer on the last tick
                // also prevents "timerComplete"; e.g. with repeatCount 3 the timer completes on
                // the third tick.
                if (repeatCount > 0 && currentCount >= repeatCount && running)
                {
                    stop();
                    dispatchEvent(new FlashEvent(FlashTimerEvent.TimerComplete, false));
                }
            });
        }

        public void stop()
        {
            _ticks?.Dispose();
            _ticks = null;
        }

        public void reset()
        {
            stop();
            currentCount = 0;
        }
    }
}
