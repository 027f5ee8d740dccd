/*
 * Runs the battle ability panel. Start resolves its services through Convergence and subscribes to
 * battle notifications. Each new battlefield object supplies an AbilitiesView, whose click,
 * long-press and cell-press events feed back in. When a participant's spells list arrives, its
 * entries get prototype text filled in, go into one shared AbilitiesModel, and have their icons
 * fetched asynchronously. Turn changes, spell casts and block instructions update cooldowns in
 * that model. A click either sends an ability's usage at once or enters a targeting state, which
 * the next cell press resolves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common;
using Prividex.Code.Common.Data.Battle;
using static Prividex.Code.Common.Data.Battle.BattleProtocol;
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas;
using Prividex.Code.Common.Data.Battle.ServerToClientCommands;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.EnumsAndConstants.Battle;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.Battle;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.Battle.Abstractions;
using Prividex.Code.Modules.Battle.Battlefield.AbilitiesPrototypes.Abstractions;
using com.rensavik.Unity.Converged;
using UnityEngine;

namespace Prividex.Code.Modules.Battle.Battlefield.Abilities
{
	/// <summary>
	/// Контроллер панели умений.
	/// </summary>
	internal class AbilitiesController : ConvergedMonoBehaviour, IBattleAbilityInvoker, IBattleAbilitiesModelProvider
	{
		private IBattleCommandsSender commandsSender;
		private ITextureProvider textureProvider;
		private IBattleAbilitiesPathsProvider pathsProvider;

		/// <summary>
		/// Created once in Start and shared with every view and with GetBattleAbilitiesModel
		/// callers; it outlives battlefields and is only cleared, not recreated, in
		/// HandleBattlefieldDestroy.
		/// </summary>
		private AbilitiesModel allAbilitiesModel;
		private IAllBattleParticipantsModel participantsModel;
		private IBattlefieldModel battlefieldModel;

		/// <summary>
		/// User ids whose spells list has already been requested, so CheckAndRequestSpellsList
		/// sends at most one request per id until the id is removed or the list is cleared.
		/// </summary>
		private List<int> participantsWithAbilities;

		/// <summary>
		/// In mouse mode the Heal super cursor doubles as the visible sign that an ability is
		/// waiting for a target; HandleBattlefieldDestroy reads it back to decide whether to reset.
		/// </summary>
		private IMouseCursorController targeter;
		private IGetChipTypeByPosition chipTypeGetter;

		/// <summary>
		/// Null until the first HandleNewBattlefield and again after HandleBattlefieldDestroy;
		/// touch-mode target hints call into it directly, so targeting assumes a battlefield is
		/// present.
		/// </summary>
		private AbilitiesView view;

		#region MonoBehaviour's Methods

		/// <summary>
		/// The model and the requested-ids list are created before any subscription, so handlers
		/// that fire later always find them; GetBattleAbilitiesModel returns null if asked before
		/// Start has run.
		/// </summary>
		private void Start()
		{
			participantsWithAbilities = new List<int>();
			allAbilitiesModel = ScriptableObject.CreateInstance<AbilitiesModel>();
			battlefieldModel = Convergence.Ask<IBattleModelProvider>().GetBattleModel();
			MyAssert.IsNotNull(battlefieldModel, "AbilitiesController, Start, battlefieldModel");
			// This only refreshes the local player's active state; cooldown decrements come
			// separately through IBattleTurnChangeNotifier and HandleTurnChange.
			battlefieldModel.OnTurnChange += UpdatePlayerAbilitiesActiveState;
			participantsModel = Convergence.Ask<IAllBattleParticipantsModelProvider>().GetAllBattleParticipantsModel();
			commandsSender = Convergence.Ask<IBattleCommandsSender>();
			textureProvider = Convergence.Ask<ITextureProvider>();
			pathsProvider = Convergence.Ask<IBattleAbilitiesPathsProvider>();
			targeter = Convergence.Ask<IMouseCursorController>();
			chipTypeGetter = Convergence.Ask<IGetChipTypeByPosition>();
			var clientAddRemoveNotifier = Convergence.Ask<IClientAddRemoveNotifier>();
			MyAssert.IsNotNull(clientAddRemoveNotifier, "AbilitiesController, Start, clientAddRemoveNotifier");
			clientAddRemoveNotifier.OnClientAdded += HandleClientAdded;
			clientAddRemoveNotifier.OnClientRemoved += HandleClientRemoved;
			var spellCastNotifier = Convergence.Ask<ISpellCastNotifier>();
			MyAssert.IsNotNull(spellCastNotifier, "AbilitiesController, Start, spellCastNotifier");
			spellCastNotifier.OnSpellCast += HandleSpellCast;
			var newBattlefieldNotifier = Convergence.Ask<INewBattlefieldNotifier>();
			MyAssert.IsNotNull(newBattlefieldNotifier, "AbilitiesController, Start, newBattlefieldNotifier");
			newBattlefieldNotifier.OnNewBattlefield += HandleNewBattlefield;
			var battlefieldDestroyNotifier = Convergence.Ask<IBattlefieldDestroyNotifier>();
			MyAssert.IsNotNull(battlefieldDestroyNotifier, "AbilitiesController, Start, battlefieldDestroyNotifier");
			battlefieldDestroyNotifier.OnBattlefieldDestroy += HandleBattlefieldDestroy;
			var battleTurnChangeNotifier = Convergence.Ask<IBattleTurnChangeNotifier>();
			MyAssert.IsNotNull(battleTurnChangeNotifier, "AbilitiesController, Start, battleTurnChangeNotifier");
			battleTurnChangeNotifier.OnBattleTurnChange += HandleTurnChange;
			var opponentChangeNotifier = Convergence.Ask<IOpponentChangeNotifier>();
			MyAssert.IsNotNull(opponentChangeNotifier, "AbilitiesController, Start, opponentChangeNotifier");
			opponentChangeNotifier.OnOpponentChange += HandleOpponentChange;
			var spellsListArriveNotifier = Convergence.Ask<ISpellsListArriveNotifier>();
			MyAssert.IsNotNull(spellsListArriveNotifier, "AbilitiesController, Start, spellsListArriveNotifier");
			spellsListArriveNotifier.OnSpellsListArrive += HandleArrivedSpellsList;
			var spellBlockNotifier = Convergence.Ask<ISpellBlockNotifier>();
			MyAssert.IsNotNull(spellBlockNotifier, "AbilitiesController, Start, spellBlockNotifier");
			spellBlockNotifier.OnBlockSpellDataInstruction += HandleSpellBlock;
		}

		#endregion

		/// <summary>
		/// Applies a server block to the target user's ability with the given EffectId, and to
		/// every ability in its cooldown group. For example, with A and B in group 3 and C in group
		/// 0, blocking A with cooldown 2 sets A and B to 2 and leaves C alone. If no ability
		/// matches, nothing changes.
		/// </summary>
		private void HandleSpellBlock(BlockSpellData data)
		{
			MyAssert.IsNotNull(allAbilitiesModel, "AbilitiesController, HandleSpellBlock, allAbilitiesModel");
			MyAssert.IsNotNull(data, "AbilitiesController, HandleSpellBlock, data");
			var participantAbilities = allAbilitiesModel.GetAbilitiesOfParticipant(data.TargetUserId);
			MyAssert.IsNotNull(participantAbilities, "AbilitiesController, HandleSpellBlock, participantAbilities");
			var abilityModel = participantAbilities.Find(model => model.EffectId == data.EffectId);

			if (abilityModel != null)
			{
				// The found ability is listed first and FindAll matches it again; the repeat is
				// harmless because every entry gets the same value.
				var abilityModels = new List<OneAbilityModel>{abilityModel};
				var cooldownGroup = abilityModel.CooldownGroup;
				// Group 0 means the ability shares its cooldown with nothing else, so only the
				// blocked one is set.
				if (cooldownGroup != 0)
					abilityModels.AddRange(participantAbilities.FindAll(abilityModel1 => abilityModel1.CooldownGroup == cooldownGroup));

				foreach (var model in abilityModels)
					model.CooldownCurrent = data.Cooldown;
			}
		}

		/// <summary>
		/// Создает кнопки умений для участников боя.
		/// </summary>
		private void HandleNewBattlefield(GameObject newBattlefield)
		{
			DebugTimeTracker.Log("AbilitiesController.HandleNewBattlefield start.");
			// A previous view still attached must lose its handlers before the field is
			// overwritten, otherwise the old view could keep invoking this controller.
			if (view!=null)
				Unsubscribe();
			view = newBattlefield.GetComponent<AbilitiesView>();
			MyAssert.IsNotNull(view, "AbilitiesController, HandleNewBattlefield, view");
			view.SetModels(allAbilitiesModel, participantsModel, battlefieldModel);
			view.OnAbilityClick += HandleAbilityClick;
			// Long press is only wired in touch mode; Unsubscribe removes it unconditionally,
			// which is a no-op for a C# event handler that was never added.
			if (ApplicationConfig.IsTouchMode)
				view.OnAbilityLongPress += HandleAbilityLongPress;
			// The cell-press notifier lives on the view's own GameObject, so it is re-fetched for
			// each view.
			var mouseDownOnCellNotifier = view.GetComponent<IMouseDownOnCellNotifier>();
			MyAssert.IsNotNull(mouseDownOnCellNotifier, "AbilitiesController, HandleNewBattlefield, mouseDownOnCellNotifier");
			mouseDownOnCellNotifier.OnMouseDownOnCell += HandleMouseDownOnCell;
			DebugTimeTracker.Log("AbilitiesController.HandleNewBattlefield end.");
		}

		/// <summary>
		/// Mirrors the subscriptions made in HandleNewBattlefield and must run while the view field
		/// still points at the view being released.
		/// </summary>
		private void Unsubscribe()
		{
			MyAssert.IsNotNull(view, "AbilitiesController, Unsubscribe, view");
			view.OnAbilityClick -= HandleAbilityClick;
			view.OnAbilityLongPress -= HandleAbilityLongPress;
			var mouseDownOnCellNotifier = view.GetComponent<IMouseDownOnCellNotifier>();
			MyAssert.IsNotNull(mouseDownOnCellNotifier, "AbilitiesController, Unsubscribe, mouseDownOnCellNotifier");
			mouseDownOnCellNotifier.OnMouseDownOnCell -= HandleMouseDownOnCell;
		}

		/// <summary>
		/// Освобождает связанные с текущим боем ресурсы.
		/// </summary>
		private void HandleBattlefieldDestroy()
		{
			MyAssert.IsNotNull(targeter, "AbilitiesController, HandleBattlefieldDestroy, targeter");
			// A Heal cursor means targeting was in progress, so its visual cue is cancelled: the
			// hint in touch mode, the cursor otherwise.
			if (targeter.GetCurrentSuperCursor() == MouseCursors.Heal)
			{
				if (ApplicationConfig.IsTouchMode)
					view.HideTargetHint();
				else
					targeter.SetSuperCursorTo(MouseCursors.Default);
			}
			MyAssert.IsNotNull(allAbilitiesModel, "AbilitiesController, HandleBattlefieldDestroy, allAbilitiesModel");
			allAbilitiesModel.Clear();
			MyAssert.IsNotNull(participantsWithAbilities, "AbilitiesController, HandleBattlefieldDestroy, participantsWithAbilities");
			participantsWithAbilities.Clear();
			MyAssert.IsNotNull(battlefieldModel, "AbilitiesController, HandleBattlefieldDestroy, battlefieldModel");
			// Clearing the pending ability stops a cell press arriving after teardown from sending
			// a usage command for the old battle.
			battlefieldModel.TargetingWithAbility = null;
			// The view may already be null if destroy arrives without a preceding battlefield.
			if (view != null)
			{
				Unsubscribe();
				view.Shutdown();
				view = null;
			}
		}

		/// <summary>
		/// Resolves a pending targeted ability. A cell holding a chip sends the usage; an empty
		/// cell just cancels. Either way, targeting ends after one press.
		/// </summary>
		private void HandleMouseDownOnCell(Vector3Int cell)
		{
			MyAssert.IsNotNull(battlefieldModel, "AbilitiesController, HandleMouseDownOnCell, battlefieldModel");
			if (battlefieldModel.TargetingWithAbility != null)
			{
				MyAssert.IsNotNull(chipTypeGetter, "AbilitiesController, HandleMouseDownOnCell, chipTypeGetter");
				var chipType = chipTypeGetter.GetChipTypeByPosition(cell);
				if (chipType != ChipTypes.Empty) // Если в ячейке есть фишка
				{
					MyAssert.IsNotNull(commandsSender, "AbilitiesController, HandleMouseDownOnCell, commandsSender");
					MyAssert.IsNotNull(battlefieldModel, "AbilitiesController, HandleMouseDownOnCell, battlefieldModel");
					MyAssert.IsNotNull(battlefieldModel.TargetingWithAbility, "AbilitiesController, HandleMouseDownOnCell, TargetingWithAbility");
					// The cell is packed as x plus y shifted left by 8, e.g. (3, 5) becomes 3 +
					// 1280 = 1283; x must stay below 256 for the two parts not to overlap.
					commandsSender.SendAbilityUsage(battlefieldModel.BattleId, (byte)battlefieldModel.TargetingWithAbility.Type,
						battlefieldModel.TargetingWithAbility.Id, (short)AbilityTargetFlags.FieldChipOrRowOrColumn, cell.x + (cell.y << 8));
				}
				battlefieldModel.TargetingWithAbility = null;
				if (ApplicationConfig.IsTouchMode)
					view.HideTargetHint();
				else
					targeter.SetSuperCursorTo(MouseCursors.Default);
			}
		}

		private void HandleAbilityClick(OneAbilityView abilityView)
		{
			MyAssert.IsNotNull(abilityView, "AbilitiesController, HandleAbilityClick, abilityView");
			InnerInvokeAbility(abilityView.AbilityModel);
		}

		/// <summary>
		/// An ability counts as the player's own when the same model instance is in the left fore
		/// participant's list. Every registered IBattleAbilityInfoInvokeHandler is then told about
		/// it.
		/// </summary>
		private void HandleAbilityLongPress(OneAbilityView abilityView)
		{
			var abilityModel = abilityView.AbilityModel;
			var myAbilityModels = allAbilitiesModel.GetAbilitiesOfParticipant(participantsModel.LeftForeParticipantId);
			var isMy = myAbilityModels.Exists(model => model == abilityModel);
			Convergence.AskAll<IBattleAbilityInfoInvokeHandler>().ForEach(handler =>
				handler.HandleBattleAbilityInfoInvoke(abilityModel, isMy));
		}

		/// <summary>
		/// Public entry for IBattleAbilityInvoker; takes the same path as a button click.
		/// </summary>
		public void InvokeAbility(IOneAbilityModel abilityModel)
		{
			InnerInvokeAbility(abilityModel);
		}

		/// <summary>
		/// Flags are checked in priority order: field target first, then Self, then AutoOnly. An
		/// ability with none of them does nothing. No cooldown is touched here; the model's
		/// UseAbility runs only when a spell-cast notification comes back.
		/// </summary>
		private void InnerInvokeAbility(IOneAbilityModel abilityModel)
		{
			MyAssert.IsNotNull(abilityModel, "AbilitiesController, InvokeAbility, abilityModel");

			// Если способность требует таргета
			if (abilityModel.HasTargetFlag(AbilityTargetFlags.FieldChipOrRowOrColumn))
			{
				MyAssert.IsNotNull(battlefieldModel, "AbilitiesController, InvokeAbility, battlefieldModel");
				// Nothing is sent yet; the stored ability waits for HandleMouseDownOnCell to
				// supply the cell.
				battlefieldModel.TargetingWithAbility = abilityModel; 
				if (ApplicationConfig.IsTouchMode)
					view.ShowTargetHint();
				else
					targeter.SetSuperCursorTo(MouseCursors.Heal);
			}
			// Если способность кидается на себя
			else if (abilityModel.HasTargetFlag(AbilityTargetFlags.Self))
			{
				// Self and AutoOnly abilities send immediately with target value 0, since no cell
				// is involved.
				commandsSender.SendAbilityUsage(battlefieldModel.BattleId,
					(byte)abilityModel.Type, abilityModel.Id, (short)AbilityTargetFlags.Self, 0);
			}
			// Если у нас просто баф
			else if (abilityModel.HasTargetFlag(AbilityTargetFlags.AutoOnly))
			{
				MyAssert.IsNotNull(commandsSender, "AbilitiesController, InvokeAbility, commandsSender");
				MyAssert.IsNotNull(battlefieldModel, "AbilitiesController, InvokeAbility, battlefieldModel");
				commandsSender.SendAbilityUsage(battlefieldModel.BattleId,
					(byte)abilityModel.Type, abilityModel.Id, (short)AbilityTargetFlags.AutoOnly, 0);
			}
		}

		private void HandleClientRemoved(int userId)
		{
			MyAssert.IsNotNull(participantsWithAbilities, "AbilitiesController, HandleClientRemoved, participantsWithAbilities");
			// Dropping the id lets CheckAndRequestSpellsList request the list again if the same
			// user is added later.
			participantsWithAbilities.Remove(userId);
		}

		private void HandleClientAdded(int userId)
		{
			CheckAndRequestSpellsList(userId);
		}

		private void HandleOpponentChange()
		{
			MyAssert.IsNotNull(commandsSender, "AbilitiesController, HandleOpponentChange, commandsSender");
			MyAssert.IsNotNull(participantsModel, "AbilitiesController, HandleOpponentChange, participantsModel");
			// This bypasses participantsWithAbilities, so the new opponent's list is requested on
			// every change without being recorded.
			commandsSender.SendSpellsListRequest(participantsModel.RightForeParticipantId);
		}

		/// <summary>
		/// Если список способностей данного пользователя еще не был запрошен, запрашиваем.
		/// </summary>
		private void CheckAndRequestSpellsList(int userId)
		{
			MyAssert.IsNotNull(participantsWithAbilities, "AbilitiesController, CheckAndRequestSpellsList, participantsWithAbilities");
			if (participantsWithAbilities.Contains(userId))
				return;
			MyAssert.IsNotNull(commandsSender, "AbilitiesController, CheckAndRequestSpellsList, commandsSender");
			commandsSender.SendSpellsListRequest(userId);
			participantsWithAbilities.Add(userId);
		}

		/// <summary>
		/// Cooldowns tick for the side that just finished its turn: the local (left fore)
		/// participant if it was our turn, otherwise the right fore participant, but only when that
		/// id is valid.
		/// </summary>
		private void HandleTurnChange(bool wasMyTurn, bool isNowMyTurn)
		{
			MyAssert.IsNotNull(participantsModel, "AbilitiesController, HandleTurnChange, participantsModel");
			if (wasMyTurn)
			{
				MyAssert.IsNotNull(allAbilitiesModel, "AbilitiesController, HandleTurnChange, allAbilitiesModel");
				allAbilitiesModel.DecrementCooldowns(participantsModel.LeftForeParticipantId);
			}
			else
			{
				if (participantsModel.IsRightParticipantIdGood)
				{
					MyAssert.IsNotNull(allAbilitiesModel, "AbilitiesController, HandleTurnChange, allAbilitiesModel");
					allAbilitiesModel.DecrementCooldowns(participantsModel.RightForeParticipantId);
				}
			}
		}

		private void HandleSpellCast(SpellCastData spellCastData)
		{
			MyAssert.IsNotNull(battlefieldModel, "AbilitiesController, HandleSpellCast, battlefieldModel");
			// Casts reported while no battlefield size is set are ignored, so cooldowns are not
			// applied outside an active field.
			if (battlefieldModel.Size == BattlefieldSizes.Unset)
				return;
			MyAssert.IsNotNull(allAbilitiesModel, "AbilitiesController, HandleSpellCast, allAbilitiesModel");
			MyAssert.IsNotNull(spellCastData, "AbilitiesController, HandleSpellCast, spellCastData");
			allAbilitiesModel.UseAbility(spellCastData.UserId, spellCastData.AbilityId);
		}

		/// <summary>
		/// Marks the local participant's abilities usable or not according to IsMyTurn; called on
		/// model turn change and whenever that participant's list is replaced.
		/// </summary>
		private void UpdatePlayerAbilitiesActiveState()
		{
			MyAssert.IsNotNull(allAbilitiesModel, "AbilitiesController, UpdatePlayerAbilitiesActiveState, allAbilitiesModel");
			MyAssert.IsNotNull(participantsModel, "AbilitiesController, UpdatePlayerAbilitiesActiveState, participantsModel");
			allAbilitiesModel.SetParticipantAbilitiesTurn(participantsModel.LeftForeParticipantId, battlefieldModel.IsMyTurn);
		}

		/// <summary>
		/// Обрабатывает полученный с сервера список способностей.
		/// </summary>
		/// <param name="command">Список способностей.</param>
		private void HandleArrivedSpellsList(CommandSpellsList command)
		{
			MyAssert.IsNotNull(command, "AbilitiesController, HandleArrivedSpellsList, command");
			MyAssert.IsNotNull(command.SpellsList, "AbilitiesController, HandleArrivedSpellsList, SpellsList");
			MyAssert.IsNotNull(command.ConsumablesList, "AbilitiesController, HandleArrivedSpellsList, ConsumablesList");
			// Spells and consumables are merged into one list, spells first, and handled
			// identically from here on.
			var datas = command.SpellsList.Concat(command.ConsumablesList).ToList();
			// The list names each ability's articule only: its title, description and icon are its prototype's (049).
			var prototypes = Convergence.Ask<IBattleAbilitiesPrototypeDataProvider>();
			foreach (var data in datas)
			{
				// Prototype text is used only when the provider exists and reports ready;
				// otherwise the entry keeps whatever the server sent.
				var prototype = prototypes != null && prototypes.IsReady ? prototypes.GetAbilityPrototypeData(data.EffectId) : null;
				if (prototype == null)
					continue;
				// The ??= assignments only fill missing fields, so any title, description or image
				// name from the server takes precedence over the prototype's.
				data.Title ??= prototype.Title;
				data.Description ??= prototype.Description;
				data.ImageName ??= prototype.ImageName;
			}
			MyAssert.IsNotNull(allAbilitiesModel, "AbilitiesController, HandleArrivedSpellsList, allAbilitiesModel");
			MyAssert.IsNotNull(participantsModel, "AbilitiesController, HandleArrivedSpellsList, participantsModel");
			// The last argument tells the model whether these abilities belong to the local
			// player.
			allAbilitiesModel.SetAbilitiesDatasForParticipant(command.UserId, datas, command.UserId == participantsModel.LeftForeParticipantId);
			// Freshly stored models for the local player need their turn state set immediately,
			// rather than waiting for the next turn change.
			if (command.UserId == participantsModel.LeftForeParticipantId)
				UpdatePlayerAbilitiesActiveState();

			// Подгружаем картинки
			MyAssert.IsNotNull(datas, "AbilitiesController, HandleArrivedSpellsList, datas");
			MyAssert.IsNotNull(pathsProvider, "AbilitiesController, HandleArrivedSpellsList, pathsProvider");
			MyAssert.IsNotNull(textureProvider, "AbilitiesController, HandleArrivedSpellsList, textureProvider");
			foreach (var abilityData in datas)
			{
				MyAssert.IsNotNull(abilityData, "AbilitiesController, HandleArrivedSpellsList, abilityData");
				// Icons are requested per stored model, looked up by user and EffectId, so each
				// model sharing an articule gets its own texture assignment.
				var articuleAbilitiesModels = allAbilitiesModel.GetAbilitiesModelsByParticipantAndArticuleId(command.UserId, Convert.ToInt32(abilityData.EffectId));
				MyAssert.IsNotNull(articuleAbilitiesModels, "AbilitiesController, HandleArrivedSpellsList, articuleAbilitiesModels");
				foreach (var oneAbilityModel in articuleAbilitiesModels)
				{
					MyAssert.IsNotNull(oneAbilityModel, "AbilitiesController, HandleArrivedSpellsList, oneAbilityModel");
					var imageName = oneAbilityModel.ImageName;
					// The path is the abilities image directory with the model's ImageName
					// appended; the callback sets the texture whenever the asynchronous load
					// finishes.
					var imagePathToRequest = pathsProvider.GetPathToAbilitiesImagesDirectory() + imageName;
					textureProvider.GetRemoteTextureAsync(imagePathToRequest,
						texture2D => oneAbilityModel.Texture = texture2D, false);
				}
			}
		}

		/// <summary>
		/// Возвращает набор моделей со способностями.
		/// </summary>
		/// <returns>Набор со способностями.</returns>
		public IBattleAbilitiesModel GetBattleAbilitiesModel()
		{
			// Returns the same instance the views and handlers mutate, so callers see live
			// cooldown and turn changes.
			return allAbilitiesModel;
		}
	}
}
