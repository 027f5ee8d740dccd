/*
 * Keeps one pooled background per location of the current level and shows, hides and grid-fills
 * them as the camera moves. Each batch of level data rebuilds the id-to-data map, returns
 * backgrounds whose location left the level or whose cache breaker changed, and takes new ones for
 * locations that lack one. Once all is ready and the viewport works, a per-frame update compares
 * the camera with its last seen state and, on change, recomputes which location rects overlap an
 * inflated view rect. Overlapping locations are activated and get hexagon grid tiles, others are
 * deactivated and cleared, and visibility handlers hear of each change. Location coordinates in
 * view with no location get a mark tile.
 */
using System;
using System.Collections.Generic;
using com.rensavik.Unity.MyUpdate.Abstractions;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.Settings;
using Prividex.Code.Modules.CacheBreaking.Abstractions;
using Prividex.Code.Modules.Locations.Backgrounds.Abstractions;
using Prividex.Code.Modules.Locations.Commons;
using Prividex.Code.Modules.Locations.LocationsConvergenceShortcut;
using Prividex.Code.Modules.Locations.Viewport.Abstractions;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.Tweener.Abstractions;
using UnityEngine;
using UnityEngine.Tilemaps;

namespace Prividex.Code.Modules.Locations.Backgrounds {
	/// <summary>
	/// Registers with both convergence registries in Awake and asks them for services only from
	/// Start onward.
	/// </summary>
	internal class LocationsBackgrounds: MonoBehaviour, ILocationsLevelDataHandler, IAllReadyHandler {
#pragma warning disable 649
		[SerializeField] private Grid grid;
		[SerializeField] private Tilemap backgroundsTilemap;
		[SerializeField] private Tilemap gridTilemap;
		[SerializeField] private Tilemap cloudsTilemap;
		[SerializeField] private Tilemap noLocationMarksTilemap;
		[SerializeField] private TilemapRenderer gridTilemapRenderer;
		[SerializeField] private TileBase hexagonTile;
		[SerializeField] private TileBase cloudsTile;
		[SerializeField] private TileBase noLocationMarkTile;
#pragma warning restore 649

		/// <summary>
		/// Backgrounds taken from the factory, one per location id of the latest level data; the
		/// next set mirrors their ids for quick lookup.
		/// </summary>
		private List<LocationsBackground> runningBackgrounds;
		private HashSet<int> locationsIdsWithRunningBackgrounds;
		/// <summary>
		/// Ids whose grid tiles are currently set by FillGrid, so each location is filled once per
		/// stay in view.
		/// </summary>
		private HashSet<int> locationsIdsWithFilledBackgrounds;
		private Dictionary<int, LocationData> locationIdToData;

		private Camera cameraa;
		private Transform cameraTransform;

		/// <summary>
		/// Last camera state seen by MyUpdate; the size vector holds orthographic size and aspect,
		/// not width and height.
		/// </summary>
		private Vector3 lastCameraPosition;
		private Vector2 lastCameraSize;
		/// <summary>
		/// Filled lazily by GetLocationWorldRect and not cleared in this class, so each location
		/// id's rect is computed once.
		/// </summary>
		private Dictionary<int, Rect> locationIdToWorldRect;

		private ITweener tweener;
		private LocationsBackgroundsFactory backgroundsFactory;
		/// <summary>
		/// Coordinates that currently carry a no-location mark, so marks are set or cleared only
		/// when their state flips.
		/// </summary>
		private HashSet<Vector2Int> alreadyNoLocationMarkedLocationCoordinates;
		private ICacheBreakersProvider cacheBreakers;
		private ICurrentPlayerModelProvider currentPlayerModelProvider;

		private string staticsHostUrl;

