/*
 * Keeps each registered seasonal effect on or off from the game model's season, a boolean setting
 * and an alternating time window. Game-state responses reprocess after a configured delay, while a
 * change to the setting reprocesses at once. Every pass goes through Process, which stops running
 * coroutines first, so only one check chain runs. While a season is set and the setting is on, the
 * pass waits about a minute and starts itself again.
 */
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Common.Interfaces.Settings;
using Prividex.Code.Modules.MainConvergenceShortcut;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#nullable enable

namespace Prividex.Code.Modules.SeasonalEffects
{
	internal class SeasonalEffectsController : MonoBehaviour, IGameStateChangeResponder, IGameStateNoChangeResponder
	{
		[SerializeField] private float reactionDelaySeconds;
		[SerializeField] private float periodicityMinutes;
		private IGameModelProvider? gameModelProvider;
		private ISettings? settings;
		private WaitForSeconds? reactionDelay;
		private WaitForSeconds? periodicityCheckWait;


		private void Awake()
		{
			reactionDelay = new WaitForSeconds(reactionDelaySeconds);
			periodicityCheckWait = new WaitForSeconds(UnityEngine.Random.Range(60.1f, 61f));
			MainConvergence.Register(this);
		}


		private void OnDestroy()
		{
			StopAllCoroutines();
			MainConvergence.Unregister(this);
		}


		private void Start()
		{
			gameModelProvider = MainConvergence.Ask<IGameModelProvider>();
			settings = MainConvergence.Ask<ISettings>();

			// Setting changes skip the reaction delay.
			settings.AddSettingChangeHandler(BoolSettings.SeasonalEffectsActive, _ => Process(false));
		}


		public void RespondToGameStateChange(GameStates stateWas, GameStates newGameState)
		{
			Process(true);
		}


		public void RespondToGameStateNoChange(GameStates state)
		{
			Process(true);
		}


		private void Process(bool delayedReaction)
		{
			// Cancels any pending delay or recheck wait so passes never overlap.
			StopAllCoroutines();
			StartCoroutine(ActuallyProcess(delayedReaction));
		}


		private IEnumerator ActuallyProcess(bool delayedReaction)
		{
			if (delayedReaction)
			{
				yield return reactionDelay;
			}

			string season = gameModelProvider!.GetGameModel().Season;
			float periodicityMinutes = this.periodicityMinutes;
			// Minutes elapsed in UTC since DateTime's zero tick.
			double timeInMinutes = TimeSpan.FromTicks(DateTime.UtcNow.Ticks).TotalSeconds / 60.0;
			// On during the first half of each double-length cycle: with periodicityMinutes 30,
			// effects run while minutes mod 60 is below 30, then stay off for the next 30.
			bool timeIsGood = timeInMinutes % (periodicityMinutes * 2) < periodicityMinutes;
			bool settingEnabled = settings!.GetSetting(BoolSettings.SeasonalEffectsActive);

			List<ISeasonalEffect> effects = MainConvergence.AskAll<ISeasonalEffect>();
			foreach (ISeasonalEffect effect in effects)
			{
				// An effect is on only when all three conditions hold and its season equals the
				// model's.
				effect.Active = settingEnabled && timeIsGood && effect.Season == season;
			}

			if (season != null && settingEnabled)
			{
				yield return periodicityCheckWait;

				StartCoroutine(ActuallyProcess(false));
			}
		}
	}
}
