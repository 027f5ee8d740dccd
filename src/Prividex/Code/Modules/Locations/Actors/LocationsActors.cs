/*
 * Keeps the set of drawn location actors in step with the server's location map, using three
 * indexes: actor id to location id, actor id to global cell, and location id to actor list. Full
 * map snapshots (CommandGetLocationMap) and incremental map-update events both go through
 * ProcessLocation, which creates, moves, reloads or shuts down actors cell by cell. The player's
 * own actor is moved by CommandMove and current-location changes rather than by map updates. Actor
 * objects are taken from a pool and returned to it, and listeners are told each time an actor is
 * run or shut down. Quest waypoints are fetched as XML to mark tracked mob types, and the cursor
 * cell decides which monster names stay visible when name suppression is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Common.Abstractions.Quests;
using Prividex.Code.Common.Abstractions.UI.MessageDisplay;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.Settings;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.CacheBreaking.Abstractions;
using Prividex.Code.Modules.ChatCommands.Abstractions;
using Prividex.Code.Modules.Locations.Actors.Abstractions;
using Prividex.Code.Modules.Locations.ActorsMetadataProvider.Abstractions;
using Prividex.Code.Modules.Locations.Commons;
using Prividex.Code.Modules.Locations.Commons.IncomingCommandsTyped;
using Prividex.Code.Modules.Locations.Commons.IncomingCommandsTyped.EventsData;
using Prividex.Code.Modules.Locations.Commons.IncomingCommandsTyped.InnerData;
using Prividex.Code.Modules.Locations.EmergencyCatapulta.Abstractions;
using Prividex.Code.Modules.Locations.Interactions.Abstractions;
using Prividex.Code.Modules.Locations.LocationsConvergenceShortcut;
using Prividex.Code.Modules.Locations.Main.Abstractions;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.Prototypes.Abstractions;
using Prividex.Code.Modules.Tweener.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.Locations.Actors
{
	internal class LocationsActors :
		MonoBehaviour,
		ILocationsResetHandler,
		ILocationsLevelDataHandler,
		ILocationsParametersHandler,
		ILocationsScopeChangeResponder,
		ICurrentLocationChangeResponder,
		ILocationsIncomingCommandHandler<CommandMove>,
		ILocationsIncomingCommandHandler<CommandGetLocationMap>,
		ILocationsIncomingCommandHandler<CommandEvent>,
		IActiveQuestPossibleChangeResponder,
		IReloadQuestWaypointsChatCommandResponder,
		ICursorOverNewCellResponder,
		ICurrentPlayerModelChangeResponder
	{
		#region SERIALIZED

		[SerializeField] private LocationsActor actorPrefab;
		[SerializeField] private Transform actorsContainer;
		/// <summary>
		/// Every global cell handed to actors is computed from location coordinates, and this grid
		/// is passed to each actor through RunData.
		/// </summary>
		[SerializeField] private Grid grid; // It's very important that Grid component was spawned in Awake BEFORE this.
		[SerializeField] private string sortingLayerName;

		/// <summary>
		/// Passed unchanged to every actor as RunData.MovementTime.
		/// </summary>
		[SerializeField] private float movementTime;

		#endregion

		#region FIELDS

		/// <summary>
		/// Resolved by name in Awake, and Awake throws if no layer with sortingLayerName exists.
		/// </summary>
		private SortingLayer sortingLayer;

		private Dictionary<int, int> actorIdToLocationId; // It does not point to the "current" LocationId, it points to new locationId
		/// <summary>
		/// Each add, move and removal path updates this map together with actorIdToLocationId and
		/// locationIdToActors, so an actor id is either in all three or in none.
		/// </summary>
		private Dictionary<int, Vector2Int> actorIdToGlobalCell;
		/// <summary>
		/// The player's actor stays in these lists when its location leaves scope, and lists are
		/// created on demand by RespondToCurrentLocationChange and ProcessLocation.
		/// </summary>
		private Dictionary<int, List<LocationsActor>> locationIdToActors;

		/// <summary>
		/// Replaced wholesale by the caller's list on each scope change. ProcessLocation only
		/// creates new actors for locations in this list.
		/// </summary>
		private List<int> scopedLocationsIds;

		/// <summary>
		/// Shut-down actors wait here. MakeNewActor takes index 0 before falling back to
		/// Instantiate, so a prefab copy is only created when the pool is empty.
		/// </summary>
		private List<LocationsActor> actorsPool;
		private List<LocationsActor> actorsRunning;

		private LocationsLevelData levelData;
		private IPrototypesDataProvider prototypes;
		private ITweener tweener;

		/// <summary>
		/// Set when level data arrives and cleared on reset. While false, every incoming command
		/// and current-location change is ignored, because levelData would be stale or null.
		/// </summary>
		private bool isLevelDataLoaded;

		private IMainHostNameProvider mainHostnameProvider;
		private IStaticsHostUrlProvider staticsHostUrlProvider;
		private ICurrentPlayerModelProvider playerModelProvider;

		#endregion

		#region DEPENDENCIES

		private int userId;
		private int userActorArticuleId;

		private LocationNameplateKostylchik locationNameplateKostylchik;
		private QuestArrowKostylchik questArrowKostylchik;
		private IXmlLoader xmlLoader;
		/// <summary>
		/// Incremented for every waypoint request. A response is applied only if no newer request
		/// has started since, so out-of-order replies cannot overwrite newer waypoints.
		/// </summary>
		private int waypointsRequestId;
		private ISettings settings;
		/// <summary>
		/// Only updated while the suppression setting is on, so it may hold an old cell after the
		/// setting has been switched off.
		/// </summary>
		private Vector2Int? currentCursorGlobalCell;

		private int userCharacterGender;
		private Races userCharacterRace;

		private ICacheBreakersProvider cacheBreakers;

		/// <summary>
		/// Cleared and refilled in place, never replaced, because Start hands this same list
		/// instance to questArrowKostylchik.Run.
		/// </summary>
		private List<int> questMobTypeIds;
		private ILocationsActorsMetadataProvider actorsMetadataProvider;

		#endregion

		#region MONOBEHAVIOR

		private void Awake()
		{
			// Sorting layers are matched by exact name; the first match wins.
			var foundSortingLayer = false;

			foreach (var layer in SortingLayer.layers)
			{
				if (layer.name == sortingLayerName)
				{
					sortingLayer = layer;
					foundSortingLayer = true;

					break;
				}
			}

			if ( ! foundSortingLayer)
				throw new Exception("Layers are not OK, sorry.");

			// Collections are built before registering with the convergences, so handlers that
			// arrive afterwards never see null fields.
			actorsPool = new List<LocationsActor>();
			actorsRunning = new List<LocationsActor>();

			locationIdToActors = new Dictionary<int, List<LocationsActor>>();
			actorIdToLocationId = new Dictionary<int, int>();
			actorIdToGlobalCell = new Dictionary<int, Vector2Int>();

			scopedLocationsIds = new List<int>();

			questMobTypeIds = new List<int>();

			MainConvergence.Register(this);
			LocationsConvergence.Register(this);
		}

		private void OnDestroy()
		{
			MainConvergence.Unregister(this);
			LocationsConvergence.Unregister(this);
			// The null-conditional covers destruction before Start has assigned settings.
			settings?.RemoveSettingChangeHandler(BoolSettings.SuppressMonsterNamesOnLocations, ProcessSuppressMonsterNamesChange);
		}

		public void HandleLocationsParameters(LocationsParameters locationsParameters)
		{
			userId = locationsParameters.UserId;
			userActorArticuleId = locationsParameters.ActorArticuleId;

			userCharacterGender = locationsParameters.Gender;
			userCharacterRace = locationsParameters.Race;
		}

		private void Start()
		{
			// Dependencies are asked for in Start, after every Awake has registered with the
			// convergences.
			xmlLoader = MainConvergence.Ask<IXmlLoader>();

			locationNameplateKostylchik = LocationsConvergence.Ask<LocationNameplateKostylchik>();
			questArrowKostylchik = LocationsConvergence.Ask<QuestArrowKostylchik>();
			cacheBreakers = MainConvergence.Ask<ICacheBreakersProvider>();

			// Receives the same running list, cell dictionary and quest id list that this class
			// mutates later.
			questArrowKostylchik.Run(actorsRunning, actorIdToGlobalCell, questMobTypeIds);

			mainHostnameProvider = MainConvergence.Ask<IMainHostNameProvider>();
			staticsHostUrlProvider = MainConvergence.Ask<IStaticsHostUrlProvider>();
			prototypes = MainConvergence.Ask<IPrototypesDataProvider>();
            actorsMetadataProvider = MainConvergence.Ask<ILocationsActorsMetadataProvider>();
			playerModelProvider = MainConvergence.Ask<ICurrentPlayerModelProvider>();
			settings = MainConvergence.Ask<ISettings>();
			tweener = MainConvergence.Ask<ITweener>();

			settings.AddSettingChangeHandler(BoolSettings.SuppressMonsterNamesOnLocations, ProcessSuppressMonsterNamesChange);

			locationNameplateKostylchik.Set(0);
			questArrowKostylchik.SetPlayerGlobalCell(default);
		}

		private void ProcessSuppressMonsterNamesChange(bool suppress)
		{
			// Applies the setting to all running actors regardless of cursor position; the cursor
			// exemption only comes back through UpdateMonsterNamesSuppression.
			foreach (var actor in actorsRunning)
				actor.SuppressName = suppress;
		}

		#endregion

		#region LOCATIONS RESPONSES

		public void HandleLocationsReset()
		{
			// Running actors are not shut down here; only commands are blocked until the next
			// HandleLocationsLevelData.
			isLevelDataLoaded = false;

			questArrowKostylchik.SetPlayerGlobalCell(null);
			questArrowKostylchik.SetWaypoints(null);

			locationNameplateKostylchik.Set(0);
		}

		public void HandleLocationsLevelData(LocationsLevelData levelData)
		{
			this.levelData = levelData;
			isLevelDataLoaded = true;

			// Each new level data also starts a fresh waypoint request.
			LoadActiveQuestWaypoints();
		}

		public void RespondToLocationsScopeChange(List<int> newScopedLocationsIds)
		{
			// Need to remove all not-player actors of the locations that were removed from scope.
			foreach (var locationId in scopedLocationsIds.ToList())
			{
				if ( ! newScopedLocationsIds.Contains(locationId))
				{
					// Iteration runs over a ToList copy because entries are removed from
					// scopedLocationsIds inside the loop.
					scopedLocationsIds.Remove(locationId);

					locationIdToActors.TryGetValue(locationId, out var locationActors);
					if (locationActors != null)
					{
						// Copied because ShutdownActor callers remove from this same list while
						// iterating.
						var locationActorsCopied = locationActors.ToList();
						foreach (var actor in locationActorsCopied)
						{
							if (actor.Id == userId)
								continue;

							// The list is found through actorIdToLocationId rather than
							// locationId, so the removal uses whatever location the index records
							// for the actor.
							locationIdToActors[actorIdToLocationId[actor.Id]].Remove(actor);
							actorIdToLocationId.Remove(actor.Id);
							actorIdToGlobalCell.Remove(actor.Id);
							ShutdownActor(actor);
						}
					}
				}
			}

			scopedLocationsIds = newScopedLocationsIds;
		}

		#endregion

		#region NETWORK COMMANDS & RESPONSES

		public void HandleIncomingCommand(CommandMove command)
		{
			if ( ! isLevelDataLoaded)
				return;

			if (command.Status != LocationsProtocol.CommandStatuses.Success)
				return;

			// TryGetValue leaves locationId at 0 when the player has no entry; the lookups that
			// follow then find no actor and only trace.
			actorIdToLocationId.TryGetValue(userId, out var locationId);
			locationIdToActors.TryGetValue(locationId, out var locationActors);
			var actor = locationActors?.Find(locationsActor => locationsActor.Id == userId);

			if (actor == null)
			{
				this.Trace("Cannot find player's actor CommandMove.");
			}
			else
			{
				var currentLocationData = Array.Find(levelData.Locations, data => data.Id == locationId);

				if (currentLocationData == null)
					throw new Exception("Cannot find player's current location data for CommandMove.");

				// The global cell is the location's origin cell plus the cell inside it; for
				// example, an origin of (10, 20) and CellInLocation (3, 4) give (13, 24).
				var globalCell = LocationsUtils.LocationCoordinatesToCellOfLocation(currentLocationData.LocationCoordinates) + command.CellInLocation;

				// OOP prob.
				actor.MoveTo(globalCell);
                // Runs after MoveTo so that the name check uses the actor's new cell.
                UpdateMonsterNamesSuppression(actor);

				// Only player plays a role in this mess, all other clients MUST wait for CommandMapUpdate commands.
				actorIdToGlobalCell[userId] = globalCell;
				questArrowKostylchik.SetPlayerGlobalCell(globalCell);
			}
		}

		public void RespondToCurrentLocationChange(int newLocationId, Vector2Int cellInLocation)
		{
			if ( ! isLevelDataLoaded)
				return;

			actorIdToLocationId.TryGetValue(userId, out var locationId);
			// TryAdd makes sure lists exist for both the old and new ids, so the Remove and Add
			// below cannot hit a missing key.
			locationIdToActors.TryAdd(locationId, new List<LocationsActor>());
			var oldLocationsActors = locationIdToActors[locationId]; // not to keep track of Player

			locationIdToActors.TryAdd(newLocationId, new List<LocationsActor>());
			var newLocationsActors = locationIdToActors[newLocationId];

			var newLocationData = Array.Find(levelData.Locations, data => data.Id == newLocationId);

			if (newLocationData == null)
			{
				Debug.LogWarning("Cannot find player's current location data.");
				// Returns without touching any actor, although the empty lists added above stay in
				// place.
				LocationsConvergence.Ask<IEmergencyCatapulta>().EjectEject();
				return;
			}

			var globalCell = LocationsUtils.LocationCoordinatesToCellOfLocation(newLocationData.LocationCoordinates) + cellInLocation;

			var targetActor = oldLocationsActors?.Find(locationsActor => locationsActor.Id == userId);

			// If the actor is running (it has to be), just move it and stay.
			if (targetActor != null)
			{
				// Moves the existing actor between the location lists and updates both indexes
				// before MoveTo, so the indexes agree with the move.
				locationIdToActors[locationId].Remove(targetActor);
				locationIdToActors[newLocationId].Add(targetActor);

				actorIdToLocationId[userId] = newLocationId;
				actorIdToGlobalCell[userId] = globalCell;

				targetActor.MoveTo(globalCell);
			}
			else
			{
				var staticsHostUrl = staticsHostUrlProvider.GetStaticsHostUrl();

				// It means current player actor hasn't been created yet (since we don't send MapUpdate command), 
				// so we create it manually, because we haven't moved, so position is the globalCell.

				// We have to handle who we are so much, because constructors are all the same.
				var currentPlayerModel = playerModelProvider.GetPlayerModel();
				var currentPlayerLevel = currentPlayerModel.Level;
				var currentPlayerNickname = currentPlayerModel.Nickname;

				// Add status and the player's own data stand in for the map entry the server would
				// otherwise send for this client.
				var clientDataOfMyself = new ClientData
				{
					Status = LocationsProtocol.ClientStatuses.Add,
					Id = userId,
					Level = (byte) currentPlayerLevel,
					Gender = (byte) userCharacterGender,
					Name = currentPlayerNickname,
					Race = userCharacterRace,
					ArticuleId = userActorArticuleId
				};

				// Metadata falls back to a default ActorMetadata when the provider returns null;
				// ProcessLocation uses the same fallback.
				var metadata = actorsMetadataProvider.GetActorMetadata(clientDataOfMyself.ArticuleId, clientDataOfMyself.IsBotRace) ?? new ActorMetadata();

				var runData = new LocationsActor.RunData
				{
					Metadata = metadata,
					ClientData = clientDataOfMyself,

					Grid = grid,
					Tweener = tweener,

					GlobalCell = globalCell,

					Prototypes = prototypes,
					SortingLayer = sortingLayer,
					StaticsHostUrl = staticsHostUrl,
					CurrentPlayerLevel = currentPlayerLevel,
					IsCurrentPlayer = true, // The hidden clue is that we are creating our own actor here, so this must be true.
					DelayFactor = 0,
					MovementTime = movementTime
				};

				var playerCacheBreaker = cacheBreakers.GetPlayerActorCacheBreaker(userActorArticuleId);
				// MakeNewActor indexes the actor under newLocationId, so the Find below picks it
				// up from newLocationsActors.
				MakeNewActor(newLocationId, runData, playerCacheBreaker);

				targetActor = newLocationsActors.Find(locationsActor => locationsActor.Id == userId);
			}

			// Both branches reach this point with targetActor set, either moved or newly made.
			UpdateMonsterNamesSuppression(targetActor);

			locationNameplateKostylchik.Set(newLocationId);
			questArrowKostylchik.SetPlayerGlobalCell(globalCell);
		}

		public void HandleIncomingCommand(CommandGetLocationMap command)
		{
			if ( ! isLevelDataLoaded)
				return;

			if (command.Status != LocationsProtocol.CommandStatuses.Success)
				return;

			// A snapshot: actors in this location that the server no longer lists are removed
			// first.
			ProcessLocation(command.LocationId, command.Cells, isMapUpdate: false);
		}

		public void HandleIncomingCommand(CommandEvent command)
		{
			if ( ! isLevelDataLoaded)
				return;

			// Other event kinds are ignored; only map updates change actors.
			if (command.EventData is not MapUpdateEventData mapUpdateEventData)
				return;

			ProcessLocation(mapUpdateEventData.LocationId, mapUpdateEventData.Cells, isMapUpdate: true);
		}

		public void RespondToCurrentPlayerModelChange()
		{
			foreach (var actor in actorsRunning)
			{
				// Writes only when the level differs, so unchanged actors receive no assignment.
				var level = playerModelProvider.GetPlayerModel().Level;

				if (actor.CurrentPlayerLevel != level)
					actor.CurrentPlayerLevel = level;
			}
		}

		#endregion

		#region ALGO

		private void ProcessLocation(int locationId, List<CellData> cellsDatas, bool isMapUpdate)
		{
			// Ids missing from levelData make the whole call return with no change.
			var newLocationData = Array.Find(levelData.Locations, data => data.Id == locationId);

			// Can get data of non-loaded location, i.e. if we are not in scope.
			if (newLocationData == null)
				return;

			// The list is created and stored on first sight of a location, so later indexing by
			// locationId cannot fail.
			locationIdToActors.TryGetValue(locationId, out var newLocationActors);

			if (newLocationActors == null)
			{
				newLocationActors = new List<LocationsActor>();
				locationIdToActors.Add(locationId, newLocationActors);
			}

			if ( ! isMapUpdate)
			{
				// List CAN be modified by the external code, so we copy it.
				var newLocationActorsCopied = newLocationActors.ToArray();

				// On a snapshot, a non-player actor survives only if some Client cell lists a
				// client equal to it under ClientData.Compare; a changed client record also counts
				// as absent and is shut down.
				foreach (var actor in newLocationActorsCopied)
				{
					if (actor.Id == userId)
						continue; // DO NOT FORGET player!

					// Non-Exist locations doesn't count here, since we receive MapUpdateEventData only for Exist ones.
					if ( ! cellsDatas.Exists(data => data.Status == LocationsProtocol.CellStatuses.Client && data.Clients.Exists(clientData => ClientData.Compare(clientData, actor.ClientData))))
					{
						locationIdToActors[actorIdToLocationId[actor.Id]].Remove(actor);
						actorIdToLocationId.Remove(actor.Id);
						actorIdToGlobalCell.Remove(actor.Id);
						ShutdownActor(actor);
					}
				}
			}

			// Counts actors created in this call and feeds their DelayFactor: 0, 1, 2 and so on.
			var runningActorCounter = 0; // Needed to cache locations on first-time-init.

			foreach (var cellData in cellsDatas)
			{
				// Same origin-plus-offset conversion as in CommandMove, done once per cell.
				var globalCell = LocationsUtils.LocationCoordinatesToCellOfLocation(newLocationData.LocationCoordinates) + cellData.CellInLocation;
				var clientsDatas = cellData.Clients;

				// The cell is empty since no clients, so no other actions.
				if (cellData.Status == LocationsProtocol.CellStatuses.Empty)
				{
					// There can't be SOMEBODY (not-player) in this cell, so remove all of them if any.
					foreach (var data in clientsDatas)
					{
						if (data.Id == userId)
							continue;

						// Clients already marked Delete are skipped here; any other non-player
						// client listed on an empty cell loses its running actor.
						if (data.Status != LocationsProtocol.ClientStatuses.Delete)
						{
							var takenActor = actorsRunning.Find(actor => actor.Id == data.Id);

							if (takenActor != null)
							{
								locationIdToActors[actorIdToLocationId[takenActor.Id]].Remove(takenActor);
								actorIdToLocationId.Remove(takenActor.Id);
								actorIdToGlobalCell.Remove(takenActor.Id);
								ShutdownActor(takenActor);
							}
						}
					}
				}
				else
				{
					// There can't be somebody at cells that are Exist, so remove actors that are not in non-Exists list.
					if (clientsDatas.Any(data => data.Status == LocationsProtocol.ClientStatuses.Overwrite))
					{
						// When any client Overwrites the cell, any actor the index places on this
						// global cell that the cell's client list doesn't name is shut down,
						// except the player.
						var actorIdsOnGlobalCell = actorIdToGlobalCell.Where(pair => pair.Value == globalCell).Select(pair => pair.Key);
						// ToList makes the query run before the loop removes entries from
						// actorIdToGlobalCell.
						var notTakenActorIdsOnGlobalCell = actorIdsOnGlobalCell.Where(id => ! clientsDatas.Exists(data => data.Id == id)).ToList();

						foreach (var id in notTakenActorIdsOnGlobalCell)
						{
							var takenActor = actorsRunning.Find(actor => actor.Id == id);

							// Do not forget the player!
							if (takenActor != null && takenActor.Id != userId)
							{
								locationIdToActors[actorIdToLocationId[takenActor.Id]].Remove(takenActor);
								actorIdToLocationId.Remove(takenActor.Id);
								actorIdToGlobalCell.Remove(takenActor.Id);
								ShutdownActor(takenActor);
							}
						}
					}

					// Then we need to remove all not-player actors not being processed, i.e. are on the cells that are not taken.
					var clientDatasOfBots = clientsDatas.FindAll(data => data.Status == LocationsProtocol.ClientStatuses.Delete);

					foreach (var clientData in clientDatasOfBots)
					{
						// Do not forget the player!
						if (clientData.Id == userId)
							continue;

						// It means cell is NOT free, so we don't care.
						var index = cellsDatas.IndexOf(cellData);
						if (index + 1 < cellsDatas.Count)
						{
							var cellsDatasRange = cellsDatas.GetRange(index + 1, cellsDatas.Count - (index + 1));
							var isRemainingCellsTaken = cellsDatasRange.Any(data => data.Status != LocationsProtocol.CellStatuses.Empty
								&& data.Clients.Any(clientData2 => clientData2.Status == LocationsProtocol.ClientStatuses.Add || clientData2.Status == LocationsProtocol.ClientStatuses.Overwrite));

							if (isRemainingCellsTaken)
								continue;
						}

						var locationsActor = actorsRunning.Find(actor => actor.Id == clientData.Id);

						if (locationsActor != null)
						{
							// Need to check because the actor could be relocated.
							var actorGlobalCell = LocationsUtils.LocationCoordinatesToCellOfLocation(newLocationData.LocationCoordinates) + cellData.CellInLocation;
							if (actorIdToGlobalCell.TryGetValue(clientData.Id, out var recordedGlobalCell) && actorGlobalCell == recordedGlobalCell)
							{
								locationIdToActors[actorIdToLocationId[locationsActor.Id]].Remove(locationsActor);
								actorIdToLocationId.Remove(locationsActor.Id);
								actorIdToGlobalCell.Remove(locationsActor.Id);
								ShutdownActor(locationsActor);
							}
						}
					}

					// Read once per non-empty cell and passed into each new actor's RunData.
					var currentPlayerLevel = playerModelProvider.GetPlayerModel().Level;

					if (cellData.Status == LocationsProtocol.CellStatuses.Client)
					{
						// Only Client cells create or move actors; other non-empty statuses only
						// go through the removals above.
						foreach (var clientData in clientsDatas)
						{
							// Clients who has left and client who enter the cell they are already at are doing nothing
							if (clientData.Status != LocationsProtocol.ClientStatuses.Add && clientData.Status != LocationsProtocol.ClientStatuses.Overwrite)
								continue;

							// It means club has already seen the client in some cell.
							var isPresented = actorIdToLocationId.TryGetValue(clientData.Id, out var presentedLocationId);
							var isItMe = clientData.Id == userId;
							// Bots and players use separate cache breakers, and a change of cache
							// breaker forces ReloadClientData below.
							var cacheBreaker = clientData.IsBotRace ? cacheBreakers.GetLocobotCacheBreaker(clientData.ArticuleId) : cacheBreakers.GetPlayerActorCacheBreaker(clientData.ArticuleId);

							if (isPresented)
							{
								var presentedLocationData = locationIdToActors[presentedLocationId].Find(locationsActor => locationsActor.Id == clientData.Id);

								// Reloads when either the cache breaker or the client record
								// differs from what the actor holds.
								if (presentedLocationData.CacheBreaker != cacheBreaker || ! ClientData.Compare(presentedLocationData.ClientData, clientData))
								{
									// Club needs to redraw its data.
									var metadata = actorsMetadataProvider.GetActorMetadata(clientData.ArticuleId, clientData.IsBotRace) ?? new ActorMetadata();
									presentedLocationData.ReloadClientData(clientData, metadata, cacheBreaker);
								}

								// Moves every known actor on snapshots, but on map updates the
								// player's own actor is left where it is, while other actors are
								// moved.
								if ( ! isMapUpdate || ! isItMe) // Don't need to move actor on map updates, except one of them that is ours.
								{
									locationIdToActors[presentedLocationId].Remove(presentedLocationData);
									locationIdToActors[locationId].Add(presentedLocationData);
									actorIdToLocationId[clientData.Id] = locationId;
									actorIdToGlobalCell[clientData.Id] = globalCell;

									// The nameplate and quest arrow follow the player whenever its
									// actor is moved here.
									if (isItMe)
									{
										locationNameplateKostylchik.Set(locationId);
										questArrowKostylchik.SetPlayerGlobalCell(globalCell);
									}

									presentedLocationData.MoveTo(globalCell);
									UpdateMonsterNamesSuppression(presentedLocationData);
								}
							}
							else
							{
								// It means club hasn't found this client yet.

								// Needed to inform the player if the level didn't started yet (i.e. if the scope is empty), so processing in this switch is useless.
								// It PREVENTS STALKING AND CHEATING.
								if ( ! scopedLocationsIds.Contains(locationId))
									continue;

								var staticsHostUrl = staticsHostUrlProvider.GetStaticsHostUrl();

								var metadata = actorsMetadataProvider.GetActorMetadata(clientData.ArticuleId, clientData.IsBotRace) ?? new ActorMetadata();

								var runData = new LocationsActor.RunData
								{
									Metadata = metadata,
									DelayFactor = runningActorCounter++,
									IsCurrentPlayer = isItMe,
									CurrentPlayerLevel = currentPlayerLevel,
									SortingLayer = sortingLayer,
									Grid = grid,
									ClientData = clientData,
									StaticsHostUrl = staticsHostUrl,

									GlobalCell = globalCell,

									Prototypes = prototypes,
									Tweener = tweener,
									MovementTime = movementTime
								};

								// The location list exists because it was created near the top of
								// this method.
								MakeNewActor(locationId, runData, cacheBreaker);

								if (isItMe)
								{
									locationNameplateKostylchik.Set(locationId);
									questArrowKostylchik.SetPlayerGlobalCell(globalCell);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Callers must have created locationIdToActors[locationId] beforehand, or the Add below
		/// throws KeyNotFoundException.
		/// </summary>
		private void MakeNewActor(int locationId, LocationsActor.RunData runData, string cacheBreaker) // not to update after run
		{
			var actorId = runData.ClientData.Id;

			LocationsActor actor;

			if (actorsPool.Count > 0)
			{
				actor = actorsPool[0];
				actorsPool.RemoveAt(0);
			}
			else
			{
				actor = Instantiate(actorPrefab, actorsContainer, false);
			}

			actorsRunning.Add(actor);
			// Run comes before the quest check and the name check, because both read state set
			// from runData.
			actor.Run(runData, cacheBreaker);

			// Unlike the waypoint callback, this check does not look at IsBotRace; any actor whose
			// ArticuleId is in the list is marked.
			if (questMobTypeIds.Contains(actor.ClientData.ArticuleId))
				actor.IsQuestTracked = true;
			
			UpdateMonsterNamesSuppression(actor);

			// The indexes are updated before listeners are called, so listeners can already look
			// the actor up.
			locationIdToActors[locationId].Add(actor);
			actorIdToLocationId[actorId] = locationId;
			actorIdToGlobalCell[actorId] = runData.GlobalCell;

			var listenersOfActorRun = LocationsConvergence.AskAll<ILocationsActorRunResponder>();

			foreach (var actorRunListener in listenersOfActorRun)
				actorRunListener.RespondToLocationsActorRun(actorId, actor);

			// Listeners for the player's own actor are notified in addition to the general ones,
			// and the quest arrow is given its transform.
			if (actorId == userId)
			{
				// This algo feels too complex, unable to move it anywhere
				var listenersOfCurrentPlayerActorRun = LocationsConvergence.AskAll<ILocationsCurrentPlayerActorRunResponder>();

				foreach (var actorRunListener in listenersOfCurrentPlayerActorRun)
					actorRunListener.RespondToLocationsCurrentPlayerActorRun(actor);

				questArrowKostylchik.SetActorTransform(actor.transform);
			}

			questArrowKostylchik.HandleActorsRunningChange();
		}

		/// <summary>
		/// Callers remove the actor from all three indexes first; this method only handles the
		/// running and pool lists and the notifications.
		/// </summary>
		private void ShutdownActor(LocationsActor actor)
		{
			var actorId = actor.Id;

			actor.Shutdown();
			// The actor moves from the running list back to the pool, where MakeNewActor can reuse
			// it.
			actorsRunning.Remove(actor);
			actorsPool.Add(actor);

			var listenersOfActorShutdown = LocationsConvergence.AskAll<ILocationsActorShutdownHandler>();

			foreach (var listenerOfActorShutdown in listenersOfActorShutdown)
				listenerOfActorShutdown.HandleLocationsActorShutdown(actorId);

			if (actorId == userId)
			{
				var listenersOfCurrentPlayerActorShutdown = LocationsConvergence.AskAll<ILocationsCurrentPlayerActorShutdownResponder>();

				foreach (var actorRunListener in listenersOfCurrentPlayerActorShutdown)
					actorRunListener.RespondToLocationsCurrentPlayerActorShutdown();

				// Clears the arrow's transform when the player's actor goes away, matching
				// SetActorTransform in MakeNewActor.
				questArrowKostylchik.SetActorTransform(null);
			}

			questArrowKostylchik.HandleActorsRunningChange();
		}

		public void RespondToActiveQuestPossibleChange()
		{
			LoadActiveQuestWaypoints();
		}

		public void RespondToReloadQuestWaypointsChatCommand()
		{
			LoadActiveQuestWaypoints();
		}

		private void LoadActiveQuestWaypoints()
		{
			// The local copy is captured by the callback and compared with the field when the
			// response arrives.
			var requestId = ++waypointsRequestId;

			xmlLoader.FetchAsync(mainHostnameProvider.GetMainHostUrl() + "xml/questxml.php?t=quest_waypoints", FillQuestWaypointsAsync, HandleResponseError, false);

			return;

			void FillQuestWaypointsAsync(XDocument xDocument)
			{
				if (requestId != waypointsRequestId)
					return;

				// Quest flags on bots are reset before parsing, so mob types removed from the
				// waypoints stop being tracked.
				questMobTypeIds.Clear();

				foreach (var runningActor in actorsRunning.Where(actor => actor.ClientData.IsBotRace))
					runningActor.IsQuestTracked = false;

				var elements = xDocument?.Root?.Element("waypoints")?.Elements("waypoint").ToList();

				// Called with null as well, so a missing or empty waypoints element clears the
				// arrow's waypoints.
				questArrowKostylchik.SetWaypoints(elements);

				if (elements == null)
					return;
				
				questArrowKostylchik.SetWaypoints(elements);

				foreach (var element in elements)
				{
					var questMobTypeValue = element.Attribute("questWayBotType")?.Value;
					if (questMobTypeValue != null)
					{
						// int.Parse throws on a non-numeric attribute, and values -1 and 0 are
						// never added to the tracked ids.
						var questMobType = int.Parse(questMobTypeValue);
						if (questMobType != -1 && questMobType != 0)
							questMobTypeIds.Add(questMobType);
					}
				}
				
				// Only bot actors whose ArticuleId is now listed are marked again.
				foreach (var runningActor in actorsRunning.Where(locationsActor => locationsActor.ClientData.IsBotRace && questMobTypeIds.Contains(locationsActor.ClientData.ArticuleId)))
					runningActor.IsQuestTracked = true;
			}

			static void HandleResponseError(string error)
			{
				// Errors skip the request-id check, so a failure of an old request still shows the
				// message.
				MainConvergence.Ask<IMessageDisplay>().ShowConnectionErrorMessage();
			}
		}

		public void RespondToCursorOverNewCell(Vector2Int? newGlobalCell)
		{
			if (settings.GetSetting(BoolSettings.SuppressMonsterNamesOnLocations))
			{
				// Actors on the old cursor cell and on the new one are both re-evaluated: the
				// first may now hide its name, the second shows it.
				var actorsOnOldCell = actorsRunning.FindAll(actor => actor.CurrentGlobalCell == currentCursorGlobalCell);
				currentCursorGlobalCell = newGlobalCell;
				actorsOnOldCell.AddRange(actorsRunning.FindAll(actor => actor.CurrentGlobalCell == currentCursorGlobalCell));

				actorsOnOldCell.ForEach(UpdateMonsterNamesSuppression);
			}
		}

		private void UpdateMonsterNamesSuppression(LocationsActor actor)
		{
			// A name is hidden only when the setting is on and the actor is not on the cursor
			// cell; with the setting off, every name shows.
			actor.SuppressName = actor.CurrentGlobalCell != currentCursorGlobalCell && settings.GetSetting(BoolSettings.SuppressMonsterNamesOnLocations);
		}

		#endregion
	}
}
