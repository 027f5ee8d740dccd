/*
 * Logs with timing through one static field. The first call is tagged Initial, and each later call
 * is tagged with the time since the call before it.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Prividex.Code.Common.Utils {
    public static class DebugTimeTracker {
        private static DateTime lastLogDate;

        public static void Log (params object[] objectsToTrace) {
            var now = DateTime.Now;
            if (lastLogDate == default(DateTime)) {
                TraceExtensions.Trace(null, LogType.Log, new[] {"Timetracker. Initial :"}.Concat(objectsToTrace).ToArray());
            } else {
                var timeSpanSinceLastLog = now - lastLogDate;
                // Only the Seconds component is printed, so a 61.25 s gap appears as 1.250.
                TraceExtensions.Trace(null, LogType.Log, (new[] {
                    timeSpanSinceLastLog.Seconds + "." + timeSpanSinceLastLog.Milliseconds.ToString("D3") + " :"
                }).Concat(objectsToTrace).ToArray());
            }

            lastLogDate = now;
        }
    }
}
