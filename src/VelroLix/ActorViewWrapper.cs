/*
 * Pairs a pooled actor component with the prototype GameObject it was taken from, so the pool can
 * take it back later. Each IActorView member first checks whether an instance is present. If one
 * is, the call or property goes straight to it. If not, setters and commands are written into
 * matching _last fields and getters read those fields back. The pair is fixed in the constructor,
 * so a wrapper built without an instance stays in that stored-value mode for its whole life.
 */
using UniRx;
using UnityEngine;

namespace VelroLix
{
    public class ActorViewWrapper : IActorView, IGridObject
    {
        /// <summary>
        /// The prototype is the pool key and the instance is the live component; only the
        /// constructor assigns the pair, so it never changes afterwards.
        /// </summary>
        public (GameObject prototype, IActorView instance) PrototypeAndInstance { get; private set; }

        /// <summary>
        /// The fields from here down hold the last value given to each setter or command while no
        /// instance exists. They start at type defaults, so a getter called before any set returns
        /// false, 0, null or a zero vector.
        /// </summary>
        private (Vector3 direction, float magnitude) _lastMoveCommand;
        private float _lastHeightCommand;
        private MyGrid _lastGridToPlaceOn;
        private Vector2Int _lastGlobalPositionToPlaceOnGrid;
        private Vector3 _lastLocalPosition;
        private Vector3 _lastAdditionalOffset;
        private bool _lastIsHeroSet;
        private ActorRace _lastRaceSet;
        private int _lastIdSet;
        private int _lastArtSet;
        private int _lastLevelSet;
        private string _lastNameSet;
        private float _lastAlphaSet;
        private float _lastDefaultAlphaSet;
        private float _lastSizeSet;
        private Gender _lastGenderSet;

        /// <summary>
        /// True only when both halves are set; ReturnActor needs both to deactivate the component
        /// and return it to the pool.
        /// </summary>
        internal bool HasInstance() =>
            PrototypeAndInstance.prototype != null &&
            PrototypeAndInstance.instance != null;

        /// <summary>
        /// Unlike the other getters, this one has no stored fallback and yields null when there is
        /// no instance, so callers must handle a null property.
        /// </summary>
        public IReadOnlyReactiveProperty<MyGrid> Grid =>
            PrototypeAndInstance.instance == null ? null : PrototypeAndInstance.instance.Grid;

        /// <summary>
        /// Same pattern for every property below: reads and writes both pick the instance if one
        /// exists and the _last field otherwise, so a set followed by a get touches the same place.
        /// </summary>
        public bool IsHero
        {
            get => PrototypeAndInstance.instance == null ? _lastIsHeroSet : PrototypeAndInstance.instance.IsHero;
            set
            {
                if (PrototypeAndInstance.instance == null)
                    _lastIsHeroSet = value;
                else
                    PrototypeAndInstance.instance.IsHero = value;
            }
        }

        public ActorRace Race
        {
            get => PrototypeAndInstance.instance == null ? _lastRaceSet : PrototypeAndInstance.instance.Race;
            set
            {
                if (PrototypeAndInstance.instance == null)
                    _lastRaceSet = value;
                else
                    PrototypeAndInstance.instance.Race = value;
            }
        }
        
        public string Name
        {
            get => PrototypeAndInstance.instance == null ? _lastNameSet : PrototypeAndInstance.instance.Name;
            set
            {
                if (PrototypeAndInstance.instance == null)
                    _lastNameSet = value;
                else
                    PrototypeAndInstance.instance.Name = value;
            }
        }

        public Gender Gender
        {
            get => PrototypeAndInstance.instance == null ? _lastGenderSet : PrototypeAndInstance.instance.Gender;
            set
            {
                if (PrototypeAndInstance.instance == null)
                    _lastGenderSet = value;
                else
                    PrototypeAndInstance.instance.Gender = value;
            }
        }
        
        public int Id
        {
            get => PrototypeAndInstance.instance == null ? _lastIdSet : PrototypeAndInstance.instance.Id;
            set
            {
                if (PrototypeAndInstance.instance == null)
                    _lastIdSet = value;
                else
                    PrototypeAndInstance.instance.Id = value;
            }
        }

        public int Art
        {
            get => PrototypeAndInstance.instance == null ? _lastArtSet : PrototypeAndInstance.instance.Art;
            set
            {
                if (PrototypeAndInstance.instance == null)
                    _lastArtSet = value;
                else
                    PrototypeAndInstance.instance.Art = value;
            }
        }
        
        public int Level
        {
            get => PrototypeAndInstance.instance == null ? _lastLevelSet : PrototypeAndInstance.instance.Level;
            set
            {
                if (PrototypeAndInstance.instance == null)
                    _lastLevelSet = value;
                else
                    PrototypeAndInstance.instance.Level = value;
            }
        }

