using UniRx;
using UnityEngine;

namespace VelroLix
{
    /// <summary>Something placed on the map's hex grid (an object or an actor's view).</summary>
    public interface IGridObject
    {
        IReadOnlyReactiveProperty<MyGrid> Grid { get; }
        float Alpha { get; }
        void SetAlpha(float alpha);
        float DefaultAlpha { get; set; }
        float Size { get; set; }
        void PlaceOnGrid(MyGrid grid, Vector2Int globalCoordinates);
        void UpdateGridPosition(Vector2Int globalDestinationCoords);
        void RemoveFromGrid();
        Vector3 GetLocalPosition();
        Vector2Int GetGlobalGridPosition();
    }

    /// <summary>An actor's view on the map: who it is, and its moves.</summary>
    public interface IActorView : IGridObject
    {
        bool IsHero { get; set; }
        ActorRace Race { get; set; }
        string Name { get; set; }
        Gender Gender { get; set; }
        int Id { get; set; }
        int Art { get; set; }
        int Level { get; set; }
        void Act(Vector3 direction, float magnitude);
        void SetLocalPosition(Vector3 currentPosition);
        void SetAdditionalLocalPositionOffset(Vector3 additionalOffset);
    }
}
