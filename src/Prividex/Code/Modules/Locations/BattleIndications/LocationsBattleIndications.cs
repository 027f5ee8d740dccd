/*
 * Places a battle indicator over each grid cell where a fight is reported and keeps its ally and
 * enemy counts current. HandleLocationsLevelData supplies the level data, and both command
 * handlers wait for it. A full location map rebuilds that location's indicators, while a map
 * update event adds, adjusts or removes indicators one cell at a time. MakeNewBattleIndicator and
 * ShutdownBattlefieldIndicator share one indicator pool, and the metas list links each live
 * indicator to its global cell and location. HandleLocationsReset sends every indicator back to
 * the pool and blocks command handling until new level data arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.Locations.Commons;
using Prividex.Code.Modules.Locations.Commons.IncomingCommandsTyped;
using Prividex.Code.Modules.Locations.Commons.IncomingCommandsTyped.EventsData;
using Prividex.Code.Modules.Locations.Commons.IncomingCommandsTyped.InnerData;
using Prividex.Code.Modules.Locations.Main.Abstractions;
using UnityEngine;
using static Prividex.Code.Modules.Locations.Commons.LocationsProtocol;

namespace Prividex.Code.Modules.Locations.BattleIndications
{
    internal class LocationsBattleIndications : MonoBehaviour,
                                                ILocationsResetHandler,
                                                ILocationsLevelDataHandler,
                                                ILocationsIncomingCommandHandler<CommandGetLocationMap>,
                                                ILocationsIncomingCommandHandler<CommandEvent>
    {
        [SerializeField] private AbstractConvergence mainConvergence;
        [SerializeField] private AbstractConvergence locationsConvergence;
        [SerializeField] private Grid                grid;
        [SerializeField] private LocationsBattleIndicator battleIndicatorPrefab;
        [SerializeField] private Transform                battleIndicatorsContainer;
        
        /// <summary>
        /// Shut-down indicators wait here for reuse. This class never destroys them, so the pool
        /// grows to the largest number of indicators that were live at once.
        /// </summary>
        private List<LocationsBattleIndicator> battleIndicatorsPool;
        /// <summary>
        /// Holds one entry per live indicator. Lookups by location id and by global cell both scan
        /// this list linearly.
        /// </summary>
        private List<BattleIndicatorMeta> metas;
        
        /// <summary>
        /// This is false until level data arrives and false again after a reset. While it is false,
        /// both command handlers return at once, because global cells need the location coordinates
        /// held in levelData.
        /// </summary>
        private bool isLevelDataLoaded;

        private ICurrentPlayerModelProvider playerModelProvider;
        private LocationsLevelData           levelData;
        
        private void Start()
        {
            // The lists must exist before any handler runs, since reset and both command handlers
            // use them without null checks.
            battleIndicatorsPool = new List<LocationsBattleIndicator>();
            metas                = new List<BattleIndicatorMeta>();
            
            locationsConvergence.Register(this);
            playerModelProvider = mainConvergence.Ask<ICurrentPlayerModelProvider>();
        }

        public void HandleLocationsReset()
        {
            isLevelDataLoaded = false;
            
            // Passing true makes each indicator fire its after-reset event instead of the regular
            // one. The list is then cleared in one step rather than entry by entry.
            foreach (var meta in metas)
            {
                ShutdownBattlefieldIndicator(meta.Indicator, true);
            }
            metas.Clear();
        }

        public void HandleLocationsLevelData(LocationsLevelData levelData)
        {
            this.levelData    = levelData;
            isLevelDataLoaded = true;
        }

        /// <summary>
        /// Treats the map as the full picture of one location. The location's old indicators are
        /// dropped first, then one new indicator is built per Fight cell, so the result does not
        /// depend on earlier events.
        /// </summary>
        public void HandleIncomingCommand(CommandGetLocationMap command)
        {
            if (!isLevelDataLoaded || command.Status != CommandStatuses.Success)
            {
                return;
            }
            
            // Enumerates a copy made by ToList, which lets metas.Remove run inside the loop. This
            // removal happens before the location lookup, so a failed lookup leaves the location
            // with no indicators.
            foreach (var meta in metas.ToList().Where(meta => meta.LocationId == command.LocationId))
            {
                ShutdownBattlefieldIndicator(meta.Indicator, false);
                metas.Remove(meta);
            }
            
            var locationId = command.LocationId;

            var location =
                Array.Find(levelData.Locations, data => data.Id == locationId);
            if (location == null)
            {
                Debug.LogError("Cannot find player's current location data for CommandMove.");
                return;
            }

            var playerRace = playerModelProvider.GetPlayerModel().Race;
            
            foreach (var cell in command.Cells)
            {
                if (cell.Status != CellStatuses.Fight)
                {
                    continue;
                }

                // The global cell is the location's origin cell plus the cell's offset inside it.
                // For example, an origin of (10, 20) and an offset of (3, 1) give (13, 21), and
                // the cast to Vector3Int puts it at z = 0.
                var globalCell = LocationsUtils.LocationCoordinatesToCellOfLocation(location.LocationCoordinates) +
                                 cell.CellInLocation;
                
                var battleIndicator = MakeNewBattleIndicator();
                battleIndicator.transform.position = grid.GetCellCenterWorld((Vector3Int)globalCell);

                // Only Add and Overwrite clients are counted. A client is an ally when
                // RaceUtils.CompareRacesBotwise with the player's race returns true, and an enemy
                // otherwise.
                foreach (var clientData in cell.Clients)
                {
                    var clientStatus = clientData.Status;
                    if (clientStatus is not (ClientStatuses.Add or ClientStatuses.Overwrite))
                    {
                        continue;
                    }
                    
                    if (RaceUtils.CompareRacesBotwise(clientData.Race, playerRace))
                    {
                        battleIndicator.AddAlly(clientData.Id);
                    }
                    else
                    {
                        battleIndicator.AddEnemy(clientData.Id);
                    }
                }

                // Counts are pushed once, after every client of the cell has been added.
                battleIndicator.UpdateTexts();

                var meta = new BattleIndicatorMeta
                {
                    Indicator  = battleIndicator,
                    GlobalCell = globalCell,
                    LocationId = locationId
                };
                
                metas.Add(meta);
            }
        }

        /// <summary>
        /// Applies a partial update in which each cell in the event changes only its own indicator.
        /// That indicator is found by global cell alone, not by location id. Event data of any type
        /// other than MapUpdateEventData is ignored.
        /// </summary>
        public void HandleIncomingCommand(CommandEvent command)
        {
            if (!isLevelDataLoaded)
            {
                return;
            }
            
            var eventData  = command.EventData;
            var updateData = eventData as MapUpdateEventData;
            if (updateData == null)
            {
                return;
            }

            var locationId = updateData.LocationId;

            var location = Array.Find(levelData.Locations, data => data.Id == locationId);
            if (location == null)
            {
                Debug.LogWarning("Cannot find location data.");
                return;
            }
            
            var playerRace = playerModelProvider.GetPlayerModel().Race;

            foreach (var cell in updateData.Cells)
            {
                var globalCell = LocationsUtils.LocationCoordinatesToCellOfLocation(location.LocationCoordinates) +
                                 cell.CellInLocation;
                
                switch (cell.Status)
                {
                    case CellStatuses.Fight:
                        var alliesData =
                            cell.Clients.FindAll(data => RaceUtils.CompareRacesBotwise(data.Race, playerRace));
                        var enemiesData =
                            cell.Clients.FindAll(data => !RaceUtils.CompareRacesBotwise(data.Race, playerRace));
                        
                        // Added ids come only from Add or Overwrite entries, and removed ids come
                        // only from Delete entries. Clients with any other status touch neither
                        // set.
                        var alliesIds =
                            alliesData.Where(data => data.Status is ClientStatuses.Add or ClientStatuses.Overwrite)
                                      .Select(data => data.Id).Distinct().ToHashSet();
                        var enemiesIds =
                            enemiesData.Where(data => data.Status is ClientStatuses.Add or ClientStatuses.Overwrite)
                                       .Select(data => data.Id).Distinct().ToHashSet();
                        var disappearedAlliesIds =
                            alliesData.Where(data => data.Status == ClientStatuses.Delete)
                                      .Select(data => data.Id).Distinct().ToHashSet();
                        var disappearedEnemiesIds =
                            enemiesData.Where(data => data.Status == ClientStatuses.Delete)
                                       .Select(data => data.Id).Distinct().ToHashSet();

                        // BattleIndicatorMeta is a struct, so a miss returns a default value
                        // instead of null. A null Indicator in that value is the not-found signal.
                        var indicatorMeta = metas.Find(meta => meta.GlobalCell == globalCell);
                        
                        var indicatorExist = indicatorMeta.Indicator != null;
                        // If any client in the cell has Overwrite, the new sets replace the
                        // indicator's sets and Delete entries are not applied. For example,
                        // all-ally clients {1 Overwrite, 2 Add, 3 Delete} leave allies {1, 2}.
                        var effectWholeUpdate = cell.Clients.Exists(data => data.Status == ClientStatuses.Overwrite);

                        if (!indicatorExist)
                        {
                            var battleIndicator = MakeNewBattleIndicator();
                            battleIndicator.transform.position =
                                grid.GetCellCenterWorld((Vector3Int)globalCell);

                            // indicatorMeta is a copy, so its fields must be filled before
                            // metas.Add stores it. The Indicator reference is shared, so the
                            // updates below still reach the stored indicator.
                            indicatorMeta.Indicator  = battleIndicator;
                            indicatorMeta.LocationId = locationId;
                            indicatorMeta.GlobalCell = globalCell;
                            
                            metas.Add(indicatorMeta);
                        }

                        if (effectWholeUpdate)
                        {
                            indicatorMeta.Indicator.SetAllies(alliesIds);
                            indicatorMeta.Indicator.SetEnemies(enemiesIds);
                        }
                        else
                        {
                            indicatorMeta.Indicator.AddAllies(alliesIds);
                            indicatorMeta.Indicator.AddEnemies(enemiesIds);

                            // A newly built indicator starts with empty sets, so removals are
                            // applied only to an indicator that already existed.
                            if (indicatorExist)
                            {
                                indicatorMeta.Indicator.SubtractAllies(disappearedAlliesIds);
                                indicatorMeta.Indicator.SubtractEnemies(disappearedEnemiesIds);
                            }
                        }
                        
                        indicatorMeta.Indicator.UpdateTexts();
                        break;
                    
                    // An Empty cell leaves any existing indicator in place. Only statuses other
                    // than Fight and Empty remove one.
                    case CellStatuses.Empty:
                        break;
                    
                    default:
                        // Removes only the first meta found at this cell. Remove then finds that
                        // meta again by struct value equality over all three fields.
                        var meta = metas.Find(indicatorMeta => indicatorMeta.GlobalCell == globalCell);
                        if (meta.Indicator != null)
                        {
                            ShutdownBattlefieldIndicator(meta.Indicator, false);
                            metas.Remove(meta);
                        }
                        break;
                }
            }
        }
        
        /// <summary>
        /// Reuses the oldest pooled indicator if there is one. Otherwise it instantiates the prefab
        /// under the container with worldPositionStays false. In both cases Run is called, so the
        /// id sets exist before any Add.
        /// </summary>
        private LocationsBattleIndicator MakeNewBattleIndicator()
        {
            LocationsBattleIndicator battleIndicator;

            if (battleIndicatorsPool.Count > 0)
            {
                battleIndicator = battleIndicatorsPool[0];
                battleIndicatorsPool.RemoveAt(0);
            }
            else
            {
                battleIndicator = Instantiate(battleIndicatorPrefab, battleIndicatorsContainer,
                                              false);
            }

            battleIndicator.Run();
            return battleIndicator;
        }

        /// <summary>
        /// The indicator returns to the pool right after Shutdown clears its sets, so the next
        /// MakeNewBattleIndicator can hand it out again. Callers remove its meta themselves.
        /// </summary>
        private void ShutdownBattlefieldIndicator(LocationsBattleIndicator battleIndicator,
                                                  bool                     isAfterLocationsReset)
        {
            battleIndicator.Shutdown(isAfterLocationsReset);
            battleIndicatorsPool.Add(battleIndicator);
        }
        
        /// <summary>
        /// Links one live indicator to its global grid cell and the location id it was built for.
        /// The location id is only used when a full map replaces that location's indicators.
        /// </summary>
        private struct BattleIndicatorMeta
        {
            internal Vector2Int                GlobalCell { get; set; }
            internal LocationsBattleIndicator Indicator  { get; set; }
            internal int                       LocationId { get; set; }
        }
    }
}