        /// <summary>
        /// Alpha has no setter; SetAlpha is its write path and feeds _lastAlphaSet when there is no
        /// instance.
        /// </summary>
        public float Alpha =>
            PrototypeAndInstance.instance == null
                ? _lastAlphaSet
                : PrototypeAndInstance.instance.Alpha;


        public void SetAlpha(float alpha)
        {
            if (PrototypeAndInstance.instance == null)
                _lastAlphaSet = alpha;
            else
                PrototypeAndInstance.instance.SetAlpha(alpha);
        }

        public float DefaultAlpha
        {
            get => PrototypeAndInstance.instance == null
                ? _lastDefaultAlphaSet
                : PrototypeAndInstance.instance.DefaultAlpha;
            set
            {
                if (PrototypeAndInstance.instance == null)
                    _lastDefaultAlphaSet = value;
                else
                    PrototypeAndInstance.instance.DefaultAlpha = value;
            }
        }

        public float Size
        {
            get => PrototypeAndInstance.instance == null
                ? _lastSizeSet
                : PrototypeAndInstance.instance.Size;
            set
            {
                if (PrototypeAndInstance.instance == null)
                    _lastSizeSet = value;
                else
                    PrototypeAndInstance.instance.Size = value;
            }
        }

        /// <summary>
        /// Either argument may be null; with a null instance every member uses the stored fields,
        /// and HasInstance is false, so ReturnActor skips the pool.
        /// </summary>
        public ActorViewWrapper(GameObject prototype, IActorView instance)
        {
            PrototypeAndInstance = (prototype, instance);
        }

        /// <summary>
        /// When buffering, only the most recent direction and magnitude are kept.
        /// </summary>
        public void Act(Vector3 direction, float magnitude)
        {
            if (PrototypeAndInstance.instance == null)
                _lastMoveCommand = (direction, magnitude);
            else
                PrototypeAndInstance.instance.Act(direction, magnitude);
        }

        /// <summary>
        /// Without an instance, both grid and coordinates are remembered; GetGlobalGridPosition
        /// then returns those coordinates.
        /// </summary>
        public void PlaceOnGrid(MyGrid grid, Vector2Int globalCoordinates)
        {
            if (PrototypeAndInstance.instance == null)
            {
                _lastGridToPlaceOn = grid;
                _lastGlobalPositionToPlaceOnGrid = globalCoordinates;
            }
            else
                PrototypeAndInstance.instance.PlaceOnGrid(grid, globalCoordinates);
        }

        public void SetLocalPosition(Vector3 currentPosition)
        {
            if (PrototypeAndInstance.instance == null)
            {
                _lastLocalPosition = currentPosition;
            }
            else
                PrototypeAndInstance.instance.SetLocalPosition(currentPosition);
        }

        /// <summary>
        /// Changes only the coordinates; the grid stored by PlaceOnGrid is kept.
        /// </summary>
        public void UpdateGridPosition(Vector2Int globalCoordinates)
        {
            if (PrototypeAndInstance.instance == null)
            {
                _lastGlobalPositionToPlaceOnGrid = globalCoordinates;
            }
            else
                PrototypeAndInstance.instance.UpdateGridPosition(globalCoordinates);
        }

        /// <summary>
        /// Resets the stored grid to null and the coordinates to (0, 0), so GetGlobalGridPosition
        /// reads (0, 0) afterwards when there is no instance.
        /// </summary>
        public void RemoveFromGrid()
        {
            if (PrototypeAndInstance.instance == null)
            {
                _lastGridToPlaceOn = null;
                _lastGlobalPositionToPlaceOnGrid = default;
            }
            else
                PrototypeAndInstance.instance.RemoveFromGrid();
        }

        /// <summary>
        /// Without an instance this returns the last SetLocalPosition value; the stored additional
        /// offset is not added in.
        /// </summary>
        public Vector3 GetLocalPosition()
        {
            return PrototypeAndInstance.instance == null
                ? _lastLocalPosition
                : PrototypeAndInstance.instance.GetLocalPosition();
        }

        public void SetAdditionalLocalPositionOffset(Vector3 additionalOffset)
        {
            if (PrototypeAndInstance.instance == null)
            {
                _lastAdditionalOffset = additionalOffset;
            }
            else
                PrototypeAndInstance.instance.SetAdditionalLocalPositionOffset(additionalOffset);
        }

        public Vector2Int GetGlobalGridPosition()
        {
            return PrototypeAndInstance.instance == null
                ? _lastGlobalPositionToPlaceOnGrid
                : PrototypeAndInstance.instance.GetGlobalGridPosition();
        }
    }
}