		/// <summary>
		/// Collections are created here so they exist before any handler or update uses them.
		/// </summary>
		void Awake() {
			MainConvergence.Register(this);
			LocationsConvergence.Register(this);
			
			locationIdToWorldRect = new Dictionary<int, Rect>();
			
			runningBackgrounds = new List<LocationsBackground>();
			locationsIdsWithRunningBackgrounds = new HashSet<int>();
			locationsIdsWithFilledBackgrounds = new HashSet<int>();
			locationIdToData = new Dictionary<int, LocationData>();
			alreadyNoLocationMarkedLocationCoordinates = new HashSet<Vector2Int>();
		}

		void OnDestroy() {
			MainConvergence.Unregister(this);
			LocationsConvergence.Unregister(this);
		}

		/// <summary>
		/// Resolves services used later; the cache breakers and factory are needed when level data
		/// arrives.
		/// </summary>
		void Start() {
			tweener = MainConvergence.Ask<ITweener>();
			backgroundsFactory = LocationsConvergence.Ask<LocationsBackgroundsFactory>();
			cacheBreakers = MainConvergence.Ask<ICacheBreakersProvider>();
			currentPlayerModelProvider = MainConvergence.Ask<ICurrentPlayerModelProvider>();
		}

		/// <summary>
		/// Subscribes to the grid settings and applies their current values at once, so the grid
		/// matches settings without waiting for a change.
		/// </summary>
		public void HandleAllReady() {
			ISettings settings = MainConvergence.Ask<ISettings>();
			settings.AddSettingChangeHandler(BoolSettings.MapGrid, UpdateMapGridActivity);
			settings.AddSettingChangeHandler(FloatSettings.MapGridAlpha, UpdateMapGridAlpha);
			settings.AddSettingChangeHandler(FloatSettings.MapGridColor, UpdateMapGridColor);
			UpdateMapGridActivity(settings.GetSetting(BoolSettings.MapGrid));
			UpdateMapGridAlpha(settings.GetSetting(FloatSettings.MapGridAlpha));
			UpdateMapGridColor(settings.GetSetting(FloatSettings.MapGridColor));

			staticsHostUrl = MainConvergence.Ask<IStaticsHostUrlProvider>().GetStaticsHostUrl();
			
			ILocationsViewport viewport = LocationsConvergence.Ask<ILocationsViewport>();

			// Fetches the camera on each start, registers the per-frame update, and runs one
			// recalculation right away so visibility is known before the after-initial handlers
			// are told.
			void StartWorking() {
				cameraa = viewport.GetCamera();
				cameraTransform = cameraa.transform;

				MainConvergence.Ask<IMyUpdateRegistry>().RegisterUpdateFunction(MyUpdate);
				
				RecalculateVisibleBackgrounds();
				LocationsConvergence.AskAll<ILocationsAfterInitialVisibilityCalculationHandler>()
					.ForEach(handler => handler.HandleAfterInitialVisibilityCalculation());
			}

			void StopWorking() {
				MainConvergence.Ask<IMyUpdateRegistry>().UnregisterUpdateFunction(MyUpdate);
			}

			// Covers a viewport that was already working before this ran; the events below handle
			// later starts and stops.
			if (viewport.IsWorking) {
				StartWorking();
			}

			viewport.OnWorkStarted += StartWorking;
			viewport.OnWorkStopped += StopWorking;
		}

		private void UpdateMapGridActivity(bool value) {
			gridTilemapRenderer.enabled = value;
		}

		/// <summary>
		/// Maps a 0..1 value: below 0.75 it sweeps the full hue circle at full saturation, from
		/// 0.75 up it runs grey from black to white. Example: 0.375 gives hue 0.5, 0.875 gives grey
		/// at brightness 0.5. The old alpha is kept so the alpha setting survives.
		/// </summary>
		private void UpdateMapGridColor(float value) {
			Color originalColor = gridTilemap.color;
			Color color = value < 0.75f
				? Color.HSVToRGB(value / 0.75f, 1, 1)
				: Color.HSVToRGB(0, 0, (value - 0.75f) / 0.25f);
			color.a = originalColor.a;
			gridTilemap.color = color;
		}

