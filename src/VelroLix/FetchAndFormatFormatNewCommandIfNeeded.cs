/*
 * Dequeues one actor command and applies it to the shared CellList with the same flag rules as
 * FasterHaveValidDestination, then calls done() without choosing a destination. MapUpdate messages
 * set Entered or Left on one map cell unless map updates are being ignored. A HeroMovementService
 * message turns that ignoring on, marks the head cell Left and appends the newly entered cell.
 * Unknown message types throw instead of finishing the state.
 */
using System;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace VelroLix {
	public class FetchAndFormatFormatNewCommandIfNeeded : LocationStateBase {
		[SerializeField]
		private NewLocationGraphValue _mapGraph;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			base.OnStateEnter(animator, stateInfo, layerIndex);

			var state = getComponent<ActorsMoverSMSharedState>();
			// Expects MapUpdateCommands to hold a command whenever this state is entered.
			var queued = state.MapUpdateCommands.Dequeue();

			switch (queued.Message) {
				case ActorMessage.MapUpdate:
					// Ignored updates are consumed but change nothing.
					if (state.IgnoreMapUpdates) {
						done();
					} else {
						var mapUpdateStruct = ((MapCellStatus Status, MapClientInfoStruct MapClientStatus, int MapId, Vector2Int Position) 
							)queued.Arg;
						var cell = _mapGraph.Value.GetCellByCellLocalCoordinates(mapUpdateStruct.MapId, mapUpdateStruct.Position);
					
						switch (mapUpdateStruct.MapClientStatus.Status) {
							case MapClientStatus.Delete:
								var cellsListDelete = state.CellList;
								var cachedDeletingElementWasFound = false;
								// Searching from the end marks the latest record for the cell as
								// Left; if there is none, a left-never-entered record is added.
								for (var i = cellsListDelete.Count - 1; i >= 0; i--) {
									if (cellsListDelete[i].GlobalCoordinates == cell.GlobalCoordinates) {
										cellsListDelete[i] = cellsListDelete[i].SetLeft(true);
										cachedDeletingElementWasFound = true;
										break;
									}
								}

								if (!cachedDeletingElementWasFound) {
									var dealToUpload = new ActorsDislocationStruct(cell.LocationId, cell.LocalCoordinates,
										cell.GlobalCoordinates, false, true);
									cellsListDelete.Add(dealToUpload);
								}

								break;

							case MapClientStatus.Normal:
							case MapClientStatus.Overwrite:
								var cellsList = state.CellList;
								var cachedElementWasFound = false;
								// The first matching record becomes Entered; Overwrite also clears
								// its Left flag.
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
									// Only a newly added record triggers re-sorting by distance
									// from CurrentCell, which makes the nearest cell the head;
									// OrderBy is stable, so cells at equal distance keep their
									// order.
									state.CellList = cellsList.OrderBy(c =>
											Vector2Int.Distance(c.GlobalCoordinates, state.CurrentCell.GlobalCoordinates))
										.ToList();
								}

								break;
						}


						done();
					}

					break;
				case ActorMessage.HeroMovementService:
					state.IgnoreMapUpdates = true;
					var intVectorValue = ((int MapId, Vector2Int Position))queued.Arg;
					var cellWeAreEntering = _mapGraph.Value.GetCellByCellLocalCoordinates(intVectorValue.MapId, intVectorValue.Position);
					var cellList = state.CellList;
					// On an empty list nothing is marked Left, but the entered cell is still
					// appended, unsorted, at the end.
					if (cellList.Count > 0) {
						cellList[0] = cellList[0].SetLeft(true);
					}
					cellList.Add(new ActorsDislocationStruct(cellWeAreEntering.LocationId, cellWeAreEntering.LocalCoordinates,
						cellWeAreEntering.GlobalCoordinates, true, false));
					done();
					break;
				default:
					throw new ApplicationException(
						$"[{nameof(FetchAndFormatFormatNewCommandIfNeeded)}] Unknown message type: {queued.Message}");
			}
		}
	}
}
