/*
 * Turns pointer input on the battlefield into chip selection and swap moves, and keeps the shared
 * BattlefieldModel in step with server replies. Start looks up its collaborators through
 * Convergence and subscribes to handshake, new-battlefield, command and model events, and
 * HandleNewBattlefield then hooks each view's mouse events. Dragging onto an adjacent cell makes a
 * provisional "fake" swap in the model, which mouse-up sends to the server; clicks select a chip,
 * and a later click on a neighbour sends that swap. A failed field command, a game mode change or
 * loss of interactivity undoes any fake swap.
 */
using UnityEngine;
using System;
using System.Collections;
using com.rensavik.Unity.Converged;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Interfaces.Battle;
using static Prividex.Code.Common.Data.Battle.BattleProtocol;
using Prividex.Code.Common.Utils;
using Prividex.Code.Common.Data.Battle.ServerToClientCommands;

namespace Prividex.Code.Modules.Battle.Battlefield {
	internal class BattleChipsInteractionsController : ConvergedMonoBehaviour, IOnMoveNotifier {
		/// <summary>
		/// Set when a move is sent and cleared by a move command or a handshake success; while it
		/// is set, hover handling is skipped.
		/// </summary>
		private bool waitingServerReply;
		/// <summary>
		/// Chip currently marked IsOver, kept so RemoveCellHighlight can clear that mark before
		/// another chip gets it.
		/// </summary>
		private IChipModel overChipModel;

		/// <summary>
		/// Cell where the current drag started; fake swaps and the click-versus-drag test are
		/// measured from it.
		/// </summary>
		private Vector3Int dragBeganOnCell;
		private bool isDragging;

		private BattlefieldModel battlefieldModel;
		private IBattleCommandsSender battleCommandsSender;

		/// <summary>
		/// Pending Unblock coroutine, held so a later interactivity change can stop it before it
		/// sets IsInteractive.
		/// </summary>
		private IEnumerator unblockCoroutine;
		private WaitForSeconds unblockWait;

		public event Action OnMove;

		private void Start () {
			// One WaitForSeconds is reused by every Unblock run, giving a 0.25 second delay before
			// input is re-enabled.
			unblockWait = new WaitForSeconds(0.25f);
			MyAssert.IsNotNull(Convergence, "BattleChipsInteractionsController, Start, Convergence");

			IBattleHandshakeSuccessNotifier handshakeSuccessNotifier = Convergence.Ask<IBattleHandshakeSuccessNotifier>();
			handshakeSuccessNotifier.OnHandshakeSuccess += HandleHandshakeSuccess;

			INewBattlefieldNotifier newBattlefieldNotifier = Convergence.Ask<INewBattlefieldNotifier>();
			newBattlefieldNotifier.OnNewBattlefield += HandleNewBattlefield;

			IBattleCommandsDispatcher commandsDispatcher = Convergence.Ask<IBattleCommandsDispatcher>();
			MyAssert.IsNotNull(commandsDispatcher, "BattleChipsInteractionsController, Start, commandsDispatcher");
			commandsDispatcher.AddCommandHandler<CommandMove>(HandleMoveCommand);
			commandsDispatcher.AddCommandHandler<CommandGetField>(HandleGetFieldCommand);

			IBattleModelProvider modelProvider = Convergence.Ask<IBattleModelProvider>();
			MyAssert.IsNotNull(modelProvider, "BattleChipsInteractionsController, Start, modelProvider");
			// The provider's model is cast to the concrete BattlefieldModel because the fake-swap
			// state and the selection live on that type.
			battlefieldModel = (BattlefieldModel)modelProvider.GetBattleModel();

			MyAssert.IsNotNull(battlefieldModel, "BattleChipsInteractionsController, Start, battlefieldModel");
			// Blocking changes and turn changes share one handler, which recomputes interactivity
			// from both flags.
			battlefieldModel.OnInteractionBlockChange += UpdateInteractivityState;
			battlefieldModel.OnTurnChange += UpdateInteractivityState;
			battlefieldModel.OnGameModeChange += HandleGameModeChange;

			battleCommandsSender = Convergence.Ask<IBattleCommandsSender>();
			MyAssert.IsNotNull(battleCommandsSender, "BattleChipsInteractionsController, Start, battleCommandsSender");

			IBattleQueueProcessorProvider queueProvider = Convergence.Ask<IBattleQueueProcessorProvider>();
			MyAssert.IsNotNull(queueProvider, "BattleChipsInteractionsController, Start, queueProvider");
		}

		/// <summary>
		/// A fresh handshake clears any wait for a move reply, so hover input resumes.
		/// </summary>
		private void HandleHandshakeSuccess () {
			waitingServerReply = false;
		}

		private void HandleGameModeChange () {
			MyAssert.IsNotNull(battlefieldModel, "BattleChipsInteractionsController, HandleGameModeChange, battlefieldModel");
			if (battlefieldModel.IsFakeSwapInEffect) {
				CancelFake ();
			}
		}