		/// <summary>
		/// Changes only alpha, keeping the color set by UpdateMapGridColor.
		/// </summary>
		private void UpdateMapGridAlpha(float value) {
			Color color = gridTilemap.color;
			color.a = value;
			gridTilemap.color = color;
		}

		public void HandleLocationsLevelData(LocationsLevelData levelData) {
			locationIdToData.Clear();
			foreach (LocationData locationData in levelData.Locations) {
				locationIdToData[locationData.Id] = locationData;
			}

			// The index advances only when nothing is removed, since RemoveAt shifts the next
			// background into slot i.
			for (int i = 0; i < runningBackgrounds.Count;) {
				LocationsBackground locationBackground = runningBackgrounds[i];

				// A background is dropped when its location left the level or its cache breaker
				// changed; in the second case the loop below makes a fresh one for the same id.
				bool shouldRemove = !locationIdToData.ContainsKey(locationBackground.LocationId) ||
				                    cacheBreakers.GetLocationCacheBreaker(locationBackground.LocationId) !=
				                    locationBackground.CacheBreaker;
				if (shouldRemove) {
					// An active background first reports itself hidden, so handlers do not keep a
					// location that is going away.
					if (locationBackground.IsActive) {
						LocationsConvergence.AskAll<ILocationsVisibilityChangeHandler>().ForEach(handler =>
							handler.HandleLocationVisibilityChange(locationBackground.LocationId, false));	
					}

					// The id leaves both sets so the next pass below takes a new background and
					// the next recalculation refills the grid.
					locationsIdsWithRunningBackgrounds.Remove(locationBackground.LocationId);
					locationsIdsWithFilledBackgrounds.Remove(locationBackground.LocationId);
					runningBackgrounds.RemoveAt(i);
					
					backgroundsFactory.ReturnToFactory(locationBackground);
				} else {
					i++;
				}
			}

			// Every location without a running background gets one, started with its current cache
			// breaker and the cell of its location.
			foreach (LocationData locationData in levelData.Locations) {
				if (!locationsIdsWithRunningBackgrounds.Contains(locationData.Id)) {
					Vector3Int globalCellOfLocation = (Vector3Int) LocationsUtils.LocationCoordinatesToCellOfLocation(locationData.LocationCoordinates);
					LocationsBackgroundRunData runData = new LocationsBackgroundRunData {
						Tweener = tweener,
						StaticsHostUrl = staticsHostUrl,

						CoroutineMonoBehaviour = this,

						Id = locationData.Id,
						IsTextureLossless = locationData.IsTextureLossless,
						CacheBreaker = cacheBreakers.GetLocationCacheBreaker(locationData.Id),
						GlobalCellOfLocation = globalCellOfLocation,
						
						BackgroundsTilemap = backgroundsTilemap,
						Clouds = cloudsTile,
						CloudsTilemap = cloudsTilemap
					};
					LocationsBackground locationBackground = backgroundsFactory.TakeFromFactoryInternal(runData);
					runningBackgrounds.Add(locationBackground);
					locationsIdsWithRunningBackgrounds.Add(locationData.Id);
				}
			}

			// The next update checks the new level's locations against the view, though the camera stands still.
			lastCameraSize = Vector2.zero;
		}

		/// <summary>
		/// Visibility is recalculated when the camera moved or its orthographic size or aspect
		/// changed, and after new level data.
		/// </summary>
		void MyUpdate() {
			Vector3 currentCameraPosition = cameraTransform.position;
			// Comparing orthographic size and aspect makes a zoom or window resize count as a
			// change; a zeroed last size forces one.
			Vector2 currentCameraSize = new Vector2(cameraa.orthographicSize, cameraa.aspect);
			bool hasCameraChanged = currentCameraPosition != lastCameraPosition ||
			                         currentCameraSize != lastCameraSize;
			if (hasCameraChanged) {
				lastCameraPosition = currentCameraPosition;
				lastCameraSize = currentCameraSize;

				RecalculateVisibleBackgrounds();
			}
		}

