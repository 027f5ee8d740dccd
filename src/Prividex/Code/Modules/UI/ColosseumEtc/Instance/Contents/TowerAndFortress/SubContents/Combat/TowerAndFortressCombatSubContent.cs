/*
 * Draws the combat stage of a tower-and-fortress round from a status XML root: prize sums, team
 * sizes, finish time, a live countdown and one row per fighter in each team. Setup must run first,
 * because it captures the refresh callback, the tweener, the exit controller and the text
 * templates that ProcessCombatState later fills by replacing placeholders. Every status update
 * rebuilds all rows and restarts the countdown, and when the countdown completes it calls the
 * refresh callback to fetch fresh status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.Tweener.Abstractions;
using UnityEngine;
using UnityEngine.UI;
using Math = System.Math;
#pragma warning disable 0649

namespace Prividex.Code.Modules.UI.ColosseumEtc.Instance.Contents.TowerAndFortress.SubContents.Combat
{
	internal class TowerAndFortressCombatSubContent : MonoBehaviour
	{
		[SerializeField]
		private TowerAndFortressCombatSubBindings bindings;
		private ITween battleTimerTween;

		/// <summary>
		/// These hold the row objects made by the last update, so the next update can destroy them.
		/// </summary>
		private List<GameObject> dwarfParticipants;
		private List<GameObject> humanParticipants;

		private string timeTillFinishFormat;
		private string timeOfFinishFormat;

		private bool isCrystalMode;

		private ITweener tweener;

		private Action refreshStatusCallback;
		private ColosseumEtcInstanceExitController exitController;

		internal void Setup(
			bool isCrystalMode,
			Action refreshStatusCallback)
		{
			this.isCrystalMode = isCrystalMode;

			this.refreshStatusCallback = refreshStatusCallback;

			this.dwarfParticipants = new List<GameObject>();
			this.humanParticipants = new List<GameObject>();
			
			this.tweener = MainConvergence.Ask<ITweener>();

			this.exitController = MainConvergence.Ask<ColosseumEtcInstanceExitController>();

			// The label texts set in the Inspector act as templates; they are read once here,
			// before any update overwrites the labels.
			this.timeTillFinishFormat = this.bindings.TimeTillFinish.text;
			this.timeOfFinishFormat = this.bindings.TimeOfFinish.text;
			
			this.bindings.RefreshButton.onClick.AddListener(() => this.refreshStatusCallback());
		}

		internal void ProcessCombatState(
			XElement xRoot)
		{
			var xCombat = xRoot.Element("combat");
			if (xCombat == null)
				throw new Exception($"{nameof(TowerAndFortressMainContent)} got null xDocument.combat in status.");

			this.exitController.AllowExit();

			// A missing or non-numeric attribute leaves the value at 0.
			long.TryParse(xRoot.Attribute("jackpot")?.Value, out var jackpot);
			long.TryParse(xRoot.Attribute("bid_sum")?.Value, out var bidSum);

			// In crystal mode both sums are divided by 100 with integer division; for example,
			// 12345 becomes 123.
			if (this.isCrystalMode)
			{
				jackpot /= 100;
				bidSum /= 100;
			}

			// Each sum fills the first value slot in normal mode and the second slot in crystal
			// mode; the other slots are zero.
			this.bindings.Bonus.UpdateFromValues(this.isCrystalMode ? 0 : jackpot, this.isCrystalMode ? jackpot : 0, 0, 0);
			this.bindings.Bank.UpdateFromValues(this.isCrystalMode ? 0 : bidSum, this.isCrystalMode ? bidSum : 0, 0, 0);
			
			var remainingTimeToStartSeconds = Convert.ToInt32(xRoot.Attribute("update_in")?.Value);
			int.TryParse(xRoot.Attribute("next_update")?.Value, out var nextUpdateTimestamp);
			// The Unix timestamp is converted to local time and only its time of day is kept,
			// shown as hours and minutes.
			var startTimeTimeSpan = DateTimeOffset.FromUnixTimeSeconds(nextUpdateTimestamp).UtcDateTime.ToLocalTime().TimeOfDay;
			this.bindings.TimeOfFinish.text = this.timeOfFinishFormat.Replace(
				"%time_of_finish%", TimeSpanToHumanReadable.ToColonDelimitedHoursMinutes(startTimeTimeSpan));

			// Holds the last whole-second value drawn; the setter skips repeats, so the label is
			// rewritten only when the number changes.
			var secondsForBattleTimerTween = 0;
			
			// The previous countdown is killed before a new one starts, so only one tween writes
			// the label and fires the refresh.
			battleTimerTween?.Kill();
			// Math.Max makes the last argument at least 1, so an update_in that is 0, negative or
			// missing still gives 1.
			battleTimerTween = this.tweener.TweenAnythingTo(
				() => remainingTimeToStartSeconds,
				seconds =>
				{
					if (seconds == secondsForBattleTimerTween)
						return;
					else
						secondsForBattleTimerTween = seconds;

					remainingTimeToStartSeconds = seconds;

					var humanReadableSeconds = TimeSpanToHumanReadable.ToColonDelimited(remainingTimeToStartSeconds);
					this.bindings.TimeTillFinish.text = this.timeTillFinishFormat.Replace(
							"%time_till_finish%", humanReadableSeconds);

				},
				0, Math.Max(remainingTimeToStartSeconds, 1));
			battleTimerTween.OnComplete(this.refreshStatusCallback);

			var xTeams = xCombat.Elements("team").ToList();
			
			// Team id 1 is shown as dwarves and team id 2 as humans.
			var xDwarfs = xTeams.Find(element => element.Attribute("id")?.Value == "1");
			var xHumans = xTeams.Find(element => element.Attribute("id")?.Value == "2");

			var xDwarfParticipants = xDwarfs.Elements("user").ToList();
			var xHumanParticipants = xHumans.Elements("user").ToList();
			
			this.bindings.DwarfsCount.text = xDwarfParticipants.Count.ToString();
			this.bindings.HumansCount.text = xHumanParticipants.Count.ToString();

			// Counts are compared before the lists are cleared; an unchanged count skips the
			// forced layout rebuild below.
			var shouldRebuildDwarfsContentRectTransform = dwarfParticipants.Count != xDwarfParticipants.Count;
			var shouldRebuildHumansContentRectTransform = humanParticipants.Count != xHumanParticipants.Count;

			// Destroy is deferred to frame end, so old rows coexist briefly with new ones. The
			// lists are cleared at once, so they hold only the new rows.
			this.dwarfParticipants.ForEach(Destroy);
			this.humanParticipants.ForEach(Destroy);
			this.dwarfParticipants.Clear();
			this.humanParticipants.Clear();

			for (var index = 0; index < xDwarfParticipants.Count; index++)
			{
				var xDwarfParticipant = xDwarfParticipants[index];
				var dwarfParticipant = Instantiate(this.bindings.ParticipantPrefab, this.bindings.DwarfsContainer.transform, false);
				// Even indexes get the dark background, so rows alternate: indexes 0, 2 and 4 are
				// dark, and 1 and 3 are light.
				dwarfParticipant.Setup(xDwarfParticipant, index % 2 == 0);
				this.dwarfParticipants.Add(dwarfParticipant.gameObject);
			}

			for (var index = 0; index < xHumanParticipants.Count; index++)
			{
				var xHumanParticipant = xHumanParticipants[index];
				var humanParticipant = Instantiate(this.bindings.ParticipantPrefab, this.bindings.HumansContainer.transform, false);
				humanParticipant.Setup(xHumanParticipant, index % 2 == 0);
				this.humanParticipants.Add(humanParticipant.gameObject);
			}

			// Both the team container and its content rect are rebuilt at once, so the new row
			// count is laid out now rather than at the next layout pass.
			if (shouldRebuildDwarfsContentRectTransform)
			{
				LayoutRebuilder.ForceRebuildLayoutImmediate(this.bindings.DwarfsContainer.GetComponent<RectTransform>());
				LayoutRebuilder.ForceRebuildLayoutImmediate(this.bindings.DwarfsContentRectTransform);
			}
			if (shouldRebuildHumansContentRectTransform)
			{
				LayoutRebuilder.ForceRebuildLayoutImmediate(this.bindings.HumansContainer.GetComponent<RectTransform>());
				LayoutRebuilder.ForceRebuildLayoutImmediate(this.bindings.HumansContentRectTransform);
			}
		}
	}
}