		/// <summary>
		/// Calls PerformSwap again on the same two cells to put them back, then clears the flag so
		/// mouse-up will not send the move.
		/// </summary>
		private void CancelFake () {
			MyAssert.IsNotNull(battlefieldModel, "BattleChipsInteractionsController, CancelFake, battlefieldModel");
			battlefieldModel.PerformSwap (battlefieldModel.FakeSwapFrom, battlefieldModel.FakeSwapTo);
			battlefieldModel.IsFakeSwapInEffect = false;
		}

		private void HandleMoveCommand (CommandMove command) {
			waitingServerReply = false;

			MyAssert.IsNotNull(battlefieldModel, "BattleChipsInteractionsController, HandleMoveCommand, battlefieldModel");
			// The no-argument SelectChipInCell form drops the selection once the server has
			// answered the move, and OnMove subscribers are told afterwards.
			battlefieldModel.SelectChipInCell ();
			if (OnMove != null) OnMove ();
		}

		/// <summary>
		/// Each new battlefield view gets its mouse handlers wired here, and any drag or fake swap
		/// left from the previous field is discarded.
		/// </summary>
		private void HandleNewBattlefield (GameObject newBattlefield) {
			DebugTimeTracker.Log ("BattleChipsInteractionsController.HandleNewBattlefield start.");
			BattlefieldView battleView = newBattlefield.GetComponent<BattlefieldView> ();
			MyAssert.IsNotNull(battleView, "BattleChipsInteractionsController, HandleNewBattlefield, battleView");
			battleView.OnMouseOverNewCell += HandleMouseOverNewCell;
			battleView.OnMouseDownOnCell += HandleMouseDownOnCell;
			battleView.OnMouseUp += HandleMouseUp;

			isDragging = false;
			MyAssert.IsNotNull(battlefieldModel, "BattleChipsInteractionsController, HandleNewBattlefield, battlefieldModel");
			battlefieldModel.IsFakeSwapInEffect = false;
			DebugTimeTracker.Log ("BattleChipsInteractionsController.HandleNewBattlefield end.");
		}

		/// <summary>
		/// While dragging, entering a new cell first undoes an existing fake swap. Otherwise, if
		/// the cell is orthogonally next to the drag start, the two chips are swapped in the model
		/// only. For example, dragging from (2,3) to (2,4) swaps them, and moving on to (2,5) swaps
		/// them back, so at most one fake swap exists.
		/// </summary>
		private void HandleMouseOverNewCell (Vector3Int newCell) {
			if (waitingServerReply)
				return;
			RemoveCellHighlight();

			if (isDragging) {
				MyAssert.IsNotNull(battlefieldModel, "BattleChipsInteractionsController, HandleMouseOverNewCell, battlefieldModel");
				if (battlefieldModel.IsFakeSwapInEffect) {
					battlefieldModel.PerformSwap (battlefieldModel.FakeSwapFrom, battlefieldModel.FakeSwapTo);
					battlefieldModel.IsFakeSwapInEffect = false;
				} else if (AreChipsNeighbours (dragBeganOnCell, newCell)) {
					IChipModel beganChip = battlefieldModel.GetChipAtPosition (dragBeganOnCell);
					IChipModel newChip = battlefieldModel.GetChipAtPosition (newCell);

					// True when both cells hold a chip and at least one of them is not Empty, so
					// two Empty cells are never swapped.
					bool isBothNotEmptyChips = beganChip != null && newChip != null && (beganChip.ChipType != ChipTypes.Empty || newChip.ChipType != ChipTypes.Empty);
					if (isBothNotEmptyChips) {
						battlefieldModel.PerformSwap (dragBeganOnCell, newCell);
						battlefieldModel.IsFakeSwapInEffect = true;
						battlefieldModel.FakeSwapFrom = dragBeganOnCell;
						battlefieldModel.FakeSwapTo = newCell;
						battlefieldModel.IsFakeSwapInEffect = true;
					}
				}
			}

			// The chip under the cursor gets IsOver whether or not a drag is running.
			IChipModel overChip = battlefieldModel.GetChipAtPosition (newCell);
			if (overChip != null) {
				overChipModel = overChip;
				overChipModel.IsOver = true;
			}
		}

		private void HandleMouseDownOnCell (Vector3Int cell) {
			MyAssert.IsNotNull(battlefieldModel, "BattleChipsInteractionsController, HandleMouseDownOnCell, battlefieldModel");
			// A mouse-down while an ability is being targeted does not start a drag, so the
			// following mouse-up does nothing.
			if (battlefieldModel.TargetingWithAbility == null) {
				isDragging = true;
				dragBeganOnCell = cell;
			}
		}