		/// <summary>
		/// Returns the cached rect for the location id, computing it from the location coordinates
		/// and the tilemap's grid on first use.
		/// </summary>
		private Rect GetLocationWorldRect(LocationData locationData) {
			bool hasWorldRect = locationIdToWorldRect.TryGetValue(locationData.Id, out Rect worldRect);
			if (!hasWorldRect) {
				worldRect = LocationsUtils.GetLocationWorldRect(locationData.LocationCoordinates, backgroundsTilemap.layoutGrid);
				locationIdToWorldRect.Add(locationData.Id, worldRect);
			}
			return worldRect;
		}
		
		private void RecalculateVisibleBackgrounds() {
			// The view rect is widened by 100 world units on each side in x and y, so locations
			// just outside the screen already count as visible.
			Vector3Int inflate = new Vector3Int(100, 100, 0);
			// Screen point (0,0) is the bottom-left corner and (width, height) the top-right,
			// giving min and max world corners.
			Vector3 min = cameraa.ScreenToWorldPoint(Vector3.zero) - inflate;
			Vector3 max = cameraa.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height)) + inflate;
			Vector3Int globalCellMin = grid.WorldToCell(min);
			Vector3Int globalCellMax = grid.WorldToCell(max);
			// Corner cells are turned into location coordinates to bound the no-location mark loop
			// below.
			Vector2Int locationCoordinatesMin = LocationsUtils.GlobalCellToLocationCoordinates((Vector2Int) globalCellMin);
			Vector2Int locationCoordinatesMax = LocationsUtils.GlobalCellToLocationCoordinates((Vector2Int) globalCellMax);

			Rect cameraWorldRect = new Rect(min.x, min.y, max.x - min.x, max.y - min.y);

			// Rises with each activation in this pass, handing Activate the order 0, 1, 2 and so
			// on.
			int counter = 0;
			// Collects coordinates of locations in view this pass; any other coordinate in range
			// gets a mark.
			HashSet<Vector2Int> alreadyFilledLocationCoordinates = new HashSet<Vector2Int>();
			Races currentPlayerRace = currentPlayerModelProvider.GetPlayerModel().Race;
			foreach (LocationsBackground locationBackground in runningBackgrounds) {
				// runningBackgrounds only holds ids of the latest level data, so this lookup finds
				// each one.
				LocationData locationData = locationIdToData[locationBackground.LocationId];

				Rect locationWorldRect = GetLocationWorldRect(locationData);
				bool intersect = locationWorldRect.Overlaps(cameraWorldRect);
				if (intersect) {
					// The player's race is read each pass but used only on the first fill, so an
					// in-view location keeps its tiles until it leaves view and comes back.
					if (!locationsIdsWithFilledBackgrounds.Contains(locationData.Id)) {
						FillGrid(locationData, hexagonTile, currentPlayerRace);
						locationsIdsWithFilledBackgrounds.Add(locationData.Id);
					}

					alreadyFilledLocationCoordinates.Add(locationData.LocationCoordinates);

					if (!locationBackground.IsActive) {
						locationBackground.Activate(counter++);
						LocationsConvergence.AskAll<ILocationsVisibilityChangeHandler>().ForEach(handler =>
							handler.HandleLocationVisibilityChange(locationBackground.LocationId, true));
					}
				} else {
					// Only a background that was active is cleared and deactivated, so out-of-view
					// ones are not reported again each pass.
					if (locationBackground.IsActive) {
						if (locationsIdsWithFilledBackgrounds.Contains(locationData.Id)) {
							UnfillGrid(locationData);
							locationsIdsWithFilledBackgrounds.Remove(locationData.Id);
						}

						locationBackground.Deactivate();
						LocationsConvergence.AskAll<ILocationsVisibilityChangeHandler>().ForEach(handler =>
							handler.HandleLocationVisibilityChange(locationBackground.LocationId, false));
					}
				}
			}

