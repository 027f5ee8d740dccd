/*
 * Measures wall-clock time since the last Start; with no Start, Get counts from DateTime.MinValue.
 */
using System;

namespace Prividex.Code.Common.Utils {
	public class MyStopwatch {
		private DateTime startTime;

		public void Start() {
			startTime = DateTime.Now;
		}

		public TimeSpan Get() {
			return DateTime.Now - startTime;
		}
	}
}
