/*
 * Draws a pooled battle sign over every map cell where actors of rival races share a cell and the
 * location graph marks the cell as a battle outside a neutral zone. Each frame the first pass
 * refreshes a per-cell BattleSignInfo with ally and rival counts relative to the hero, and fades
 * the participants by their distance from the cell centre. The second pass shows or updates the
 * sign for refreshed cells. Any cell not refreshed in that frame is expired: its sign goes back to
 * the pool and its participants get their default alpha again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelroLix
{
    public class BattleSignDrawer : FastUpdatableMonoBehaviour
    {
        [SerializeField] private GridObjectContainer        _gridObject;
        [SerializeField] private GameObjectPool             _pool;
        [SerializeField] private MyGrid                     _grid;
        [SerializeField] private ActorViewWrapperEnumerableValue _actorViews;
        [SerializeField] private NewLocationGraphValue      _mapGraph;
        [SerializeField] private IActorViewReactiveStatefulValue _heroActor;
        [SerializeField] private Vector2IntActorViewListDictionaryValue _gridActors;

        /// <summary>
        /// Keyed by global grid coordinates. An entry lives only while the first pass of FastUpdate
        /// refreshes it every frame.
        /// </summary>
        private Dictionary<Vector2Int, BattleSignInfo> _battleSigns = new Dictionary<Vector2Int, BattleSignInfo>();
        /// <summary>
        /// Scratch list, because expired keys cannot be removed from _battleSigns while that
        /// dictionary is being enumerated.
        /// </summary>
        private List<Vector2Int> _expiredBattleSigns = new List<Vector2Int>();
        private ActorsViewService _actorsViewServiceCache;
        private float _cellRadius;




        private void Start()
        {
            _actorsViewServiceCache = GetComponent<ActorsViewService>();
            // Distance from the cell centre at which an actor's alpha reaches 1 and its
            // contribution to the sign alpha falls to zero.
            _cellRadius = 33.951843f;
        }

        protected override void FastUpdate()
        {
            // Without a hero nothing runs, so existing signs are neither refreshed nor expired
            // until a hero is set again.
            if (_heroActor.Value == null) return;
            ActorRace heroRace = _heroActor.Value.Race;

            foreach ((Vector2Int gridCoords, List<IActorView> list) in _gridActors.Value)
            {
                if (list == null) continue;
                // A battle needs at least two actors in the same cell.
                if (list.Count < 2) continue;

                if (!hasRivalRaces(list)) continue;

                // Positions are compared in the local space of the first participant that has a
                // grid. If no participant has a grid, the cell is skipped.
                MyGrid grid = null;
                for (int i = 0; i < list.Count; i++)
                {
                    grid = list[i].Grid.Value;
                    if (grid != null) break;
                }

                if (grid == null) continue;

                NewLocationGraph.Cell cell = _mapGraph.Value.GetCellByCellGlobalCoordinates(gridCoords);

                if (cell.SurfaceType == CellSurfaceType.NeutralZone) continue;
                if (!cell.Battle) continue;

                // A new entry starts with RemoveOnNextFrame false, so it survives the second pass
                // of this frame.
                if (!_battleSigns.ContainsKey(gridCoords)) _battleSigns.Add(gridCoords, new BattleSignInfo());

                BattleSignInfo info = _battleSigns[gridCoords];
                // Clearing the flag keeps the sign alive for this frame. The counts are rebuilt
                // from scratch each frame, but SignAlpha is not reset and keeps accumulating.
                info.RemoveOnNextFrame = false;
                info.AllyRaceCount = 0;
                info.RivalRaceCount = 0;

                Vector3 pos = grid.GetLocalPositionOfGridCoords(gridCoords, true);
                foreach (var view in list)
                {
                    // Example: an actor 17 units from the centre gives invProgress ≈ 0.5 and
                    // progress ≈ 0.25. Its alpha becomes 0.5 and the sign alpha rises by 0.25 this
                    // frame. Beyond the radius, alpha exceeds 1 and the negative progress lowers
                    // the sign alpha.
                    float    distance = Vector3.Distance(view.GetLocalPosition(), pos);
                    float    invProgress = distance / _cellRadius;
                    float    progress    = (1f - invProgress) * 0.5f;
                    view.SetAlpha(invProgress);
                    // Counts are relative to the hero's race, not to each other.
                    if (view.Race.IsRivalTo(heroRace)) info.RivalRaceCount++; else info.AllyRaceCount++;
                    info.SignAlpha = Mathf.Clamp01(info.SignAlpha + progress);
                    // Participants only grows while the sign lives. Every actor ever seen here
                    // gets its alpha restored when the sign expires.
                    if (!info.Participants.Contains(view)) info.Participants.Add(view);
                }
            }
            
            if (_battleSigns.Count > 0)
            {
                foreach ((Vector2Int cellCoords, BattleSignInfo battleSignInfo) in _battleSigns)
                {
                    // A flag still true here means the first pass did not refresh this cell in
                    // this frame.
                    if (battleSignInfo.RemoveOnNextFrame)
                    {
                        returnView(battleSignInfo.GridObjectView);
                        _expiredBattleSigns.Add(cellCoords);

                        foreach (var actorView in battleSignInfo.Participants)
                        {
                            actorView.SetAlpha(actorView.DefaultAlpha);
                        }
                        battleSignInfo.GridObjectView.SetAlpha(0f);
                    }
                    else
                    {
                        // The pooled view is created lazily, the first time a sign reaches this
                        // pass.
                        if (battleSignInfo.GridObjectView == null)
                        {
                            battleSignInfo.GridObjectView = getView(cellCoords);
                            battleSignInfo.BattleSignView = (battleSignInfo.GridObjectView as Component).GetComponent<BattleSignView>();
                        }

                        battleSignInfo.BattleSignView.UpdateView(battleSignInfo);

                        // Arming the flag makes the sign expire in the first later frame in which
                        // the cell is no longer detected as a battle.
                        battleSignInfo.RemoveOnNextFrame = true;
                    }
                }

                for (int i = 0; i < _expiredBattleSigns.Count; i++) _battleSigns.Remove(_expiredBattleSigns[i]);
                _expiredBattleSigns.Clear();
            }
        }

        /// <summary>
        /// Takes an instance of the container's prefab from the pool, places it on the serialized
        /// grid at the cell and sets its size to 100.
        /// </summary>
        private IGridObject getView(Vector2Int gridCoords)
        {
            IGridObject view = _pool.GetNewInstanceOf<IGridObject>((_gridObject.Interface as Component).gameObject);
            view.PlaceOnGrid(_grid, gridCoords);
            view.Size = 100f;
            return view;
        }

        /// <summary>
        /// Removes the sign from the grid, then returns it to the pool under the same prefab key
        /// that getView used.
        /// </summary>
        private void returnView(IGridObject view)
        {
            view.RemoveFromGrid();
            _pool.ReturnInstanceToPool((_gridObject.Interface as Component).gameObject, new GameObject[] { (view as Component).gameObject });
        }

        /// <summary>
        /// Neutral is matched exactly before base races are checked. Example: [Neutral, Player]
        /// gives true, [Player, Player] gives false, and [Player, Monster] gives true.
        /// </summary>
        private bool hasRivalRaces(IEnumerable<ActorRace> enumerable)
        {
            bool hasPlayerRace = false;
            bool hasMonsterRace = false;
            bool hasNeutralRace = false;

            bool hasBaseRaces = false;

            foreach (var race in enumerable)
            {
                if (race == ActorRace.Neutral) hasNeutralRace = true;
                else if (race.GetBaseRace() == ActorRace.Player) hasPlayerRace = true;
                else if (race.GetBaseRace() == ActorRace.Monster) hasMonsterRace = true;
            }

            hasBaseRaces = hasMonsterRace | hasPlayerRace;

            return (hasNeutralRace && hasBaseRaces) || (hasPlayerRace && hasMonsterRace);
        }

        /// <summary>
        /// Same rule as the race overload, reading Race from each view. FastUpdate uses this one.
        /// </summary>
        private bool hasRivalRaces(IEnumerable<IActorView> enumerable)
        {
            bool hasPlayerRace = false;
            bool hasMonsterRace = false;
            bool hasNeutralRace = false;

            bool hasBaseRaces = false;

            foreach (var view in enumerable)
            {
                ActorRace race = view.Race;
                if (race == ActorRace.Neutral) hasNeutralRace = true;
                else if (race.GetBaseRace() == ActorRace.Player) hasPlayerRace = true;
                else if (race.GetBaseRace() == ActorRace.Monster) hasMonsterRace = true;
            }

            hasBaseRaces = hasMonsterRace | hasPlayerRace;

            return (hasNeutralRace && hasBaseRaces) || (hasPlayerRace && hasMonsterRace);
        }
    }

    /// <summary>
    /// Per-cell state written by BattleSignDrawer each frame and read by BattleSignView.UpdateView.
    /// </summary>
    public class BattleSignInfo
    {
        public IGridObject GridObjectView;
        public List<IActorView> Participants = new List<IActorView>();
        public BattleSignView BattleSignView;
        /// <summary>
        /// Accumulates across frames and is clamped to 0..1.
        /// </summary>
        public float SignAlpha = 0f;
        public int AllyRaceCount = 0;
        public int RivalRaceCount = 0;
        /// <summary>
        /// Set after each display and cleared by each refresh. A true value at the second pass
        /// expires the sign.
        /// </summary>
        public bool RemoveOnNextFrame = false;
    }
}