		/// <summary>
		/// A drag that produced a fake swap is sent as a move. Otherwise a press and release on one
		/// cell counts as a click. Clicking an empty cell clears the selection, and a first click
		/// selects a non-Empty chip. A click on a neighbour of the selected cell sends that swap
		/// and clears the selection, while a click elsewhere moves the selection to a non-Empty
		/// chip or clears it. Clicking the already selected cell changes nothing.
		/// </summary>
		private void HandleMouseUp (Vector3Int dragEndedOnCell) {
			if (isDragging) {
				isDragging = false;
				MyAssert.IsNotNull(battlefieldModel, "BattleChipsInteractionsController, HandleMouseUp, battlefieldModel");
				if (battlefieldModel.IsFakeSwapInEffect) {
					SendSwapCells (battlefieldModel.FakeSwapFrom, battlefieldModel.FakeSwapTo);
				} else if (dragBeganOnCell == dragEndedOnCell) {
					IChipModel newSelectedChip = battlefieldModel.GetChipAtPosition (dragEndedOnCell);
					if (newSelectedChip == null) {
						battlefieldModel.SelectChipInCell ();
					} else if (!battlefieldModel.SelectedCell.HasValue) {
						if (newSelectedChip.ChipType != ChipTypes.Empty)
							battlefieldModel.SelectChipInCell (dragEndedOnCell);
					} else if (battlefieldModel.SelectedCell.HasValue && battlefieldModel.SelectedCell != dragEndedOnCell) {
						if (AreChipsNeighbours (battlefieldModel.SelectedCell.Value, dragEndedOnCell)) {
							SendSwapCells (battlefieldModel.SelectedCell.Value, dragEndedOnCell);
							battlefieldModel.SelectChipInCell ();
						} else {
							if (newSelectedChip.ChipType != ChipTypes.Empty) {
								battlefieldModel.SelectChipInCell (dragEndedOnCell);
							} else {
								battlefieldModel.SelectChipInCell ();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Neighbours are cells whose x,y offset has length 1, so only orthogonal steps count and z
		/// is ignored. For example, (2,3) to (3,3) gives 1, while (2,3) to (3,4) gives about 1.41
		/// and fails.
		/// </summary>
		private static bool AreChipsNeighbours (Vector3Int chipOne, Vector3Int chipTwo) {
			var diff = new Vector3Int(chipTwo.x - chipOne.x, chipTwo.y - chipOne.y, 0);
			return Math.Abs(diff.magnitude - 1f) <= Single.Epsilon;
		}

		private void SendSwapCells (Vector3Int cellOne, Vector3Int cellTwo) {
			waitingServerReply = true;
			MyAssert.IsNotNull(battlefieldModel, "BattleChipsInteractionsController, SendSwapCells, battlefieldModel");
			MyAssert.IsNotNull(battleCommandsSender, "BattleChipsInteractionsController, SendSwapCells, battleCommandsSender");
			// Coordinates are narrowed to byte, so they arrive unchanged only for values from 0 to
			// 255.
			battleCommandsSender.SendMove (
				battlefieldModel.BattleId,
				(byte)cellOne.x,
				(byte)cellOne.y,
				(byte)cellTwo.x,
				(byte)cellTwo.y
			);
		}

		/// <summary>
		/// Only a failed field command is handled here: it reverts any fake swap and forgets the
		/// hovered chip.
		/// </summary>
		private void HandleGetFieldCommand (CommandGetField command) {
			if (command.CommandStatus == CommandStatuses.Failed) {
				if (battlefieldModel.IsFakeSwapInEffect) {
					CancelFake ();
				}
				overChipModel = null;
			}
		}

		/// <summary>
		/// Losing interactivity takes effect at once and tears down hover, fake swap, selection and
		/// drag, while regaining it is delayed through Unblock. Any pending Unblock is stopped
		/// first, so only the latest change can turn interactivity back on.
		/// </summary>
		private void UpdateInteractivityState () {
			if (unblockCoroutine != null) {
				StopCoroutine (unblockCoroutine);
				unblockCoroutine = null;
			}
			MyAssert.IsNotNull(battlefieldModel, "BattleChipsInteractionsController, UpdateInteractivityState, battlefieldModel");
			if (battlefieldModel.IsInteractionBlocked || !battlefieldModel.IsMyTurn) {
				// The cleanup runs only on the change from interactive, so repeated blocking
				// events do nothing extra.
				if (battlefieldModel.IsInteractive) {
					battlefieldModel.IsInteractive = false;
					RemoveCellHighlight ();
					if (battlefieldModel.IsFakeSwapInEffect) {
						CancelFake ();
					}
					battlefieldModel.SelectChipInCell ();
					isDragging = false;
				}
			} else {
				unblockCoroutine = Unblock ();
				StartCoroutine (unblockCoroutine);
			}
		}

		private IEnumerator Unblock () {
			yield return unblockWait;
			MyAssert.IsNotNull(battlefieldModel, "BattleChipsInteractionsController, Unblock, battlefieldModel");
			// Only the turn is rechecked after the wait, because a block raised meanwhile fires
			// UpdateInteractivityState, which stops this coroutine.
			if (battlefieldModel.IsMyTurn)
				battlefieldModel.IsInteractive = true;
		}

		private void RemoveCellHighlight () {
			if (overChipModel != null) {
				overChipModel.IsOver = false;
				overChipModel = null;
			}
		}
	}
}
