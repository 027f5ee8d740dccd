/*
 * Runs timed callbacks on Unity coroutines through one scene instance that Awake stores in a
 * static field. The static wrappers work only after some instance has woken, and the most recent
 * Awake wins. StartPause starts its coroutine at once, while CreatePause and CreateTimer only
 * return enumerators for the caller to start.
 */
using System;
using System.Collections;
using UnityEngine;

namespace ZenbeRix.Common.Universal
{
	public class CoroutineUtils : MonoBehaviour
	{
		/// <summary>
		/// A single WaitForSeconds is shared and reused by every timer on every tick.
		/// </summary>
		private static WaitForSeconds _tick = new(1f);
		private static CoroutineUtils _instance;

		public static void StartPause(float seconds, Action callback) => _instance.startPauseCoroutine(seconds, callback);

		public static IEnumerator CreatePause(float seconds, Action callback) => _instance.createPauseCoroutine(seconds, callback);

		public static IEnumerator CreateTimer(Action tickCallback) => _instance.createTimerCoroutine(tickCallback);

		private void Awake()
		{
			_instance = this;
		}

		public void startPauseCoroutine(float seconds, Action callback)
		{
			StartCoroutine(Pause(seconds, callback));
		}

		public IEnumerator createPauseCoroutine(float seconds, Action callback)
		{
			return Pause(seconds, callback);
		}

		public IEnumerator createTimerCoroutine(Action tickCallback)
		{
			return Timer(tickCallback);
		}

		private IEnumerator Pause(float seconds, Action callback)
		{
			yield return new WaitForSeconds(seconds);
			callback?.Invoke();
		}

		private IEnumerator Timer(Action tickCallback)
		{
			double secondsCounter = 0;
			while (true)
			{
				var timeBeforeTick = DateTime.Now;
				yield return _tick;
				secondsCounter += (DateTime.Now - timeBeforeTick).TotalSeconds;
				// Real elapsed time is counted so slow frames catch up: a 2.5 s wait fires at 2.5
				// and again at 1.5, leaving 0.5.
				do
				{
					tickCallback?.Invoke();
					secondsCounter -= 1;
				} while (secondsCounter > 1);
			}
			// ReSharper disable once IteratorNeverReturns
		}
	}
}
