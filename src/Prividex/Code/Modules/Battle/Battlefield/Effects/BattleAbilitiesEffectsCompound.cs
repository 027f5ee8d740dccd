/*
 * Turns play-animation instructions into queued ability effects on the current battlefield. Start
 * resolves services through Convergence and subscribes to the instruction, new-battlefield and
 * battle-over events. HandleNewBattlefield captures the game state and the battlefield's bindings
 * that later calls depend on. Each instruction is filtered by a user setting and by effect-data
 * lookup, then enqueued as a coroutine that plays the effect and yields a shared wait. Battle over
 * stops and empties the queue. PlayEffect is also public for callers that want a looping effect.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Data.Battle;
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas.CustomServerMessage;
using Prividex.Code.Common.Interfaces.Battle;
using Prividex.Code.Common.Interfaces.GameStateDatas;
using Prividex.Code.Common.Interfaces.Settings;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.CacheBreaking.Abstractions;
using Prividex.Code.Modules.Tweener.Abstractions;
using System.Collections;
using UnityEngine;

namespace Prividex.Code.Modules.Battle.Battlefield.Effects
{
	class BattleAbilitiesEffectsCompound : ConvergedMonoBehaviour, IBattleAbilityEffectPlayer
	{
	    /// <summary>
	    /// Queue of effect coroutines; it is stopped and emptied on battle over.
	    /// </summary>
	    [SerializeField] QueueProcessor queue;
	    
		BattleAbilitiesEffectsBindings bindings;
		IBattleAbilityEffectDataProvider effectDataProvider;
		IAllBattleParticipantsModel battleParticipantsModel;
		IBattleAbilitiesPathsProvider paths;
		IBattleGameStateData gameStateData;
		ISettings settings;
        ITweener tweener;
        /// <summary>
        /// Created once in Start and reused by every queued command.
        /// </summary>
        WaitForSeconds wait;

		void Start()
		{
            MyAssert.IsNotNull(Convergence, "BattleAbilitiesEffectsCompound, Start, Convergence");
            tweener = Convergence.Ask<ITweener>();
            wait = new WaitForSeconds(Timings.Abieffect + Timings.Padding);
            
			var provider = Convergence.Ask<IPlayAbilityAnimationInstructor>();
			// The instruction source is optional; without it no instructions arrive, but
			// PlayEffect still works.
			if (provider != null)
            {
                provider.OnPlayAnimationInstruction += HandlePlayAnimationInstruction;
            }

            var newBattlefieldNotifier = Convergence.Ask<INewBattlefieldNotifier>();
            MyAssert.IsNotNull(newBattlefieldNotifier, "BattleAbilitiesEffectsCompound, Start, newBattlefieldNotifier");
            newBattlefieldNotifier.OnNewBattlefield += HandleNewBattlefield;

            var battleOverNotifier = Convergence.Ask<IBattleOverNotifier>();
            MyAssert.IsNotNull(battleOverNotifier, "BattleAbilitiesEffectsCompound, Start, battleOverNotifier");
            battleOverNotifier.OnBattleOver += HandleBattleOver;

            effectDataProvider = Convergence.Ask<IBattleAbilityEffectDataProvider>();
            paths = Convergence.Ask<IBattleAbilitiesPathsProvider>();
            settings = Convergence.Ask<ISettings>();

            var battleParticipantsModelProvider = Convergence.Ask<IAllBattleParticipantsModelProvider>();
            // Stays null if the provider is missing, in which case HandlePlayAnimationInstruction
            // asserts on it.
            battleParticipantsModel = battleParticipantsModelProvider?.GetAllBattleParticipantsModel();
		}

        void HandleNewBattlefield(GameObject battlefield)
        {
            DebugTimeTracker.Log("BattleAbilitiesEffectsCompound.HandleNewBattlefield start.");

            var battleGameStateDataProvider = Convergence.Ask<IBattleGameStateDataProvider>();
            MyAssert.IsNotNull(battleGameStateDataProvider, "BattleAbilitiesEffectsCompound, HandleNewBattlefield, battleGameStateDataProvider");
            // Game state is refreshed per battlefield; its Race feeds the effect lookup.
            gameStateData = battleGameStateDataProvider.GetStateData();

            MyAssert.IsNotNull(battlefield, "BattleAbilitiesEffectsCompound, HandleNewBattlefield, battlefield");
            // Null if the battlefield lacks the component, which makes every instruction return
            // early.
            bindings = battlefield.GetComponent<BattleAbilitiesEffectsBindings>();
            
            DebugTimeTracker.Log("BattleAbilitiesEffectsCompound.HandleNewBattlefield end.");
        }

        void HandleBattleOver(Common.EnumsAndConstants.Battle.BattleOverReasons obj)
        {
            MyAssert.IsNotNull(queue, "BattleAbilitiesEffectsCompound, HandleBattleOver, queue");
            // The queue is stopped, then cleared, so pending effects do not play after the battle
            // ends.
            queue.StopQueueProcessor();
	        queue.Clear();
        }
        
		void HandlePlayAnimationInstruction(PlayAnimationData playAnimationData)
		{
			// Instructions that arrive before any battlefield with bindings are dropped.
			if (bindings == null)
			{
				return;
			}

			MyAssert.IsNotNull(settings, "BattleAbilitiesEffectsCompound, HandlePlayAnimationInstruction, settings");
			if (settings.GetSetting(Common.EnumsAndConstants.BoolSettings.DontShowBattleAbilitiesAnimations))
			{
				return;
			}
			
			MyAssert.IsNotNull(effectDataProvider, "BattleAbilitiesEffectsCompound, HandlePlayAnimationInstruction, effectDataProvider");
			MyAssert.IsNotNull(playAnimationData, "BattleAbilitiesEffectsCompound, HandlePlayAnimationInstruction, playAnimationData");
			MyAssert.IsNotNull(gameStateData, "BattleAbilitiesEffectsCompound, HandlePlayAnimationInstruction, gameStateData");
			MyAssert.IsNotNull(battleParticipantsModel, "BattleAbilitiesEffectsCompound, HandlePlayAnimationInstruction, battleParticipantsModel");
			// Lookup by effect id, the player's race and the participant type of the instructing
			// user; null means no matching effect.
			var effectData = effectDataProvider.GetEffectData(playAnimationData.AbilityEffectId, gameStateData.Race,
				battleParticipantsModel.GetParticipantType(playAnimationData.UserId));
			
			if (effectData == null)
			{
				return;
			}

			// The effect does not play here; it runs when the queue reaches this command.
			queue.Enqueue(Command());
			
			IEnumerator Command()
			{
				// Checked again because the command runs later; Unity's null comparison is also
				// true for a destroyed component.
				if (bindings == null)
				{
					yield break;
				}
			
				PlayEffect(effectData, false);
				// Only this fixed delay is yielded, not the effect's own playback.
				yield return wait;
			}
		}

		/// <summary>
		/// Requires bindings from a battlefield; the prefab is instantiated under the container
		/// that the effect's Layer selects.
		/// </summary>
		public IBattleAbilityEffectCapsule PlayEffect(AbilityEffectData effectData, bool loop)
		{
		    MyAssert.IsNotNull(effectData, "BattleAbilitiesEffectsCompound, PlayEffect, effectData");
		    MyAssert.IsNotNull(bindings, "BattleAbilitiesEffectsCompound, PlayEffect, bindings");
		    var layer = effectData.Layer == AbilityEffectData.Layers.OverChips ? bindings.containerOverChips : bindings.containerUnderChips;

            // worldPositionStays false keeps the prefab's local transform relative to the
            // container.
            var effectObject = Instantiate(bindings.effectCapsulePrefab, layer, false);
			effectObject.Setup(paths, Convergence.Ask<ICacheBreakersProvider>(), effectData, loop, tweener);
			return effectObject;
		}
	}
}
