/*
 * Shows the cooldown stage between rounds: the start time of the next round and a countdown to it,
 * both built from the status XML root. Setup stores the refresh callback and reads the label texts
 * as placeholder templates. Each ProcessCoolingDownState call allows exit, fills in the start time
 * and restarts the countdown, whose completion calls the refresh callback. OnDestroy kills the
 * running countdown so it cannot fire after the panel is gone.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.Tweener.Abstractions;
#pragma warning disable 0649
using UnityEngine;
using Math = System.Math;

namespace Prividex.Code.Modules.UI.ColosseumEtc.Instance.Contents.TowerAndFortress.SubContents.CoolDown
{
	internal class TowerAndFortressCoolDownSubContent : MonoBehaviour
	{
		[SerializeField]
		private TowerAndFortressCoolDownSubBindings bindings;

		private ColosseumEtcInstanceExitController exitController;

		private ITweener tweener;

		private Action refreshStatusCallback;

		private string inactiveStartTimeFormat;

		private ITween timeLeftToStartTween;
		private string remainingTimeFormat;

		internal void Setup(
			Action refreshStatusCallback)
		{
			this.refreshStatusCallback = refreshStatusCallback;

			this.inactiveStartTimeFormat = this.bindings.StartTime.text;
			this.remainingTimeFormat = this.bindings.RemainingTime.text;
		}

		internal void ProcessCoolingDownState(
			XElement xRoot)
		{
			this.tweener = MainConvergence.Ask<ITweener>();

			this.exitController = MainConvergence.Ask<ColosseumEtcInstanceExitController>();

			this.exitController.AllowExit();

			// A missing update_in gives 0; a non-numeric one throws.
			var remainingTimeToStartSeconds = Convert.ToInt32(xRoot.Attribute("update_in")?.Value);
			
			int.TryParse(xRoot.Attribute("next_update")?.Value, out var nextUpdateTimestamp);
			var startTimeTimeSpan = DateTimeOffset.FromUnixTimeSeconds(nextUpdateTimestamp).UtcDateTime.ToLocalTime().TimeOfDay;
			this.bindings.StartTime.text = this.inactiveStartTimeFormat.Replace(
				"%start_time%", TimeSpanToHumanReadable.ToColonDelimitedHoursMinutes(startTimeTimeSpan));

			// Starting at -1 means a first value of 0 is still drawn, while repeats of the same
			// second are skipped.
			var secondsForTween = -1;
				
			// Killing the previous countdown first keeps a single tween writing the label and
			// firing the refresh.
			timeLeftToStartTween?.Kill();
			timeLeftToStartTween = tweener.TweenAnythingTo(
				() => remainingTimeToStartSeconds,
				seconds =>
				{
					if (seconds == secondsForTween)
						return;
					else
						secondsForTween = seconds;

					remainingTimeToStartSeconds = seconds;
					this.bindings.RemainingTime.text = this.remainingTimeFormat.Replace(
						"%remaining_time%", TimeSpanToHumanReadable.ToColonDelimited(remainingTimeToStartSeconds));
				},
				0, Math.Max(remainingTimeToStartSeconds, 1));
			timeLeftToStartTween.OnComplete(this.refreshStatusCallback);
		}

		private void OnDestroy()
		{
			this.timeLeftToStartTween?.Kill();
		}
	}
}
