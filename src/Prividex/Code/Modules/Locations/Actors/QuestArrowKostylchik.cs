/*
 * Shows an arrow over an actor that points toward the nearest quest target. That target is either
 * the nearest running actor whose ArticuleId is in the quest mob list, or else the nearest
 * waypoint cell read from XML. Setters and the DontTrackQuests setting handler only mark a refresh
 * as pending. The per-frame MyUpdate callback runs at most one Refresh per frame, then repositions
 * the arrow and picks its sprite while it is shown. Run must come before SetWaypoints, since it
 * creates the waypoint list and registers the callbacks that OnDestroy removes.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using com.rensavik.Unity.MyUpdate.Abstractions;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.Settings;
using Prividex.Code.Modules.Locations.Commons;
using Prividex.Code.Modules.Locations.LocationsConvergenceShortcut;
using Prividex.Code.Modules.MainConvergenceShortcut;
using UnityEngine;

namespace Prividex.Code.Modules.Locations.Actors
{
	internal class QuestArrowKostylchik : MonoBehaviour
	{
		[SerializeField]
		private Grid grid;
		[SerializeField]
		private Renderer[] renderers;
		[SerializeField]
		private SpriteRenderer arrowRenderer;
		[SerializeField]
		private Transform arrowTransform;
		[SerializeField]
		private int RotationStepsCount;
		[SerializeField]
		private Sprite[] arrowSpritesByStep;

		private Vector2Int? playerGlobalCell;
		private Transform actorTransform;
		private IMyUpdateRegistry myUpdateRegistry;
		private bool isShowing;
		private Vector3 targetCellWorldPosition;
		private Vector3 playerWorldPosition;
		private int rotationStepSize;
		private ISettings settings;
		private List<CellTuple> cellsTuples;
		private List<LocationsActor> actorsRunning;
		private Dictionary<int, Vector2Int> actorIdToGlobalCell;
		private bool isRefreshPending;
		private List<int> questMobTypeIds;

		/// <summary>
		/// A waypoint's global cell, and whether the arrow stays visible while the player is in the
		/// same location as that cell.
		/// </summary>
		private struct CellTuple
		{
			internal Vector2Int GlobalCell {get;set;}
			internal bool ShowInPlayerLocation {get;set;}
		}

		void Awake()
		{
			// Integer division gives degrees per sprite: 8 steps gives 45, while 7 truncates to
			// 51. A zero count throws.
			rotationStepSize = 360 / RotationStepsCount;
			LocationsConvergence.Register(this);
		}

		void OnDestroy()
		{
			LocationsConvergence.Unregister(this);
			// Null-conditional because Run, which assigns these, may never have been called.
			settings?.RemoveSettingChangeHandler(BoolSettings.DontTrackQuests, HandleDontTrackQuestsChange);
			myUpdateRegistry?.UnregisterUpdateFunction(MyUpdate);
		}

		internal void Run(List<LocationsActor> actorsRunning, Dictionary<int, Vector2Int> actorIdToGlobalCell, List<int> questMobTypeIds)
		{
			this.actorsRunning = actorsRunning;
			this.actorIdToGlobalCell = actorIdToGlobalCell;
			this.questMobTypeIds = questMobTypeIds;
			cellsTuples = new List<CellTuple>();
			myUpdateRegistry = MainConvergence.Ask<IMyUpdateRegistry>();
			settings = MainConvergence.Ask<ISettings>();
			settings.AddSettingChangeHandler(BoolSettings.DontTrackQuests, HandleDontTrackQuestsChange);
			myUpdateRegistry.RegisterUpdateFunction(MyUpdate);
		}

		void PendRefresh()
		{
			isRefreshPending = true;
		}

		void HandleDontTrackQuestsChange(bool value)
		{
			PendRefresh();
		}

		internal void SetPlayerGlobalCell(Vector2Int? globalCell)
		{
			playerGlobalCell = globalCell;
			if (playerGlobalCell != null)
			{
				playerWorldPosition = grid.GetCellCenterWorld(new Vector3Int (playerGlobalCell.Value.x, playerGlobalCell.Value.y));
			}
			PendRefresh();
		}

		internal void SetActorTransform(Transform actorTransform)
		{
			this.actorTransform = actorTransform;
			PendRefresh();
		}

		internal void SetWaypoints(List<XElement> waypoints)
		{
			cellsTuples.Clear();
			if (waypoints != null && waypoints.Count > 0)
			{
				foreach (var x in waypoints)
				{
					var questWayLocX = x.Attribute("questWayLocX")?.Value;
					var questWayLocY = x.Attribute("questWayLocY")?.Value;
					var questWayCoords = x.Attribute("questWayCoords")?.Value;
					if (questWayLocX != null && questWayLocY != null)
					{
						// A missing room number becomes -1, which targets the location's middle
						// cell and turns off ShowInPlayerLocation. int.Parse throws on non-numeric
						// attributes.
						int wayPointRoomNumber = questWayCoords != null ? int.Parse(questWayCoords) : -1;
						Vector2Int coordinatesOfLocation = new Vector2Int(int.Parse(questWayLocX), int.Parse(questWayLocY));
						Vector2Int cellOfLocation = LocationsUtils.LocationCoordinatesToCellOfLocation(coordinatesOfLocation);
						Vector2Int cellInLocation = wayPointRoomNumber == -1 ? LocationsConstants.CellsPerLocation / 2 : LocationsUtils.CellNumberToCellInLocation(wayPointRoomNumber);
						Vector2Int cell = cellOfLocation + cellInLocation;
						CellTuple cellTuple = new CellTuple { GlobalCell = cell, ShowInPlayerLocation = wayPointRoomNumber != -1 };
						cellsTuples.Add(cellTuple);
					}
				}
			}
			PendRefresh();
		}

		internal void HandleActorsRunningChange()
		{
			PendRefresh();
		}

		void Refresh()
		{
			// The arrow hides with no waypoints, with tracking turned off, or with no actor or
			// player cell. Quest mobs alone never show it.
			if (cellsTuples.Count < 1 || settings.GetSetting(BoolSettings.DontTrackQuests) == true || actorTransform == null || playerGlobalCell == null)
			{
				ActuallyHide();
				return;
			}

			// Running quest mobs take priority over waypoints. Because of the strict less-than
			// test, the first of equally near mobs wins.
			var nearestMob = (LocationsActor)null;
			var distanceToMob = float.MaxValue;
			foreach (var x in actorsRunning)
			{
				if (!questMobTypeIds.Contains(x.ClientData.ArticuleId))
				{
					continue;
				}
				var actorDistance = Vector3.Distance(x.transform.position, playerWorldPosition);
				if (actorDistance >= distanceToMob)
				{
					continue;
				}
				distanceToMob = actorDistance;
				nearestMob = x;
			}

			if (nearestMob != null)
			{
				targetCellWorldPosition = nearestMob.transform.position;
				ActuallyShow();
				return;
			}		

			CellTuple? cellTuple = null;
			var distance = float.MaxValue;
			foreach (var x in cellsTuples)
			{
				// Distance is measured in cells between the waypoint and the player's global cell.
				var dist = Vector2Int.Distance(x.GlobalCell, playerGlobalCell.Value);
				if (dist >= distance)
				{
					continue;
				}
				distance = dist;
				cellTuple = x;
			}

			//check if player at that place now
			if (cellTuple == null)
			{
				ActuallyHide();
				return;
			}
			// The player already stands on the target cell.
			if (cellTuple.Value.GlobalCell == playerGlobalCell.Value)
			{
				ActuallyHide();
				return;
			}
			// A waypoint without a room number counts as reached once the player is anywhere in
			// its location.
			if (cellTuple.Value.ShowInPlayerLocation == false)
			{
				var playerLocationCoordinates = LocationsUtils.GlobalCellToLocationCoordinates(playerGlobalCell.Value);
				var arrowLocationCoordinates = LocationsUtils.GlobalCellToLocationCoordinates(cellTuple.Value.GlobalCell);
				if (playerLocationCoordinates == arrowLocationCoordinates)
				{
					ActuallyHide();
					return;
				}
			}
 
			//draw arrow
			targetCellWorldPosition = grid.GetCellCenterWorld(new Vector3Int(cellTuple.Value.GlobalCell.x, cellTuple.Value.GlobalCell.y));
			ActuallyShow();

		}

		/// <summary>
		/// Index of the last sprite applied, so the sprite is reassigned only when the step
		/// changes.
		/// </summary>
		int lastStep = -1;

		void MyUpdate()
		{
			if (isRefreshPending)
			{
				// The flag is cleared before Refresh, so a request raised during it is kept for
				// the next frame.
				isRefreshPending = false;
				Refresh();
			}
			if (isShowing)
			{
				ActuallyUpdate();
			}
		}

		void ActuallyUpdate()
		{
			// A tiny z offset separates the arrow in depth from the actor.
			arrowTransform.position = actorTransform.position + (Vector3.forward * 0.000001f);
			// Direction runs from the player's cell center, not the actor transform, to the target
			// position.
			var z = (Vector2)(targetCellWorldPosition - playerWorldPosition);
			// Converts radians to degrees, giving a range of -180 to 180.
			var angle = 57.29578f * Mathf.Atan2(z.y, z.x);
			var stepId = Mathf.RoundToInt(angle / rotationStepSize);
			// With 8 steps, a target straight below gives -90 / 45 = -2, which wraps to sprite 6.
			// Straight left gives 180 / 45 = 4.
			if (stepId < 0)
			{
				stepId += RotationStepsCount;
			}
			if (stepId != lastStep)
			{
				lastStep = stepId;
				arrowRenderer.sprite = arrowSpritesByStep[stepId];
			}
		}

		/// <summary>
		/// Renderers are toggled only on an actual state change. ActuallyShow mirrors this.
		/// </summary>
		void ActuallyHide()
		{
			if (isShowing)
			{
				foreach (var x in renderers)
				{
					x.enabled = false;
				}
				isShowing = false;
			}
		}

		void ActuallyShow()
		{
			if (!isShowing)
			{
				foreach (var x in renderers)
				{
					x.enabled = true;
				}
				isShowing = true;
			}
		}
	}
}
