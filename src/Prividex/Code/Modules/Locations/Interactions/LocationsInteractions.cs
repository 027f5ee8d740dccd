/*
 * Turns pointer input over the locations tile grid into step-by-step player movement. Each frame
 * MyUpdate reads the latched click, the Ctrl/Cmd key and the pointer position. HandleCursorPath
 * moves the cursor marker, highlights the object under the pointer and asks the pathfinder for a
 * preview path. HandleMovement turns a click into DepartPlayerActorTo, which reuses the preview or
 * starts a new search and stores the result in playerPath. The long-running PlayerFollowPath
 * coroutine sends one move or change-location command per step and waits for the server reply,
 * which the HandleIncomingCommand overloads use to update currentPlayerCell. Cell passability
 * combines nominal flags from level data with race, level, enemy and lock checks against the
 * current player model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using com.rensavik.Unity.MyUpdate.Abstractions;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.Locations.Commons;
using Prividex.Code.Modules.Locations.Commons.IncomingCommandsTyped;
using Prividex.Code.Modules.Locations.Commons.IncomingCommandsTyped.InnerData;
using Prividex.Code.Modules.Locations.Interactions.Abstractions;
using Prividex.Code.Modules.Locations.Main.Abstractions;
using Prividex.Code.Modules.Locations.Objects.Abstractions;
using Prividex.Code.Modules.Locations.OutgoingCommandsSending.Abstractions;
using Prividex.Code.Modules.Locations.Pathfinding.Abstractions;
using Prividex.Code.Modules.MyInput.Abstractions;
using Prividex.Code.Modules.Tweener.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Tilemaps;
using Input = UnityEngine.Input;
using static Prividex.Code.Modules.Locations.Commons.LocationsUtils;
using static Prividex.Code.Modules.Locations.Commons.LocationsConstants;
using Object = UnityEngine.Object;

namespace Prividex.Code.Modules.Locations.Interactions {
	internal class LocationsInteractions : MonoBehaviour, ILocationsResetHandler, ILocationsLevelDataHandler,
		IUiOpenResponder, ILocationsIncomingCommandHandler<CommandStatus>, ILocationsIncomingCommandHandler<CommandMove>,
		ILocationsIncomingCommandHandler<CommandChangeLocation> {

		/* ----------Private serialized---------- */
		
		[SerializeField] AbstractConvergence locationsConvergence;
		/// <summary>
		/// Services are asked from both convergences. The component registers itself with
		/// locationsConvergence in Awake and with mainConvergence in Start.
		/// </summary>
		[SerializeField] AbstractConvergence mainConvergence;

		[SerializeField] Grid grid;
		[SerializeField] LocationsGridCellIndicator gridCursor;
		[SerializeField] LocationsGridCellIndicator destinationIndicator;
		[SerializeField] Tilemap footstepsTilemap;
		[SerializeField] TileBase footstepsTile;
		[SerializeField] LocationsOverObjectHint hint;
		[SerializeField] LocationsActionIndicator actionIndicator;

		[SerializeField] UnityEvent<LocationsCellInfoContext> onCellInfoTriggered;

		/// <summary>
		/// Seconds between step commands. The value is wrapped once in a cached WaitForSeconds in
		/// Awake, so changes made after Awake have no effect.
		/// </summary>
		[SerializeField] float movementSendingInterval;
		
		[SerializeField] Camera cameraa;

		/* ----------Private primitives---------- */

		LocationsLevelData levelData;
		/// <summary>
		/// Both depths are read from the scene in Awake and reused whenever an indicator is moved,
		/// so the indicators keep their original z.
		/// </summary>
		float gridCursorDepth;
		float destinationIndicatorDepth;

		/* ----------Private non-serialized---------- */
		
		Vector2Int currentCursorCell;
		/// <summary>
		/// Nominal flags per global cell, rebuilt in HandleLocationsLevelData. A cell missing from
		/// this map counts as Invalid in InnerGetCellInLocationPassability.
		/// </summary>
		Dictionary<Vector2Int, Passability> globalCellToNominalPassability;
		ILocationsOutgoingCommandsSender sender;
		LocationData currentLocationData;
		/// <summary>
		/// Lets the off-screen cleanup in MyUpdate run once per exit, and lets a click count only
		/// if the pointer was also valid in the previous frame.
		/// </summary>
		bool wasPositionOkLastFrame;
		bool isLevelDataLoaded;
		IPathfinding pathfinding;
		Vector2Int currentPlayerCell;
		WaitForSeconds movementWait;
		/// <summary>
		/// This is the latest preview path from cursor pathfinding. playerPath below is the path
		/// actually being walked, and its first element is expected to be the player's cell.
		/// </summary>
		List<Vector2Int> preparedPlayerPath;
		List<Vector2Int> playerPath;
		ICurrentPlayerModelProvider playerModelProvider;
		IInteractableLocationsObjectUnderPointerResolver pointerResolver;
		ILocationsObject highlightedObject;
		IMouseCursorController pointerCursorController;
		ILocationsObject interactableLocationsObjectUnderPointer;
		/// <summary>
		/// These are the end cells the current trip accepts. FinishPlayerPath checks them to decide
		/// whether to fire the pending object's action.
		/// </summary>
		Vector2Int[] targetMovementCells;
		ILocationsObject pendingActionObject;
		IXmlLoader dataLoader;
		string hostUrl;
		IMessageDisplay messagesDisplay;
		IRawLocalizationDataProvider localizations;
		Vector3Int[] footstepsCells;
		Vector2Int lastPlayerCell;
		Color originalFootstepsColor;
		ITweener tweener;
		ITween footstepsClearTween;
		Vector3 lastPointerPosition;

		string locationsHintFormat;

		/// <summary>
		/// Set just before a step command is sent, and cleared by CommandMove,
		/// CommandChangeLocation and a reset. PlayerFollowPath and DepartPlayerHere wait while it
		/// is true.
		/// </summary>
		bool awaitingServerMovementReply;
		/// <summary>
		/// Set only while a departure search is running. While it is true, HandleCursorPath starts
		/// no preview searches.
		/// </summary>
		bool isPathfinderBusy;
		bool isPathKeyPressed;
		bool isPreparedPathComplete;

		/// <summary>
		/// Latched by the click listener added in Start and reset at the top of each MyUpdate, so
		/// each click is handled in exactly one frame.
		/// </summary>
		bool isClickOrTapTriggered;

		PointerEventData currentPointerEventData;
		List<RaycastResult> raycastResults;
		
		Coroutine departPlayerCoroutine;
		/// <summary>
		/// The single cell whose enemies do not block a path during departure and following. It is
		/// null when the trip is not meant to end in a battle.
		/// </summary>
		Vector2Int? movingToBattleCell;

		/// <summary>
		/// Captured on every right click, even before level data has loaded.
		/// </summary>
		Vector2Int cellInfoTargetCell;

		/* ----------Unity logic---------- */

		void Awake() {
			// An empty array rather than null, so the Array.IndexOf in FinishPlayerPath works
			// before the first trip.
			targetMovementCells = Array.Empty<Vector2Int>();
			globalCellToNominalPassability = new Dictionary<Vector2Int, Passability>();
			originalFootstepsColor = footstepsTilemap.color;
			gridCursorDepth = gridCursor.transform.position.z;
			destinationIndicatorDepth = destinationIndicator.transform.position.z;
			// Moves the indicator's running id from 0 to -1, so a later Show(0) is not ignored.
			actionIndicator.Hide();
			locationsConvergence.Register(this);
			movementWait = new WaitForSeconds(movementSendingInterval);
		}

		/// <summary>
		/// Services asked after the yield are resolved one frame later than the rest. Clicks and
		/// MyUpdate calls start arriving only from then on.
		/// </summary>
		IEnumerator Start() {
			currentPointerEventData = new PointerEventData(EventSystem.current);
			raycastResults = new List<RaycastResult>();
			mainConvergence.Register(this);
			playerModelProvider = mainConvergence.Ask<ICurrentPlayerModelProvider>();
			sender = locationsConvergence.Ask<ILocationsOutgoingCommandsSender>();
			pathfinding = locationsConvergence.Ask<IPathfinding>();
			pointerResolver = locationsConvergence.Ask<IInteractableLocationsObjectUnderPointerResolver>();
			pointerCursorController = mainConvergence.Ask<IMouseCursorController>();
			dataLoader = mainConvergence.Ask<IXmlLoader>();
			localizations = mainConvergence.Ask<IRawLocalizationDataProvider>();
			messagesDisplay = mainConvergence.Ask<IMessageDisplay>();
			tweener = mainConvergence.Ask<ITweener>();

			IMainHostNameProvider hostnameProvider = mainConvergence.Ask<IMainHostNameProvider>();
			// hostUrl stays null until the provider is ready, and FinishPlayerPath builds its
			// action request from it.
			if(hostnameProvider.IsReady) {
				hostUrl = hostnameProvider.GetMainHostUrl();
			} else {
				hostnameProvider.OnReady += () => hostUrl = hostnameProvider.GetMainHostUrl();
			}

			yield return null;

			IPointerEventsDispatcherWorld mouseEventsDispatcher = mainConvergence.Ask<IPointerEventsDispatcherWorld>();
			// The listener only sets a flag; MyUpdate reads the flag and clears it.
			mouseEventsDispatcher.OnClickOrTap.AddListener(() => isClickOrTapTriggered = true);
			
			IMyUpdateRegistry updateRegistry = mainConvergence.Ask<IMyUpdateRegistry>();
			updateRegistry.RegisterUpdateFunction(MyUpdate);
			
			// Both indicators start in None. Coming from Unset, this turns off all of their marker
			// objects.
			gridCursor.Run(new LocationsGridCellIndicator.RunData {
				Mode = LocationsGridCellIndicator.GridCellIndicatorModes.None
			});
			
			destinationIndicator.Run(new LocationsGridCellIndicator.RunData {
				Mode = LocationsGridCellIndicator.GridCellIndicatorModes.None
			});

			// Runs now and again on OnReady. Until localizations are ready, locationsHintFormat
			// stays null and the grid cursor shows no coordinates hint.
			void SetLocalizationsHintFormat() {
				if(localizations.IsReady) {
					locationsHintFormat = localizations.GetLocalizedString("LocationClient.coords_hint");
				}
			}
			SetLocalizationsHintFormat();
			localizations.OnReady += SetLocalizationsHintFormat;

			// This loop lives as long as the component and idles while playerPath is null.
			StartCoroutine(PlayerFollowPath());
		}

		/* ----------Public---------- */

		public void HandleLocationsReset() {
			// A reset drops the walk and any queued departure. With isLevelDataLoaded set to
			// false, MyUpdate and the incoming-command handlers do nothing until new level data
			// arrives.
			StopPlayerMovement();
			if(departPlayerCoroutine != null) {
				StopCoroutine(departPlayerCoroutine);
				departPlayerCoroutine = null;
			}
			actionIndicator.Hide();
			destinationIndicator.Run(new LocationsGridCellIndicator.RunData {
				Mode = LocationsGridCellIndicator.GridCellIndicatorModes.None
			});
			// Cleared so that PlayerFollowPath and DepartPlayerHere are not left waiting on a
			// reply to a step sent before the reset.
			awaitingServerMovementReply = false;
			isLevelDataLoaded = false;
		}

		public void HandleLocationsLevelData(LocationsLevelData levelData) {
			isLevelDataLoaded = true;
			
			this.levelData = levelData;
			// The map is rebuilt from scratch; if two locations produce the same global cell, the
			// later location's value wins.
			globalCellToNominalPassability.Clear();
			foreach(LocationData locationData in levelData.Locations) {
				Vector2Int locationOffset = LocationCoordinatesToCellOfLocation(locationData.LocationCoordinates);
				foreach((Vector2Int cellInLocation, Passability cellPassability) in locationData.CellInLocationToPassability) {
					// Example: a location offset of (20,10) and a cell in that location of (3,4)
					// give the global cell (23,14).
					Vector2Int globalCell = locationOffset + cellInLocation;
					globalCellToNominalPassability[globalCell] = cellPassability;
				}
			}
		}

		public void HandleIncomingCommand(CommandStatus command) {
			if(!isLevelDataLoaded) {
				return;
			}
			
			// A status message only sets the current location and the player's global cell; it
			// does not touch any path.
			currentLocationData = Array.Find(levelData.Locations, data => data.Id == command.LocationId);
			currentPlayerCell = LocationCoordinatesToCellOfLocation(currentLocationData.LocationCoordinates) + command.CellInLocation;
		}

		public void HandleIncomingCommand(CommandMove command) {
			// Cleared before the level-data check, so the follow loop resumes even when the reply
			// itself is ignored.
			awaitingServerMovementReply = false;
			
			if(!isLevelDataLoaded) {
				return;
			}

			if(command.Status == LocationsProtocol.CommandStatuses.Success) {
				currentPlayerCell = LocationCoordinatesToCellOfLocation(currentLocationData.LocationCoordinates) + command.CellInLocation;
				// On success, a reported cell equal to the path's first element means the player
				// did not advance. Dropping the path then stops the walk.
				if(playerPath != null && playerPath.Count >= 2) {
					if(currentPlayerCell == playerPath[0]) {
						playerPath = null;
					}
				}
			} else {
				// A failed move drops the path, and PlayerFollowPath goes back to idling.
				playerPath = null;
			}
		}
		
		public void HandleIncomingCommand(CommandChangeLocation command) {
			awaitingServerMovementReply = false;
			
			if(!isLevelDataLoaded) {
				return;
			}
			
			if(command.Status == LocationsProtocol.CommandStatuses.Success) {
				currentLocationData = Array.Find(levelData.Locations, data => data.Id == command.LocationId);
				if(currentLocationData == null) {
					// An unknown location id in a successful change-location reply throws.
					throw new Exception($"Cannot find current location data with id '{command.LocationId}', sorry.");
				}
				
				currentPlayerCell = LocationCoordinatesToCellOfLocation(currentLocationData.LocationCoordinates) + command.CellInLocation;
				// Same rule as for CommandMove, except a path of a single cell also qualifies
				// here.
				if(playerPath != null && playerPath.Count > 0) {
					if(currentPlayerCell == playerPath[0]) {
						playerPath = null;
					}
				}
			} else {
				playerPath = null;
			}
		}

		/* ----------Private---------- */

		bool IsOverUI() {
			// Raycasts through the EventSystem at the mouse position; any hit at all counts as
			// being over UI.
			raycastResults.Clear();

			currentPointerEventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
			EventSystem.current.RaycastAll(currentPointerEventData, raycastResults);
			return raycastResults.Count > 0;
		}

		void MyUpdate() {

			// Read-and-reset, so a click that arrives while level data is missing is dropped
			// rather than kept for later.
			bool primaryMouseButtonTriggered = isClickOrTapTriggered;
			isClickOrTapTriggered = false;
			// The right button is read directly from Input, and its target cell is fixed in the
			// same frame.
			bool secondaryMouseButtonTriggered = Input.GetMouseButtonDown(1);
			if(secondaryMouseButtonTriggered) {
				cellInfoTargetCell = (Vector2Int) grid.WorldToCell(cameraa.ScreenToWorldPoint(Input.mousePosition));
			}
			
			if(!isLevelDataLoaded) {
				return;
			}

			Vector3 currentPointerPosition = Input.mousePosition;

			bool isOverUI = IsOverUI();
			bool isCursorOverNormalPosition = currentPointerPosition.x >= 0 && currentPointerPosition.x < Screen.width
				&& currentPointerPosition.y >= 0 && currentPointerPosition.y < Screen.height;
			bool isPositionOk = !isOverUI && isCursorOverNormalPosition;

			if(isPositionOk) {
				// Pressing Ctrl or Cmd shows footsteps for the current preview, and releasing the
				// key fades them out. The preview path itself is kept either way.
				bool wasPathKeyPressed = isPathKeyPressed;
				isPathKeyPressed = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftCommand)
					|| Input.GetKey(KeyCode.RightCommand);
				if(wasPathKeyPressed) {
					if(!isPathKeyPressed) {
						ClearVisualPreparedPath();
					}
				} else {
					if(isPathKeyPressed) {
						PrepareVisualPath();
					}
				}
				
				HandleCursorPath(currentPointerPosition);
				HandleMovement(primaryMouseButtonTriggered, secondaryMouseButtonTriggered);
			} else {
				// Runs once when the pointer leaves the valid area. It hides the hint and cursor,
				// cancels pathfinding, drops the preview and tells responders the cursor is over
				// no cell.
				if(wasPositionOkLastFrame) {
					hint.Hide();
					if(!ApplicationConfig.IsTouchMode) {
						gridCursor.Run(new LocationsGridCellIndicator.RunData {
							Mode = LocationsGridCellIndicator.GridCellIndicatorModes.None
						});
					}
					pathfinding.Cancel();
					ClearPreparedPath();
					locationsConvergence.AskAll<ICursorOverNewCellResponder>().ForEach(responder =>
						responder.RespondToCursorOverNewCell(null));
				}
			}

			// Ctrl+Alt+C toggles the coordinates hint on the cursor marker, on desktop only.
			if(Input.GetKeyDown(KeyCode.C) && (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
				&& (Input.GetKey(KeyCode.RightAlt) || Input.GetKey(KeyCode.LeftAlt))) {
				if(!ApplicationConfig.IsTouchMode) {
					gridCursor.ShowLocationHintToo = !gridCursor.ShowLocationHintToo;
				}
			}

			// Stored after all handling, so the next frame can tell whether the pointer moved.
			lastPointerPosition = currentPointerPosition;
			wasPositionOkLastFrame = isPositionOk;
		}

		private void HandleCursorPath(Vector3 currentPointerPosition) {
			// Compares raw screen positions, so any pixel of movement refreshes the state even
			// within the same cell, since the object under the pointer may have changed.
			bool isPointerMoved = currentPointerPosition != lastPointerPosition;
			Vector3 currentWorldPosition = cameraa.ScreenToWorldPoint(currentPointerPosition);
			Vector2Int newCursorCell = (Vector2Int) grid.WorldToCell(currentWorldPosition);
			bool isCursorMovedToNewCell = newCursorCell != currentCursorCell;
			bool isPlayerMoved = currentPlayerCell != lastPlayerCell;

			if(isCursorMovedToNewCell || isPlayerMoved || isPointerMoved) {
				currentCursorCell = newCursorCell;
				lastPlayerCell = currentPlayerCell;
				
				Vector3 cellCenter = grid.GetCellCenterWorld((Vector3Int) currentCursorCell);
				if(!ApplicationConfig.IsTouchMode) {
					gridCursor.transform.position = new Vector3(cellCenter.x, cellCenter.y, gridCursorDepth);
				}

				Vector2Int cellInLocation = GlobalCellToCellInLocation(currentCursorCell);
				int cellNumber = CellInLocationToCellNumber(cellInLocation);
				Passability cursorCellPassability = GetGlobalCellPassability(currentCursorCell);
				bool isCursorAwaitingPathfinding = false;
				// Unset means gridCursor.Run is not called this time. That happens when the
				// pointer moves inside the same cell without leaving an object.
				var cursorMode = LocationsGridCellIndicator.GridCellIndicatorModes.Unset;
				var cursorModeAfterCompletePathfinding = LocationsGridCellIndicator.GridCellIndicatorModes.None;
				
				bool wasPointerOnObject = interactableLocationsObjectUnderPointer != null;
				interactableLocationsObjectUnderPointer
					= pointerResolver.GetInteractableLocationsObjectUnderWorldPoint2D(currentWorldPosition);
				bool isPointerOnObject = interactableLocationsObjectUnderPointer != null;
				// Over an object, the cursor marker is hidden. Entering a new cell, or leaving an
				// object, shows CursorPathfinding, which turns off every marker until the search
				// result picks the final mode.
				if(isPointerOnObject) {
					cursorMode = LocationsGridCellIndicator.GridCellIndicatorModes.None;
				} else if(isCursorMovedToNewCell || wasPointerOnObject) {
					isCursorAwaitingPathfinding = true;
					cursorMode = LocationsGridCellIndicator.GridCellIndicatorModes.CursorPathfinding;
					// Attack is chosen only for a cell with enemies that is not Safe. For example,
					// ContainsEnemyEntity alone gives CursorAttack, while ContainsEnemyEntity
					// together with Safe gives CursorMove.
					if(cursorCellPassability.HasFlag(Passability.Safe) || !cursorCellPassability.HasFlag(Passability.ContainsEnemyEntity)) {
						cursorModeAfterCompletePathfinding = LocationsGridCellIndicator.GridCellIndicatorModes.CursorMove;
					} else {
						cursorModeAfterCompletePathfinding = LocationsGridCellIndicator.GridCellIndicatorModes.CursorAttack;
					}
				}

				if(!ApplicationConfig.IsTouchMode) {
					if(cursorMode != LocationsGridCellIndicator.GridCellIndicatorModes.Unset) {
						gridCursor.Run(new LocationsGridCellIndicator.RunData {
							GlobalCell = currentCursorCell,
							CellInLocation = cellInLocation,
							CellNumber = cellNumber,
							LocationHintFormat = locationsHintFormat,
							LocationId = GetLocationIdByGlobalCell(currentCursorCell),
							Mode = cursorMode
						});
					}
				}
				
				// Highlight, Dehighlight and the cursor shape change only when the object under
				// the pointer changes.
				if(highlightedObject != interactableLocationsObjectUnderPointer) {
					highlightedObject?.Dehighlight();
					highlightedObject = interactableLocationsObjectUnderPointer;
					highlightedObject?.Highlight();
					pointerCursorController.SetRegularCursorTo(highlightedObject != null
						? MouseCursors.Pointer
						: MouseCursors.Default);
				}

				if(interactableLocationsObjectUnderPointer?.Title != null) {
					hint.Show(interactableLocationsObjectUnderPointer.Title, interactableLocationsObjectUnderPointer.IconPath);
				} else {
					hint.Hide();
				}
				
				// A new preview search starts only on a new cell or when the pointer enters or
				// leaves an object. Its targets are the object's access cells or the single cursor
				// cell.
				if(isCursorMovedToNewCell || isPointerOnObject != wasPointerOnObject) {
					ClearPreparedPath();

					Vector2Int[] targetCells = isPointerOnObject
						? GetInteractableObjectAccessCells()
						: new []{ currentCursorCell };
					
					// Skipped while a departure search is running; the preview then stays cleared
					// until the pointer moves to another cell.
					if(!isPathfinderBusy) {
						pathfinding.FindPathFromTo(currentPlayerCell, targetCells, CellPassabilityGetter, path => {
							// Example: with targets {(5,5)}, a path ending at (5,4) is incomplete
							// and the cursor shows CursorNoMove. An empty path is always
							// incomplete.
							bool isPathComplete = path.Count > 0 && Array.IndexOf(targetCells, path.Last()) != -1;
							PreparePath(path, isPathComplete);
							if(!ApplicationConfig.IsTouchMode) {
								// The callback uses the values captured in this call. When the
								// pointer is on an object, this flag is false and the cursor is
								// left hidden.
								if(isCursorAwaitingPathfinding) {
									gridCursor.Run(new LocationsGridCellIndicator.RunData {
										GlobalCell = currentCursorCell,
										CellInLocation = cellInLocation,
										CellNumber = cellNumber,
										LocationHintFormat = locationsHintFormat,
										LocationId = GetLocationIdByGlobalCell(currentCursorCell),
										Mode = isPathComplete
											? cursorModeAfterCompletePathfinding
											: LocationsGridCellIndicator.GridCellIndicatorModes.CursorNoMove
									});
								}
							}
						});
					}
				}
			}

			// Responders hear about every change of cursor cell, whether or not the display was
			// refreshed.
			if(isCursorMovedToNewCell) {
				locationsConvergence.AskAll<ICursorOverNewCellResponder>().ForEach(responder =>
					responder.RespondToCursorOverNewCell(newCursorCell));
			}
		}

		/// <summary>
		/// Enemies block every cell except the cursor cell, so a preview may end on an enemy cell
		/// but never pass through one.
		/// </summary>
		private bool CellPassabilityGetter(Vector2Int cell) => GetCellPassability(cell, cell == currentCursorCell);

		private void HandleMovement(bool primaryMouseButtonTriggered, bool secondaryMouseButtonTriggered) {
			bool isPointerOnObject = interactableLocationsObjectUnderPointer != null;
			if(primaryMouseButtonTriggered) {
				// A click counts only if the pointer was valid in the previous frame as well as
				// this one.
				if(wasPositionOkLastFrame) {
					StopPlayerMovement();

					Vector2Int cellInLocation = GlobalCellToCellInLocation(currentCursorCell);
					int cellNumber = CellInLocationToCellNumber(cellInLocation);
					
					if(isPointerOnObject) {
						// The current walk has already been stopped above, so a NoQuest object
						// halts the player and only shows a message.
						if(interactableLocationsObjectUnderPointer.NoQuest) {
							messagesDisplay.ShowMessage(localizations.GetLocalizedString("tavern.no_quests"));
							return;
						}
						
						Vector2Int[] accessCells = GetInteractableObjectAccessCells();
						// No access cells happens when the object's location is unknown; the
						// player then stays stopped.
						if(accessCells.Length == 0) {
							return;
						}

						if(!ApplicationConfig.IsTouchMode) {
							gridCursor.Run(GetGridCellIndicatorRunData(cellInLocation, cellNumber));
						}
						movingToBattleCell = null;
						DepartPlayerActorTo(accessCells, interactableLocationsObjectUnderPointer);

					} else {
						if(!ApplicationConfig.IsTouchMode) {
							gridCursor.Run(GetGridCellIndicatorRunData(cellInLocation, cellNumber));
						}
						Passability cursorCellPassability = GetGlobalCellPassability(currentCursorCell);
						// A known cell without LevelPassable shows the level message and stops. An
						// Invalid cell skips this check and is still sent to pathfinding.
						if(!cursorCellPassability.HasFlag(Passability.Invalid) && !cursorCellPassability.HasFlag(Passability.LevelPassable)) {
							messagesDisplay.ShowMessage(localizations.GetLocalizedString("LocationClient.LevelTooLow"));
							return;
						}
						// The cell is marked as a battle target only when it has enemies and is
						// not Safe, which lets the path end on it.
						movingToBattleCell = cursorCellPassability.HasFlag(Passability.Safe) || !cursorCellPassability.HasFlag(Passability.ContainsEnemyEntity)
							? null
							: currentCursorCell;
						DepartPlayerActorTo(new[] { currentCursorCell }, null);
					}
				}
			}
			
			// Observe.
			if(secondaryMouseButtonTriggered) {
				// A right click on a cell that has CellData raises onCellInfoTriggered. The
				// listener can then start a walk there through GoToCellCallback, passing whether
				// the cell holds enemies.
				if(wasPositionOkLastFrame) {
					if(!isPointerOnObject) {
						CellData cellData = GetGlobalCellData(cellInfoTargetCell);
						if(cellData != null) {
							// Copied into a local so the callback walks to the cell that was
							// clicked, even if a later right click changes cellInfoTargetCell.
							Vector2Int targetCell = cellInfoTargetCell;
							onCellInfoTriggered.Invoke(new LocationsCellInfoContext {
								CellData = cellData,
								GoToCellCallback = haveEnemies => {
									if(haveEnemies) {
										movingToBattleCell = targetCell;
									} else {
										movingToBattleCell = null;
									}
									DepartPlayerActorTo(new[] { targetCell }, null);
								},
							});
						}
					}
				}
			}
		}

		/// <summary>
		/// Mode None hides every cursor marker but still passes the hint data, so the coordinates
		/// hint can stay visible.
		/// </summary>
		LocationsGridCellIndicator.RunData GetGridCellIndicatorRunData(Vector2Int cellInLocation, int cellNumber) => new LocationsGridCellIndicator.RunData {
			GlobalCell = currentCursorCell,
			CellInLocation = cellInLocation,
			CellNumber = cellNumber,
			LocationHintFormat = locationsHintFormat,
			LocationId = GetLocationIdByGlobalCell(currentCursorCell),
			Mode = LocationsGridCellIndicator.GridCellIndicatorModes.None
		};

		/// <summary>
		/// Finds the location by its coordinates and then the cell within it. The result is null if
		/// either is missing or the location has no cell data.
		/// </summary>
		CellData GetGlobalCellData(Vector2Int globalCell) {
			Vector2Int cellInLocation = GlobalCellToCellInLocation(globalCell);
			Vector2Int locationCoordinates = GlobalCellToLocationCoordinates(globalCell);
			LocationData locationData = Array.Find(levelData.Locations, data => data.LocationCoordinates == locationCoordinates);
			CellData cellData = null;
			if(locationData?.CellsDatas != null) {
				cellData = Array.Find(locationData.CellsDatas, data => data.CellInLocation == cellInLocation);
			}
			return cellData;
		}

		int GetLocationIdByGlobalCell(Vector2Int globalCell) {
			Vector2Int locationCoordinates = GlobalCellToLocationCoordinates(globalCell);
			LocationData locationData = Array.Find(levelData.Locations, data => data.LocationCoordinates == locationCoordinates);
			// Returns 0 when no location covers the cell, and the indicator shows no hint for 0.
			return locationData?.Id ?? 0;
		}

		Vector2Int[] GetInteractableObjectAccessCells() {
			int locationId = interactableLocationsObjectUnderPointer.LocationId;
			LocationData locationData = Array.Find(levelData.Locations, data => data.Id == locationId);
			if(locationData == null) {
				this.Trace(LogType.Warning, $"Cannot find location data with id '{locationId}'.");
				return Array.Empty<Vector2Int>();
			}
			Vector2Int locationLogicalPosition = locationData.LocationCoordinates;
			Vector2Int locationCellsOffset = LocationCoordinatesToCellOfLocation(locationLogicalPosition);
			
			List<Vector2Int> objectAccessCells = interactableLocationsObjectUnderPointer.AccessCells;
			// Example: if CellsPerLocation is (4,3), this gives 12 cells, and i = 5 maps to offset
			// plus (1,1).
			if(objectAccessCells.Count == 0) {
				// Infinite interactable object: any cell makes sense.
				int length = CellsPerLocation.x * CellsPerLocation.y;
				var result = new Vector2Int[length];
				for(int i = 0; i < length; ++i) {
					result[i] = locationCellsOffset + new Vector2Int(i % CellsPerLocation.x, i / CellsPerLocation.x);
				}
				return result;
			}
			var finalResult = new Vector2Int[objectAccessCells.Count];
			for(int i = 0; i < objectAccessCells.Count; ++i) {
				finalResult[i] = locationCellsOffset + objectAccessCells[i];
			}
			return finalResult;
		}
		
		/// <summary>
		/// Any departure still waiting for a reply is stopped and replaced. Its target cells are
		/// not applied, because they are set only after the wait.
		/// </summary>
		void DepartPlayerActorTo(Vector2Int[] targetMovementCells, ILocationsObject pendingActionObject) {
			this.pendingActionObject = pendingActionObject;
			if(departPlayerCoroutine != null) {
				StopCoroutine(departPlayerCoroutine);
			}
			departPlayerCoroutine = StartCoroutine(DepartPlayerHere());
			return;

			IEnumerator DepartPlayerHere() {
				// While a step reply is pending, pathfinding is cancelled and the coroutine waits.
				// This way the path is chosen from the player cell the reply will set.
				if(awaitingServerMovementReply) {
					pathfinding.Cancel();
				}
				while(awaitingServerMovementReply) {
					yield return null;
				}

				this.targetMovementCells = targetMovementCells;
				actionIndicator.Hide();
				destinationIndicator.Run(new LocationsGridCellIndicator.RunData {
					Mode = LocationsGridCellIndicator.GridCellIndicatorModes.None
				});

				// The preview is reused only if it has at least one step, starts at the player and
				// ends on an accepted target. Otherwise a new search runs, with movingToBattleCell
				// as the only enemy cell allowed.
				if(preparedPlayerPath is { Count: > 1 } && preparedPlayerPath.First() == currentPlayerCell
					&& Array.IndexOf(this.targetMovementCells, preparedPlayerPath.Last()) != -1) {
					playerPath = preparedPlayerPath;
					
					// Prepare the destination indicator for the `Update` immediately.
					Vector2Int destination = playerPath.Last();
					Vector3 destinationCenter = grid.GetCellCenterWorld((Vector3Int) destination);
					destinationIndicator.transform.position = new Vector3(destinationCenter.x, destinationCenter.y,
						destinationIndicatorDepth);
					Passability destinationPassability = GetGlobalCellPassability(destination);
					destinationIndicator.Run(new LocationsGridCellIndicator.RunData {
						Mode = destinationPassability.HasFlag(Passability.ContainsEnemyEntity) && !destinationPassability.HasFlag(Passability.Safe)
							? LocationsGridCellIndicator.GridCellIndicatorModes.DestinationAttack
							: LocationsGridCellIndicator.GridCellIndicatorModes.DestinationMove
					});
				} else {
					ClearPreparedPath();
					isPathfinderBusy = true;
					pathfinding.FindPathFromTo(currentPlayerCell, this.targetMovementCells, cell => GetCellPassability(cell, cell == movingToBattleCell), path => {
						isPathfinderBusy = false;
						// playerPath is set even when the path is incomplete or empty. An empty
						// path makes PlayerFollowPath finish at once.
						PreparePath(path, path.Count > 0 && Array.IndexOf(this.targetMovementCells, path.Last()) != -1);
						playerPath = path;
						
						// Prepare the destination indicator for the `Update` immediately.
						if(playerPath is { Count: > 1 }) {
							Vector2Int destination = playerPath.Last();
							Vector3 destinationCenter = grid.GetCellCenterWorld((Vector3Int) destination);
							destinationIndicator.transform.position = new Vector3(destinationCenter.x, destinationCenter.y,
								destinationIndicatorDepth);
							Passability destinationPassability = GetGlobalCellPassability(destination);
							destinationIndicator.Run(new LocationsGridCellIndicator.RunData {
								Mode = destinationPassability.HasFlag(Passability.ContainsEnemyEntity) && !destinationPassability.HasFlag(Passability.Safe)
									? LocationsGridCellIndicator.GridCellIndicatorModes.DestinationAttack
									: LocationsGridCellIndicator.GridCellIndicatorModes.DestinationMove
							});
						}
					});
				}
				// In the search branch, the search result may arrive after this point, so
				// departPlayerCoroutine can be null while the search is still running.
				departPlayerCoroutine = null;
			}
		}

		void ClearPreparedPath() {
			preparedPlayerPath = null;
			ClearVisualPreparedPath();
		}
		
		void ClearVisualPreparedPath() {
			// Kills any fade already in progress before starting a new one, so only one fade owns
			// footstepsCells at a time.
			if(footstepsClearTween != null) {
				footstepsClearTween?.Kill();
				footstepsClearTween = null;
			}
			if(footstepsCells != null) {
				// Fades only the alpha to 0 over 0.5, keeping the original RGB. The tiles are
				// removed in ApplyClearing once the fade completes.
				footstepsClearTween = tweener.TweenAnythingTo(() => footstepsTilemap.color.a, value => {
					footstepsTilemap.color = new Color(originalFootstepsColor.r, originalFootstepsColor.g, originalFootstepsColor.b, value);
				}, 0, 0.5f);
				footstepsClearTween.OnComplete(() => {
					footstepsClearTween = null;
					ApplyClearing();
				});
			}
		}

		/// <summary>
		/// Clears the tiles at the stored cells. The tilemap keeps alpha 0 until PrepareVisualPath
		/// restores the original color.
		/// </summary>
		void ApplyClearing() {
			TileBase[] tiles = new TileBase[footstepsCells.Length];
			Array.Fill(tiles, null);
			footstepsTilemap.SetTiles(footstepsCells, tiles);
			footstepsCells = null;
		}

		private void PreparePath(List<Vector2Int> path, bool isPathComplete) {
			// Stores the preview path and shows footsteps only while the path key is held;
			// releasing the key later fades them through ClearVisualPreparedPath.
			isPreparedPathComplete = isPathComplete;
			preparedPlayerPath = path;
			if(isPathKeyPressed) {
				PrepareVisualPath();
			}
		}

		private void PrepareVisualPath() {
			// Example: the complete path [player, a, b] draws footsteps on a and b, while the
			// complete path [player, a] draws none. The incomplete path [player, a] draws one
			// footstep on a.
			if(preparedPlayerPath is { Count: > 0 } && preparedPlayerPath.Count > (isPreparedPathComplete ? 2 : 1)) {
				// Finishes any pending fade first, so the old footsteps do not fade out the new
				// ones.
				footstepsClearTween?.Complete();
				// Skip(1) drops the player's own cell, and every other cell is shifted by
				// FootstepsTileOffset.
				footstepsCells = preparedPlayerPath.Skip(1).Take(preparedPlayerPath.Count - 1)
					.ToList().ConvertAll(input => FootstepsTileOffset + (Vector3Int)input).ToArray();
				TileBase[] tiles = new TileBase[footstepsCells.Length];
				Array.Fill(tiles, footstepsTile);
				footstepsTilemap.SetTiles(footstepsCells, tiles);
				// The alpha may still be 0 from an earlier fade, so the full original color is
				// restored.
				footstepsTilemap.color = originalFootstepsColor;
			}
		}

		IEnumerator PlayerFollowPath() {
			while(true) {
				// Waits until no step reply is pending and a path exists; after sending a step,
				// the loop returns here to wait for its reply.
				while(awaitingServerMovementReply || playerPath == null) {
					yield return null;
				}

				// Stopping.
				if(playerPath.Count == 0) {
					FinishPlayerPath();
					continue;
				}

				// Current cell was skipped or wrong cell chosen.
				int currentPlayerCellIndexInPath = playerPath.IndexOf(currentPlayerCell);
				if(currentPlayerCellIndexInPath != -1) {
					playerPath = playerPath.GetRange(currentPlayerCellIndexInPath, playerPath.Count - currentPlayerCellIndexInPath);
					if(playerPath.Count < 2) {
						FinishPlayerPath();
						continue;
					}
				} else {
					FinishPlayerPath();
					continue;
				}

				// The action icon is shown only while two or more steps remain. It sits at the
				// object's bounds center, floored to whole units, and keeps the indicator's own z.
				if(playerPath.Count > 2 && pendingActionObject != null) {
					actionIndicator.Show(pendingActionObject.ActionIconId);
					Transform transform = actionIndicator.transform;
					var point = (Vector3) Vector3Int.FloorToInt(pendingActionObject.RendererBounds.center);
					point.z = transform.position.z;
					transform.position = point;
				} else {
					actionIndicator.Hide();
				}

				Vector2Int nextCell = playerPath[1];
				// The next cell is checked again before each step. If it is now blocked, the trip
				// is restarted toward the same targets with the same action object, which is saved
				// first because FinishPlayerPath clears it.
				bool isNextCellOk = GetCellPassability(nextCell, nextCell == movingToBattleCell);
				if(!isNextCellOk) {
					ILocationsObject reroutedActionObject = pendingActionObject;
					FinishPlayerPath();
					DepartPlayerActorTo(targetMovementCells, reroutedActionObject);
					continue;
				}

				var targetCellInLocationRelations = new {locationLogicalPosition = GlobalCellToLocationCoordinates(nextCell)};
				LocationData targetLocationData = Array.Find(levelData.Locations, data => data.LocationCoordinates == targetCellInLocationRelations.locationLogicalPosition);
				// A next cell outside every known location ends the trip.
				if(targetLocationData == null) {
					FinishPlayerPath();
					continue;
				}

				// Set before sending, so the loop top waits for this step's reply.
				awaitingServerMovementReply = true;
				// Location offsets come from integer division. Example: with CellsPerLocation
				// (10,10), the player at (19,5) is in (1,0) and the next cell (20,5) is in (2,0),
				// so SendChangeLocation is used instead of SendMove.
				Vector2Int currentPlayerLocationOffset = new Vector2Int(currentPlayerCell.x / CellsPerLocation.x, currentPlayerCell.y / CellsPerLocation.y);
				Vector2Int targetCellLocationOffset = new Vector2Int(nextCell.x / CellsPerLocation.x, nextCell.y / CellsPerLocation.y);
				Vector2Int cellInLocation = GlobalCellToCellInLocation(nextCell);
				if(currentPlayerLocationOffset == targetCellLocationOffset) {
					sender.SendMove(cellInLocation);
				} else {
					sender.SendChangeLocation(targetLocationData.Id, cellInLocation);
				}
				
				// This interval is the minimum spacing between steps, on top of waiting for the
				// reply.
				yield return movementWait;
			}
		}

		/// <summary>
		/// FinishPlayerPath stops the walk. If an action object is pending and the player stands on
		/// one of the target cells, it requests the object's action, and it clears
		/// pendingActionObject either way.
		/// </summary>
		void FinishPlayerPath() {
			StopPlayerMovement();
			if(pendingActionObject != null) {
				int i = Array.IndexOf(targetMovementCells, currentPlayerCell);
				if(i != -1) {
					dataLoader.FetchAsync($"{hostUrl}action.php?xml=1&obj_type=7&obj_id={pendingActionObject.Id}", xDocument => {
						// An error attribute with any value other than "0" is shown as a message,
						// and so is a failed fetch.
						string error = xDocument.Root?.Attribute("error")?.Value;
						if(error != null && error != "0") {
							messagesDisplay.ShowMessage(error);
						}
					}, error => {
						messagesDisplay.ShowMessage(error);
					}, false);
				}
				pendingActionObject = null;
			}
		}

		/// <summary>
		/// A cell is usable only with the surface, level and race flags set and no Locked flag.
		/// Enemies are allowed only if the cell is Safe or isBattleOk is true; for example, enemies
		/// without Safe pass only when isBattleOk is true.
		/// </summary>
		bool GetCellPassability(Vector2Int globalCell, bool isBattleOk) {
			Passability globalCellPassability = GetGlobalCellPassability(globalCell);
			bool isAvailable = globalCellPassability.HasFlag(Passability.SurfacePassable);
			bool haveAccessLevel = globalCellPassability.HasFlag(Passability.LevelPassable);
			bool isChecked = globalCellPassability.HasFlag(Passability.RacePassable);
			bool isPassable = globalCellPassability.HasFlag(Passability.Safe);
			bool haveEnemies = globalCellPassability.HasFlag(Passability.ContainsEnemyEntity);
			bool haveBattle = globalCellPassability.HasFlag(Passability.Locked);
			bool isCellOk = isAvailable && haveAccessLevel && isChecked
				&& !haveBattle && (!haveEnemies || isPassable || isBattleOk);
			return isCellOk;
		}

		Passability GetGlobalCellPassability(Vector2Int globalCell) {
			Vector2Int cellInLocation = GlobalCellToCellInLocation(globalCell);
			Vector2Int locationCoordinates = GlobalCellToLocationCoordinates(globalCell);
			return InnerGetCellInLocationPassability(cellInLocation, locationCoordinates, globalCell);
		}

		Passability InnerGetCellInLocationPassability(Vector2Int cellInLocation, Vector2Int locationCoordinates,
			Vector2Int globalCell) {
			// Returns Invalid, with no other flags, when no location covers the cell or the cell
			// has no nominal entry.
			LocationData locationData = Array.Find(levelData.Locations, data => data.LocationCoordinates == locationCoordinates);
			if(locationData == null) {
				return Passability.Invalid;
			}

			var isFound = globalCellToNominalPassability.TryGetValue(globalCell, out Passability result);
			if(!isFound) {
				return Passability.Invalid;
			}
			
			CellData cellData = null;
			if(locationData.CellsDatas != null) {
				cellData = Array.Find(locationData.CellsDatas, data => data.CellInLocation == cellInLocation);
			}
			IPlayerModel userModel = playerModelProvider.GetPlayerModel();
			Races userRace = userModel.Race;
			// With no race map at all, every cell is race-passable. With a map, a cell that is not
			// listed, or whose list includes the player's race, is race-passable.
			if(locationData.CellInLocationToAllowedRaces != null) {
				locationData.CellInLocationToAllowedRaces.TryGetValue(cellInLocation, out var raceList);
				if(raceList == null || raceList.Contains(userRace)) {
					result |= Passability.RacePassable;
				}
			} else {
				result |= Passability.RacePassable;
			}

			int userLevel = userModel.Level;
			// A cell with no level entry reads as level 0, so it is always LevelPassable.
			locationData.CellInLocationToLevel.TryGetValue(cellInLocation, out byte level);
			if(level <= userLevel) {
				result |= Passability.LevelPassable;
			}

			// A cell has enemies when its status is Client or Fight and at least one client there
			// fails CompareRacesBotwise against the player's race.
			if(cellData != null && cellData.Status is LocationsProtocol.CellStatuses.Client or LocationsProtocol.CellStatuses.Fight
				&& cellData.Clients.Exists(clientData => !RaceUtils.CompareRacesBotwise(clientData.Race, userRace))) {
				result |= Passability.ContainsEnemyEntity;
			}

			if(cellData is {Status: LocationsProtocol.CellStatuses.Locked}) {
				result |= Passability.Locked;
			}
		
			return result;
		}
		
		/// <summary>
		/// Stops the walk and its visuals. It leaves awaitingServerMovementReply and
		/// pendingActionObject unchanged.
		/// </summary>
		void StopPlayerMovement() {
			ClearPreparedPath();
			actionIndicator.Hide();
			playerPath = null;
			destinationIndicator.Run(new LocationsGridCellIndicator.RunData {
				Mode = LocationsGridCellIndicator.GridCellIndicatorModes.None
			});
		}

		public void RespondToUiOpen(Uis ui) {
			// Opening any UI except these three windows stops the player's walk.
			switch(ui) {
				case Uis.QuestlogWindow:
				case Uis.NpcDialog:
				case Uis.YesNoWindow:
					break;
				default:
					StopPlayerMovement();
					break;
			}
		}
	}

}
