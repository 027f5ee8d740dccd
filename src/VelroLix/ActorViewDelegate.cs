/*
 * Gives callers an actor handle whose only state is a reference to ActorsViewService. Every
 * property and method forwards to the service and passes this instance as the key the service uses
 * to find the matching ActorViewWrapper, which in turn reaches the pooled actor component. The
 * handle works only between the GetActor call that registers it and the ReturnActor call that
 * unregisters it. Outside that window the service's lookups for it throw.
 */
using UniRx;
using UnityEngine;

namespace VelroLix
{
    /// <summary>
    /// Equality and hashing are not overridden, so each instance is a distinct reference key in the
    /// service's dictionary.
    /// </summary>
    public class ActorViewDelegate : IActorView, IGridObject
    {
        private readonly ActorsViewService _actorsViewService;

        public ActorViewDelegate(ActorsViewService actorsViewService) =>
            _actorsViewService = actorsViewService;

        public IReadOnlyReactiveProperty<MyGrid> Grid => _actorsViewService.Grid(this);

        public bool IsHero
        {
            get => _actorsViewService.IsHero(this);
            set => _actorsViewService.IsHero(this, value);
        }

        public ActorRace Race
        {
            get => _actorsViewService.Race(this);
            set => _actorsViewService.Race(this, value);
        }

        public Gender Gender
        {
            get => _actorsViewService.Gender(this);
            set => _actorsViewService.Gender(this, value);
        }

        public string Name
        {
            get => _actorsViewService.Name(this);
            set => _actorsViewService.Name(this, value);
        }
        
        public int Id
        {
            get => _actorsViewService.Id(this);
            set => _actorsViewService.Id(this, value);
        }

        public int Art
        {
            get => _actorsViewService.Art(this);
            set => _actorsViewService.Art(this, value);
        }

        public int Level
        {
            get => _actorsViewService.Level(this);
            set => _actorsViewService.Level(this, value);
        }
        
        /// <summary>
        /// Alpha is read here but written through SetAlpha, which maps to the service's
        /// two-argument Alpha overload.
        /// </summary>
        public float Alpha => _actorsViewService.Alpha(this);
        
        public void SetAlpha(float alpha) =>
            _actorsViewService.Alpha(this, alpha);

        public float DefaultAlpha
        {
            get => _actorsViewService.DefaultAlpha(this);
            set => _actorsViewService.DefaultAlpha(this, value);
        }

        public float Size
        {
            get => _actorsViewService.Size(this);
            set => _actorsViewService.Size(this, value);
        }

        /// <summary>
        /// Act is routed to the service's Move, which finds the wrapper by list index rather than
        /// through the dictionary.
        /// </summary>
        public void Act(Vector3 direction, float magnitude) =>
            _actorsViewService.Move(this, direction, magnitude);

        public void PlaceOnGrid(MyGrid grid, Vector2Int globalCoordinates) =>
            _actorsViewService.PlaceOnGrid(this, grid, globalCoordinates);

        public void SetLocalPosition(Vector3 currentPosition) =>
            _actorsViewService.SetLocalPosition(this, currentPosition);

        public void UpdateGridPosition(Vector2Int coordinates) =>
            _actorsViewService.UpdateGridPosition(this, coordinates);

        public void RemoveFromGrid() =>
            _actorsViewService.RemoveFromGrid(this);

        public Vector3 GetLocalPosition() =>
            _actorsViewService.GetLocalPosition(this);

        public void SetAdditionalLocalPositionOffset(Vector3 additionalOffset) =>
            _actorsViewService.SetAdditionalLocalPositionOffset(this, additionalOffset);

        public Vector2Int GetGlobalGridPosition() => 
            _actorsViewService.GetGlobalGridPosition(this);
    }
}