			// The y loop runs from the min corner's location y down to the max corner's, so it
			// covers the range only where location y falls as world y rises.
			for (int x = locationCoordinatesMin.x; x <= locationCoordinatesMax.x; x++) {
				for (int y = locationCoordinatesMin.y; y >= locationCoordinatesMax.y; y--) {
					Vector2Int locationCoordinates = new Vector2Int(x, y);
					Vector2Int locationGridCell = LocationsUtils.LocationCoordinatesToCellOfLocation(locationCoordinates);
					// Marks outside the current range are left as they are; only coordinates
					// within it are updated.
					if (alreadyFilledLocationCoordinates.Contains(locationCoordinates)) {
						if (alreadyNoLocationMarkedLocationCoordinates.Contains(locationCoordinates)) {
							noLocationMarksTilemap.SetTile((Vector3Int) locationGridCell, null);
							alreadyNoLocationMarkedLocationCoordinates.Remove(locationCoordinates);
						}
					} else {
						if (!alreadyNoLocationMarkedLocationCoordinates.Contains(locationCoordinates)) {
							noLocationMarksTilemap.SetTile((Vector3Int) locationGridCell, noLocationMarkTile);
							alreadyNoLocationMarkedLocationCoordinates.Add(locationCoordinates);
						}
					}
				}
			}
		}

		/// <summary>
		/// Clears every cell of the location's CellsPerLocation block at the same offset FillGrid
		/// uses.
		/// </summary>
		private void UnfillGrid(LocationData locationData) {
			Vector2Int locationGridCell = LocationsUtils.LocationCoordinatesToCellOfLocation(locationData.LocationCoordinates);
			for (int x = 0; x < LocationsConstants.CellsPerLocation.x; x++) {
				for (int y = 0; y < LocationsConstants.CellsPerLocation.y; y++) {
					Vector2Int locationCell = new Vector2Int(x, y);
					Vector3Int wholeLevelPosition = LocationsConstants.HexagonTileOffset + (Vector3Int) locationGridCell + (Vector3Int) locationCell;
					gridTilemap.SetTile(wholeLevelPosition, null);
				}
			}
		}

		/// <summary>
		/// A cell gets the tile only if it has a passability entry with SurfacePassable and either
		/// no race list or one holding the player's race; a missing passability entry counts as
		/// impassable, and such cells are set to null so stale tiles go away.
		/// </summary>
		private void FillGrid(LocationData locationData, TileBase tileBase, Races currentPlayerRace) {
			Vector2Int locationGridCell = LocationsUtils.LocationCoordinatesToCellOfLocation(locationData.LocationCoordinates);
			for (int x = 0; x < LocationsConstants.CellsPerLocation.x; x++) {
				for (int y = 0; y < LocationsConstants.CellsPerLocation.y; y++) {
					Vector2Int relativeCell = new Vector2Int(x, y);
					bool hasPassability = locationData.CellInLocationToPassability.TryGetValue(relativeCell, out Passability passability);
					bool hasAllowedRace = !locationData.CellInLocationToAllowedRaces.TryGetValue(relativeCell, out List<Races> allowedRaces) ||
					                      allowedRaces.Contains(currentPlayerRace);
					bool passable = hasPassability && passability.HasFlag(Passability.SurfacePassable);
					Vector3Int wholeLevelPosition = LocationsConstants.HexagonTileOffset + (Vector3Int)locationGridCell + (Vector3Int)relativeCell;
					if (passable && hasAllowedRace) {
						gridTilemap.SetTile(wholeLevelPosition, tileBase);
					} else {
						gridTilemap.SetTile(wholeLevelPosition, null);
					}
				}
			}
		}
	}
}
