/*
 * Plays a sound through the sound controller for battle start, battle end, moves, some server
 * notifications and some spell casts. Start fetches its collaborators from Convergence and
 * subscribes one handler per event source. Only the sound controller and the participants provider
 * are kept as fields, and each is fetched before any handler that uses it is subscribed, so no
 * handler sees either unassigned. Notification types, end reasons and spell types that the
 * handlers don't match play nothing.
 */
using Prividex.Code.Common.Utils;
using Prividex.Code.Common.Interfaces.Battle;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.EnumsAndConstants.Battle;
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas;
using static Prividex.Code.Common.Data.Battle.BattleProtocol;
using ZenbeRix.Common.SoundSystem.SoundController;

namespace Prividex.Code.Modules.Battle {
	/// <summary>
	/// Plays battle sound cues in reply to battle, move, spell and notification events gathered in
	/// Start.
	/// </summary>
	internal class BattleSoundsController : ConvergedMonoBehaviour {
		/// <summary>
		/// Fetched in Start without an assert right after it. Each handler asserts it just before
		/// playing, except the no-chips-can-move path.
		/// </summary>
		private ISoundController soundController;
		/// <summary>
		/// The provider is stored rather than the participants model, so HandleSpellcast reads the
		/// model as it stands at each cast.
		/// </summary>
		private IAllBattleParticipantsModelProvider participantsProvider;

		private void Start () {
			MyAssert.IsNotNull(Convergence, "BattleSoundsController, Start, Convergence");
			// This comes first among the fetches, before any subscription below, so every handler
			// that fires already has a controller to play through.
			soundController = Convergence.Ask<ISoundController> ();

			MyAssert.IsNotNull(Convergence, "BattleSoundsController, Start, Convergence");
			IBattleOverNotifier battleOverNotifier = Convergence.Ask<IBattleOverNotifier>();
			MyAssert.IsNotNull(battleOverNotifier, "BattleSoundsController, Start, battleOverNotifier");
			battleOverNotifier.OnBattleOver += HandleBattleOver;

			IBattleStartupInstructor battleStartupInstructor = Convergence.Ask<IBattleStartupInstructor>();
			MyAssert.IsNotNull(battleStartupInstructor, "BattleSoundsController, Start, battleStartupInstructor");
			battleStartupInstructor.OnBattleStartupInstruction += HandleBattleStartupInstruction;

			IBattleNotificationsDispatcher notificationsDispatcher = Convergence.Ask<IBattleNotificationsDispatcher>();
			MyAssert.IsNotNull(notificationsDispatcher, "BattleSoundsController, Start, notificationsDispatcher");
			notificationsDispatcher.OnInstantNotificationFromServer += HandleNotification;

			IOnMoveNotifier onMoveNotifier = Convergence.Ask<IOnMoveNotifier>();
			MyAssert.IsNotNull(onMoveNotifier, "BattleSoundsController, Start, onMoveNotifier");
			onMoveNotifier.OnMove += HandleMove;

			// This is fetched before OnSpellCast is subscribed below, which is the only handler
			// that reads it.
			participantsProvider = Convergence.Ask<IAllBattleParticipantsModelProvider>();
			MyAssert.IsNotNull(participantsProvider, "BattleSoundsController, Start, participantsProvider");

			ISpellCastNotifier spellCastNotifier = Convergence.Ask<ISpellCastNotifier> ();
			MyAssert.IsNotNull(spellCastNotifier, "BattleSoundsController, Start, spellCastNotifier");
			spellCastNotifier.OnSpellCast += HandleSpellcast;
		}

		private void HandleSpellcast (SpellCastData spellCastData) {
			MyAssert.IsNotNull(spellCastData, "BattleSoundsController, HandleSpellcast, spellCastData");
			// Only consumables cast by the left participant play the friend cue, and only when the
			// left participant id is valid.
			if (spellCastData.Type == AbilityTypes.Consumable) {
				MyAssert.IsNotNull(participantsProvider, "BattleSoundsController, HandleSpellcast, participantsProvider");
				IAllBattleParticipantsModel participants = participantsProvider.GetAllBattleParticipantsModel ();
				MyAssert.IsNotNull(participants, "BattleSoundsController, HandleSpellcast, participants");
				// The && short-circuits, so when the left id isn't valid, the cast's UserId is
				// never compared with it and no cue plays even if the values match.
				if (
					participants.IsLeftParticipantIdGood &&
					spellCastData.UserId == participants.LeftForeParticipantId
				) {
					MyAssert.IsNotNull(soundController, "BattleSoundsController, HandleSpellcast, soundController");
					soundController.PlaySound (SoundFile.c_friend);
				}
			}
		}

		/// <summary>
		/// Fires on every move reply from the server, whichever side moved.
		/// </summary>
		private void HandleMove () {
			// There is no check on who moved, so both sides' moves play the same cue.
			MyAssert.IsNotNull(soundController, "BattleSoundsController, HandleMove, soundController");
			soundController.PlaySound (SoundFile.c_move);
		}

		private void HandleNotification (InstantNotificationData notificationData) {
			// There is no default case, so any notification type not listed here is dropped
			// without a sound.
			switch(notificationData.Type){
			// Both outcomes, combos and plain chip attacks all share the damage cue.
			case InstantNotificationTypes.FightWon:
			case InstantNotificationTypes.FightLoose:
			case InstantNotificationTypes.Combo33:
			case InstantNotificationTypes.Combo44:
			case InstantNotificationTypes.NormalChipAttack:
			case InstantNotificationTypes.Combo333:
			case InstantNotificationTypes.Combo444:
			case InstantNotificationTypes.Combo43:
			case InstantNotificationTypes.Combo34:
				MyAssert.IsNotNull(soundController, "BattleSoundsController, HandleBattleStartupInstruction, soundController");
				soundController.PlaySound (SoundFile.c_damage);
				break;
			// soundController is not asserted on this path, unlike the damage case.
			case InstantNotificationTypes.NoChipsCanMove:
				soundController.PlaySound (SoundFile.c_mod);
				break;
			}
		}

		private void HandleBattleStartupInstruction () {
			MyAssert.IsNotNull(soundController, "BattleSoundsController, HandleBattleStartupInstruction, soundController");
			// This plays each time the startup instructor raises its event, with no guard against
			// repeats.
			soundController.PlaySound (SoundFile.c_start);
		}

		private void HandleBattleOver (BattleOverReasons reason) {
			// Other end reasons play no end cue.
			switch(reason){
			case BattleOverReasons.LeftForeParticipantIsDead:
			case BattleOverReasons.EnemyForeSlain:
			case BattleOverReasons.ChipsEnded:
				MyAssert.IsNotNull(soundController, "BattleSoundsController, HandleBattleOver, soundController");
				soundController.PlaySound (SoundFile.c_end);
				break;
			}
		}
	}
}
