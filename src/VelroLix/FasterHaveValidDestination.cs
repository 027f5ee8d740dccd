/*
 * Handles one queued actor command in a single animator state entry. It updates the Entered and
 * Left flags in the shared CellList, ages or strips stale cells, and then walks the head of the
 * list to decide whether a destination exists. A MapUpdate edits the flags of one map cell, while
 * a HeroMovementService message makes later map updates be ignored and moves the actor onto the
 * given cell. When the head cell is entered and differs from CurrentCell, it is queued on
 * ActorMoveController and becomes CurrentCell; every exit from the walk calls no(). Debug logs are
 * written only for the actor whose id matches _debugActorId.
 */
using System;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace VelroLix {
	public class FasterHaveValidDestination : LocationStateBase {
		[SerializeField]
		private NewLocationGraphValue _mapGraph;
		[SerializeField]
		private int _tooOldMilliseconds = 1000;
		[SerializeField]
		private IntValue _debugActorId;
		
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			base.OnStateEnter(animator, stateInfo, layerIndex);

			var state = getComponent<ActorsMoverSMSharedState>();
			if (_debugActorId.Value == state.ActorId) {
				Debug.LogError($"- - -");
			}
			// Expects at least one queued command; NewMoveCommands answers yes only once
			// MapUpdateCommands.Count is above zero.
			var queued = state.MapUpdateCommands.Dequeue();

			switch (queued.Message) {
				case ActorMessage.MapUpdate:
					// This flag is set by the HeroMovementService branch below; once it is true,
					// map updates are dequeued and dropped without touching CellList.
					if (state.IgnoreMapUpdates) {
						if (_debugActorId.Value == state.ActorId) {
							Debug.LogError("We're hero and ignoring map updates");
						}
						break;
					} 
					
					// The unboxing cast needs Arg to be exactly this tuple type; any other type
					// throws InvalidCastException.
					var mapUpdateStruct = ((MapCellStatus Status, MapClientInfoStruct MapClientStatus, int MapId, Vector2Int Position) 
						)queued.Arg;
					var cell = _mapGraph.Value.GetCellByCellLocalCoordinates(mapUpdateStruct.MapId, mapUpdateStruct.Position);
					if (_debugActorId.Value == state.ActorId) {
						Debug.LogError($"Fetching command from MapUpdate: locId {mapUpdateStruct.MapId}, localPosition {mapUpdateStruct.Position}, global coordinates {cell.GlobalCoordinates}, status {mapUpdateStruct.Status}, client status {mapUpdateStruct.MapClientStatus.Status}");
					}
					
					switch (mapUpdateStruct.MapClientStatus.Status) {
						case MapClientStatus.Delete:
							var cellsListDelete = state.CellList;
							var cachedDeletingElementWasFound = false;
							// Delete searches from the end, so the latest record for this cell is
							// the one marked Left; if there is no record, a left-but-never-entered
							// record is appended instead.
							for (var i = cellsListDelete.Count - 1; i >= 0; i--) {
								if (cellsListDelete[i].GlobalCoordinates == cell.GlobalCoordinates) {
									if (_debugActorId.Value == state.ActorId) {
										Debug.LogError($"Setting left for existing struct: {cellsListDelete[i]}");
									}
									cellsListDelete[i] = cellsListDelete[i].SetLeft(true);
									cachedDeletingElementWasFound = true;
									break;
								}
							}

							if (!cachedDeletingElementWasFound) {
								var dealToUpload = new ActorsDislocationStruct(cell.LocationId, cell.LocalCoordinates,
									cell.GlobalCoordinates, false, true);
								cellsListDelete.Add(dealToUpload);
								if (_debugActorId.Value == state.ActorId) {
									Debug.LogError($"Creating new struct with left status: {dealToUpload}");
								}
							}

							break;

						case MapClientStatus.Normal:
						case MapClientStatus.Overwrite:
							var cellsList = state.CellList;
							var cachedElementWasFound = false;
							// Normal and Overwrite mark the first matching record as Entered;
							// Overwrite also clears Left, which brings an already left cell back
							// into play.
							for (var i = 0; i < cellsList.Count; i++) {
								if (cellsList[i].GlobalCoordinates == cell.GlobalCoordinates) {
									cellsList[i] = cellsList[i].SetEntered(true);
									if (mapUpdateStruct.MapClientStatus.Status == MapClientStatus.Overwrite) {
										cellsList[i] = cellsList[i].SetLeft(false);
									}
									cachedElementWasFound = true;
									break;
								}
							}

							if (!cachedElementWasFound) {
								var dealToUpload = new ActorsDislocationStruct(cell.LocationId, cell.LocalCoordinates,
									cell.GlobalCoordinates, true, false);
								cellsList.Add(dealToUpload);
								if (_debugActorId.Value == state.ActorId) {
									Debug.LogError($"Creating new struct with entered status: {dealToUpload}");
								}
								// Re-sorting happens only when a record is added: the list is
								// ordered by distance from CurrentCell, so the nearest cell
								// becomes the head. Example: with CurrentCell at (0,0) and list
								// [(3,0)], adding (1,0) gives [(1,0),(3,0)].
								state.CellList = cellsList.OrderBy(c =>
										Vector2Int.Distance(c.GlobalCoordinates, state.CurrentCell.GlobalCoordinates))
									.ToList();
							}

							break;
					}


					break;
				case ActorMessage.HeroMovementService:
					// From here on, MapUpdate messages are dropped.
					state.IgnoreMapUpdates = true;
					var intVectorValue = ((int MapId, Vector2Int Position))queued.Arg;
					var cellWeAreEntering = _mapGraph.Value.GetCellByCellLocalCoordinates(intVectorValue.MapId, intVectorValue.Position);
					var cellList = state.CellList;
					// The current head is marked Left, and the entered cell is appended at the end
					// without re-sorting, so the head walk below drops the old head if it was also
					// entered.
					if (cellList.Count > 0) {
						cellList[0] = cellList[0].SetLeft(true);
						if (_debugActorId.Value == state.ActorId) {
							Debug.LogError($"Hero Left {cellList[0].LocationId}, {cellList[0].GlobalCoordinates}.");
						}
					} else {
						if (_debugActorId.Value == state.ActorId) {
							Debug.LogError($"Wanted to leave a cell, but the cell list was empty.");
						}
					}
					cellList.Add(new ActorsDislocationStruct(cellWeAreEntering.LocationId, cellWeAreEntering.LocalCoordinates,
						cellWeAreEntering.GlobalCoordinates, true, false));
					if (_debugActorId.Value == state.ActorId) {
						Debug.LogError($"Hero Entering {cellWeAreEntering.LocationId}, {cellWeAreEntering.GlobalCoordinates}.");
					}
					break;
				default:
					// An unrecognised message throws before any ageing, stripping or movement step
					// runs.
					throw new ApplicationException(
						$"[{nameof(FetchAndFormatFormatNewCommandIfNeeded)}] Unknown message type: {queued.Message}");
			}
			
			
			var toDelete = new ActorsDislocationStruct();
			var unixSeconds = DateTimeExtensions.GetUnixTimeMilliSeconds();
			var unixSecondsOld = unixSeconds;
			// Ageing step: cells that are both entered and left act as the reference. The one with
			// the smallest TimeStamp is picked, and every entered-but-not-left cell stamped
			// earlier than it and more than _tooOldMilliseconds before now is marked Left.
			// Example: now is 10000, the threshold is 1000 and the reference is stamped 9500; an
			// entered cell stamped 8000 is earlier and 2000 old, so it becomes Left.
			var deadAlreadyCells = state.CellList.Where(c => c.Entered && c.Left);
			if (deadAlreadyCells.Any()) {
				var youngestDeadCell = deadAlreadyCells.OrderBy(c => c.TimeStamp).First();
				var youngestDeadCellTimeStamp = youngestDeadCell.TimeStamp;
				for (var i = 0; i < state.CellList.Count; i++) {
					if (youngestDeadCellTimeStamp > state.CellList[i].TimeStamp) {
						if (unixSeconds - state.CellList[i].TimeStamp > _tooOldMilliseconds) {
							if (state.CellList[i].Entered && !state.CellList[i].Left) {
								state.CellList[i] = state.CellList[i].SetLeft(true);
							}	
						}
					}
				}
			}


			// Stripping step, run only when a left-never-entered cell and an entered cell both
			// exist. The entered cell with the largest TimeStamp is the cutoff, and every Left
			// cell stamped before it is removed. Example: A is entered at 100, B is entered at
			// 300, C is left-only at 50 and D is left-only at 400; the cutoff is 300, so only C is
			// dropped.
			if (state.CellList.Count(c => c.Left && !c.Entered) > 0 && state.CellList.Count(c => c.Entered) > 0) {
				var oldestLeftLandingCellWithNoEntering = state.CellList.Where(c => c.Entered)
					.OrderByDescending(c => c.TimeStamp)
					.First();
				for (var i = 0; i < state.CellList.Count; i++) {
					if (state.CellList[i].Left && state.CellList[i].TimeStamp < oldestLeftLandingCellWithNoEntering.TimeStamp) {
						// Decrementing i after RemoveAt keeps the element that shifts into slot i
						// from being skipped.
						state.CellList.RemoveAt(i--);
					}
				}	
			}

			// An empty list means there is no destination.
			if (state.CellList.Count == 0) {
				no();
				return;
			}


			// The loop leaves only through no() and break. After a point is queued, CurrentCell
			// equals the head's coordinates, so unless Purge changes the head, the next pass hits
			// the equal-coordinates check and ends.
			while (true) {
				// At most one entered-and-left head is dropped per pass; the check below then
				// decides on the new head.
				if (state.CellList[0].Entered && state.CellList[0].Left) {
					if (_debugActorId.Value == state.ActorId) {
						Debug.LogError($"We've entered and left current cell. Removing it.");
					}
					state.CellList.RemoveAt(0);
				}
				
				if (state.CellList.Count > 0 && state.CellList[0].Entered) {
					if (_debugActorId.Value == state.ActorId) {
						Debug.LogError($"We've entered some cell, so we have valid destination!");
					}
				} else {
					if (_debugActorId.Value == state.ActorId) {
						Debug.LogError($"We don't have valid destination...");
					}
					no();
					break;
				}

				var moveController = getComponent<ActorMoveController>();
				var coords1 = state.CurrentCell.GlobalCoordinates;
				var coords2 = state.CellList[0].GlobalCoordinates;
				if (_debugActorId.Value == state.ActorId) {
					Debug.LogError($"coords1: {coords1}; coords2: {coords2}");
				}
				// The head is already where the actor stands, so there is nothing to move to.
				if (coords1 == coords2) {
					if (_debugActorId.Value == state.ActorId) {
						Debug.LogError($"coords1 == coords2. no");
					}
					no();
					break;
				}

				// The branches below only log how the two cells relate; whichever one matches, the
				// head is queued afterwards.
				if (Mathf.Abs(coords1.y - coords2.y) > 1) {
					// Its y gap is more than 1, so they can't be adjacent
					if (_debugActorId.Value == state.ActorId) {
						Debug.LogError($"too far vertically. yes");
					}
				} else if (coords1.y == coords2.y && Mathf.Abs(coords1.x - coords2.x) <= 1) {
					// They are on one line and their x gap is 0 or 1
					if (_debugActorId.Value == state.ActorId) {
						Debug.LogError($"horizontally adjacent! yes");
					}
				} else {
					// a is the cell on the lower row, and dx is measured from it. For an even
					// lower row, dx 0 or 1 counts as diagonal; for an odd one, dx 0 or -1 does.
					// Example: (2,2) and (3,3) give dx 1 on even row 2.
					Vector2Int a = new Vector2Int(), b = new Vector2Int();
					if (coords1.y < coords2.y) {
						a = new Vector2Int(coords1.x, coords1.y);
						b = new Vector2Int(coords2.x, coords2.y);
					} else {
						a = new Vector2Int(coords2.x, coords2.y);
						b = new Vector2Int(coords1.x, coords1.y);
					}

					var dx = b.x - a.x;
					if (a.y % 2 == 0 && (dx == 0 || dx == 1)) {
						if (_debugActorId.Value == state.ActorId) {
							Debug.LogError($"diagonally adjacent 0! yes");
						}
					} else if (Mathf.Abs(a.y % 2) == 1 && (dx == 0 || dx == -1)) {
						if (_debugActorId.Value == state.ActorId) {
							Debug.LogError($"diagonally adjacent 1! yes");
						}
					} else {
						if (_debugActorId.Value == state.ActorId) {
							Debug.LogError($"{coords1} and {coords2} are not adjacent. yes");
						}
					}
				}
					
				if (_debugActorId.Value == state.ActorId) {
					Debug.LogError($"Enqueing moving point: {state.CellList[0].LocationId}, {state.CellList[0].GlobalCoordinates}");
				}

				// The map graph turns the global coordinates into the location id and local
				// coordinates that ActorMoveController takes.
				var destination = _mapGraph.Value.GetCellByCellGlobalCoordinates(state.CellList[0].GlobalCoordinates);
				
				moveController.EnqueMovingPoint(destination.LocationId, destination.LocalCoordinates);
				state.CurrentCell = destination;
				
				state.Purge();
			}
		}
	}
}
